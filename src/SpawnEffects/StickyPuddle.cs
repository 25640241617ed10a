/*
 * Runs a sticky puddle that lasts for a number of player turns set by its magnitude. Its attack is
 * shown at each player turn start and hidden at turn end. Unlike the acid and poison puddles, it
 * never triggers the attack. It shrinks each turn and unspawns at zero.
 */
using BeastBreaker.Beasts;
using RSG;
using UnityEngine;

namespace BeastBreaker.SpawnEffects {
    public class StickyPuddleDefinition : SpawnEffectDefinition {
    }

    public class StickyPuddle : SpawnEffect {
        private BeastAttack stickyAttack;
        private int turnsLeft;
        public StickyPuddle(SpawnEffectDefinition definition, GameObject targetObject) : base(definition, targetObject) { }
        public StickyPuddleDefinition def { get { return definition as StickyPuddleDefinition; } }

        public override void OnSpawned(Spawnable spawnable) {
            // includeInactive finds the attack even while its object is disabled.
            stickyAttack = spawnable.GetComponentInChildren<BeastAttack>(includeInactive: true);
            turnsLeft = (int)magnitude;
            // Scale is turns left plus one, so magnitude 1 starts at scale 2.
            targetSpawnable.transform.localScale = Vector3.one * (turnsLeft + 1);
        }

        public override void OnPlayerTurnStart() {
            stickyAttack.Show();
        }

        public override void OnPlayerTurnEnd() {
            stickyAttack.Hide();
            turnsLeft--;
            targetSpawnable.transform.localScale = Vector3.one * (turnsLeft + 1);
            // From magnitude 1, the first turn end leaves 0 and unspawns the puddle.
            if (turnsLeft <= 0) {
                targetSpawnable.Unspawn();
            }
        }
    }
}
