/*
 * Runs a puddle that lasts for a number of player turns set by its magnitude, and shrinks as the
 * count falls. Its attack is shown at each player turn start. At each turn end the attack is
 * triggered, then hidden, the counter drops, and the puddle unspawns at zero.
 */
using BeastBreaker.Beasts;
using RSG;
using UnityEngine;

namespace BeastBreaker.SpawnEffects {
    public class AcidPuddle : SpawnEffect {
        private BeastAttack acidAttack;
        private int turnsLeft;
        public AcidPuddle(SpawnEffectDefinition definition, GameObject targetObject) : base(definition, targetObject) { }
        public AcidPuddleDefinition def { get { return definition as AcidPuddleDefinition; } }
        public override void OnSpawned(Spawnable spawnable) {
            // includeInactive lets the lookup find the attack while its object is disabled.
            acidAttack = spawnable.GetComponentInChildren<BeastAttack>(includeInactive: true);
            turnsLeft = (int)magnitude;
            // Scale is turns left plus one, so 3 turns gives scale 4.
            targetSpawnable.transform.localScale = Vector3.one * (turnsLeft + 1);
        }

        public override void OnPlayerTurnStart() {
            acidAttack.Show();
        }

        public override void OnPlayerTurnEnd() {
            acidAttack.TriggerAttackDeprecated();
            acidAttack.Hide();
            turnsLeft--;
            // After one turn end from 3, turns left is 2 and the scale is 3.
            targetSpawnable.transform.localScale = Vector3.one * (turnsLeft + 1);
            // unspawn on dissipation
            if (turnsLeft <= 0) {
                // Unspawn is called directly, not queued as a reaction.
                targetSpawnable.Unspawn();
            }
        }
    }
}
