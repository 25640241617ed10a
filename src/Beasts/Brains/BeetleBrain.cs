/*
 * Controls a beetle beast through the BeastBrain turn hooks. Only the post-setup hook has logic:
 * after each setup it spawns either a configured beast or a test spawn effect at spawnAt. The
 * remaining fields configure trigger tiles, areas and parts in the inspector.
 */
using System.Collections.Generic;
using BeastBreaker.Arenas;
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Beasts.Tiles;
using UnityEngine;
using Vo;

namespace BeastBreaker.Beasts.Brains
{
    public class BeetleBrain : BeastBrain
    {
        public List<Tile> possibleTriggerTiles;

        [Header("Areas")]
        public TriggerArea frontArea;
        public TriggerArea behindArea;

        [Header("Specific Parts")]
        public BeastCore torsoCore;
        public BeastBone armBone;

        /// <summary>
        /// If both flags are set, doSpawnBeast wins and the test spawn is skipped.
        /// </summary>
        [Header("Minibeast")]
        public bool doSpawnBeast;
        public SpawnEffects.SpawnEffectDefinition spawnEffect;
        public Spawnable spawnBeast;
        public Transform spawnAt;

        [Header("SpawnTest")]
        public bool doSpawnTest;
        public SpawnEffects.SpawnEffectDefinition spawnTestEffect;
        public int spawnTestMagnitude = 3;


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

        /// <summary>
        /// The early return means each call spawns at most one thing.
        /// </summary>
        protected override void OnPostSetup()
        {
            if (doSpawnBeast)
            {
                Spawn(spawnEffect, spawnBeast, spawnAt);
                return;
            }
            if(doSpawnTest)
            {
                // Uses the Spawn overload that takes an effect, a position and a magnitude.
                Spawn(spawnTestEffect, spawnAt, spawnTestMagnitude);
            }
        }

        protected override void OnPreResolve()
        {

        }

        protected override void OnPostResolve()
        {
           
        }
    }

}
