/*
 * Controls a frog beast. Custom events spawn poison, sticky and acid puddles at indexed positions,
 * and an attack state decides whether its croaker parts appear. Croakers start hidden in Start.
 * Before each setup they are shown only during the Croak state and are resurrected every time. The
 * sticky puddle gets weaker as tongueRetractions grows. The trigger areas, parts and tongue tiles
 * configure the frog in the inspector.
 */
using System.Collections.Generic;
using BeastBreaker.Arenas;
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Tiles;
using UnityEngine;
using Vo;

namespace BeastBreaker.Beasts.Brains
{
    public class FrogBrain : BeastBrain
    {
        [Header("PoisonSpawns")]
        public SpawnEffects.SpawnEffectDefinition poisonSpawner;
        public int poisonPuddleMagnitude = 3;
        /// <summary>
        /// Events "SpawnPoison0" to "SpawnPoison4" read indexes 0 to 4, so the array needs five
        /// entries.
        /// </summary>
        public Transform[] poisonSpawnPositions;

        public SpawnEffects.SpawnEffectDefinition stickySpawner;
        public int stickyPuddleMagnitude = 3;
        /// <summary>
        /// Only index 0 is read, by the "SpawnSticky" event.
        /// </summary>
        public Transform[] stickySpawnPositions;

        public SpawnEffects.SpawnEffectDefinition acidSpawner;
        public int acidPuddleMagnitude = 3;
        /// <summary>
        /// Events "SpawnAcid0" to "SpawnAcid3" read indexes 0 to 3.
        /// </summary>
        public Transform[] acidSpawnPositions;

        [Header("TriggerAreas")]
        public TriggerArea topLeftTri;
        public TriggerArea topRightTri;
        public TriggerArea bottomLeftTri;
        public TriggerArea bottomRightTri;
        public TriggerArea topLeftQuad;
        public TriggerArea topRightQuad;
        public TriggerArea bottomLeftQuad;
        public TriggerArea bottomRightQuad;

        [Header("Parts")]
        public Entity mainCore;
        public List<Entity> limbs;
        public List<Entity> croakers;

        [Header("TongueParts")]
        public List<Tile> tongueTiles;

        /// <summary>
        /// Of these states, only Croak is checked, when croakers are shown in OnPreSetup.
        /// </summary>
        enum AttackState
        {
            Entry,
            Croak,
            Kick,
            Tongue,
            HopDrop,
            Vomit,
            BodySlam
        }
        enum LastAttack
        {
            NA,
            KickTL,
            KickTR,
            KickBL,
            KickBR,
            VomitTL,
            VomitTR,
            VomitBL,
            VomitBR,
            BodySlamTL,
            BodySlamTR,
            BodySlamBL,
            BodySlamBR,
        }

        /// <summary>
        /// Starts as Entry, the first enum value, so croakers stay hidden until the state becomes
        /// Croak.
        /// </summary>
        private AttackState attackState;
        /// <summary>
        /// Starts at 0, and each unit takes one off the sticky puddle magnitude.
        /// </summary>
        private int tongueRetractions;

        public override void PlanTurn()
        {

        }

        public override void SetupTurn()
        {

        }

        public override void ResolveTurn()
        {

        }

        /// <summary>
        /// Hides every croaker as the frog starts, before any turn has run.
        /// </summary>
        private void Start()
        {
            foreach (Entity croaker in croakers)
            {
                croaker.gameObject.SetActive(false);
            }
        }

        protected override void OnStartTurn()
        {

        }

        protected override void OnEndTurn()
        {

        }

        /// <summary>
        /// Shows or hides each croaker for the coming setup, then resurrects it either way, so each
        /// croaker starts the turn alive.
        /// </summary>
        protected override void OnPreSetup()
        {
            foreach (var croaker in croakers)
            {
                croaker.gameObject.SetActive(attackState == AttackState.Croak);

                croaker.Resurrect();
            }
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
            void SpawnPoisonPuddle(int index, SpawnEffects.SpawnEffectDefinition spawnDef)
            {
                Spawn(spawnDef, poisonSpawnPositions[index], poisonPuddleMagnitude);
            }
            // With stickyPuddleMagnitude 3 and tongueRetractions 0 the magnitude is 3. After two
            // retractions it would be 1.
            void SpawnStickyPuddle(int index, SpawnEffects.SpawnEffectDefinition spawnDef)
            {
                Spawn(spawnDef, stickySpawnPositions[index], stickyPuddleMagnitude - tongueRetractions);
            }
            void SpawnAcidPuddle(int index, SpawnEffects.SpawnEffectDefinition spawnDef)
            {
                Spawn(spawnDef, acidSpawnPositions[index], acidPuddleMagnitude);
            }
            // Each name fixes both the puddle type and the spawn index, and an unmatched name does
            // nothing.
            switch (eventName)
            {
                case "SpawnPoison0":
                    SpawnPoisonPuddle(0, poisonSpawner);
                    break;
                case "SpawnPoison1":
                    SpawnPoisonPuddle(1, poisonSpawner);
                    break;
                case "SpawnPoison2":
                    SpawnPoisonPuddle(2, poisonSpawner);
                    break;
                case "SpawnPoison3":
                    SpawnPoisonPuddle(3, poisonSpawner);
                    break;
                case "SpawnPoison4":
                    SpawnPoisonPuddle(4, poisonSpawner);
                    break;
                case "SpawnSticky":
                    SpawnStickyPuddle(0, stickySpawner);
                    break;
                case "SpawnAcid0":
                    SpawnAcidPuddle(0, acidSpawner);
                    break;
                case "SpawnAcid1":
                    SpawnAcidPuddle(1, acidSpawner);
                    break;
                case "SpawnAcid2":
                    SpawnAcidPuddle(2, acidSpawner);
                    break;
                case "SpawnAcid3":
                    SpawnAcidPuddle(3, acidSpawner);
                    break;
                // Matched but has an empty body, so tongueRetractions stays as it is.
                case "RetractTongue":
                    break;
            }
        }
    }

}
