/*
 * Gives each spawned mini beast fresh base stats matching the level and element of the fight's
 * main beast. When a beast death is reported to it, it queues that beast's unspawn as a reaction.
 */
namespace BeastBreaker.SpawnEffects {
    using BeastBreaker.Beasts;
    using RSG;
    using UnityEngine;

    public class MiniBeastDefinition : SpawnEffectDefinition {

    }

    public class MiniBeast : SpawnEffect {
        public MiniBeast(SpawnEffectDefinition definition, GameObject targetObject) : base(definition, targetObject) { }

        public MiniBeastDefinition def { get { return definition as MiniBeastDefinition; } }

        public override void OnSpawned(Spawnable spawnable) {
            var stats = FightManager.I.beast.stats;
            // The main beast's level is cast to int before generating stats.
            spawnable.beast.stats = spawnable.beast.GenerateBaseStats((int)stats.level, stats.element);
            // Setup runs after the new stats are assigned.
            spawnable.beast.Setup();
        }

        public override void OnUnspawned(Spawnable spawnable) {
        }

        public override void OnBeastDied(Beast beast, BeastDeathRecord record) {
            FightManager.I.AddReaction(() => {
                // This unspawns the beast that died, through its own spawnable.
                return beast.spawnable.PromiseUnspawn();
            }, "MiniBeast: Unspawning on death", target.beast);
        }
    }
}
