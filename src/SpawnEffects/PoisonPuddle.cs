/*
 * Runs a poison puddle that lasts for a number of player turns set by its magnitude, and shrinks
 * each turn. Its attack is shown at each player turn start. At each turn end the attack is
 * triggered and hidden, the counter drops, and the puddle unspawns at zero.
 */
using BeastBreaker.Beasts;
using RSG;
using UnityEngine;

namespace BeastBreaker.SpawnEffects {
    public class PoisonPuddleDefinition : SpawnEffectDefinition {
    }

    public class PoisonPuddle : SpawnEffect {
        private BeastAttack poisonAttack;
        private int turnsLeft;
        public PoisonPuddle(SpawnEffectDefinition definition, GameObject targetObject) : base(definition, targetObject) { }
        public PoisonPuddleDefinition def { get { return definition as PoisonPuddleDefinition; } }

        public override void OnSpawned(Spawnable spawnable) {
            // includeInactive finds the attack even while its object is disabled.
            poisonAttack = spawnable.GetComponentInChildren<BeastAttack>(includeInactive: true);
            turnsLeft = (int)magnitude;
            // Scale is turns left plus one, so magnitude 2 starts at scale 3.
            targetSpawnable.transform.localScale = Vector3.one * (turnsLeft + 1);
        }

        public override void OnPlayerTurnStart() {
            poisonAttack.Show();
        }

        public override void OnPlayerTurnEnd() {
            // Attempt to activate damage effects
            poisonAttack.TriggerAttackDeprecated();
            poisonAttack.Hide();
            // From 2 turns, the first turn end leaves 1 (scale 2) and the second leaves 0 (scale
            // 1), which unspawns it.
            turnsLeft--;
            targetSpawnable.transform.localScale = Vector3.one * (turnsLeft + 1);
            // Unspawn once dissipated
            if (turnsLeft <= 0) {
                // Unspawn is called directly, not queued as a reaction.
                targetSpawnable.Unspawn();
            }
        }
    }
}
