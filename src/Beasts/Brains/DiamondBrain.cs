/*
 * Controls a diamond beast whose puddle attacks come from named custom events. OnCustomEvent maps
 * each name to a spawn effect and a fixed spawn point. All its puddles use poisonPuddleMagnitude.
 * The turn hooks have empty bodies.
 */
using BeastBreaker.Arenas;
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Tiles;
using UnityEngine;
using Vo;

namespace BeastBreaker.Beasts.Brains
{
    public class DiamondBrain : BeastBrain
    {
        [Header("Poison Move")]
        public SpawnEffects.SpawnEffectDefinition poisonSpawner;
        public SpawnEffects.SpawnEffectDefinition stickySpawner;
        public SpawnEffects.SpawnEffectDefinition acidSpawner;
        public int poisonPuddleMagnitude = 3;
        /// <summary>
        /// Events read indexes 0 to 3, so "SpawnPoison3" needs at least four entries.
        /// </summary>
        public Transform[] poisonSpawnPositions;

        public override void PlanTurn()
        {

        }

        public override void SetupTurn()
        {

        }

        public override void ResolveTurn()
        {

        }

        protected override void OnStartTurn()
        {

        }

        protected override void OnEndTurn()
        {

        }

        protected override void OnPreSetup()
        {

        }

        protected override void OnPostSetup()
        {

        }

        protected override void OnPreResolve()
        {

        }

        protected override void OnPostResolve()
        {

        }

        protected override void OnCustomEvent(string eventName)
        {
            // Every puddle uses the same magnitude; only the spawn point and effect change.
            void SpawnPuddle(int index, SpawnEffects.SpawnEffectDefinition spawnDef)
            {
                Spawn(spawnDef, poisonSpawnPositions[index], poisonPuddleMagnitude);
            }
            // The name numbers pick positions, not puddle types. Positions 0 and 3 get sticky
            // puddles, 1 gets acid and 2 gets poison. Any other name does nothing.
            switch (eventName)
            {
                case "SpawnPoison0":
                    SpawnPuddle(0, stickySpawner);
                    break;
                case "SpawnPoison1":
                    SpawnPuddle(1, acidSpawner);
                    break;
                case "SpawnPoison2":
                    SpawnPuddle(2, poisonSpawner);
                    break;
                case "SpawnPoison3":
                    SpawnPuddle(3, stickySpawner);
                    break;
            }
        }
    }

}
