/*
 * An asset that describes a spawnable effect: its prefab, its display text, and how its magnitude
 * is read. GetNewInstance builds the runtime effect class named by scriptClass. Every Spawn
 * overload ends in the position-and-rotation SpawnPrefab, which instantiates the prefab under the
 * arena one or more times. It returns a promise combining each instance's spawn promise.
 */
using BeastBreaker.Beasts;
using RSG;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BeastBreaker.SpawnEffects {
    [CreateAssetMenu(fileName = "NewSpawnEffect", menuName = "Beast Breaker/Spawn Effect", order = -20)]
    public class SpawnEffectDefinition : ActiveEffectDefinition {

        public string displayName = "New Spawnable";
        [Header("Prefab")]
        public Spawnable prefab;
        [TextArea]
        public string displayDesc;
        [Header("Magnitude")]
        public SpawnMagnitudeType magnitudeType;

        public override string namespaceName { get { return "BeastBreaker.SpawnEffects"; } }
        public override Type baseClass { get { return typeof(SpawnEffectDefinition); } }
        /// <summary>
        /// Every magnitude type except None counts as having a magnitude.
        /// </summary>
        public bool hasMagnitude { get { return magnitudeType != SpawnMagnitudeType.None; } }
        /// <summary>
        /// Activator needs scriptClass to have a constructor taking the definition and a
        /// GameObject. The as cast yields null if the created type is not a SpawnEffect.
        /// </summary>
        public SpawnEffect GetNewInstance(GameObject targetObject) { return Activator.CreateInstance(scriptClass, this, targetObject) as SpawnEffect; }
        public Promise Spawn(Transform atTransform, int magnitude = 0, Entity creator = null) {
            // The prefab takes both the position and the rotation of the transform.
            return SpawnPrefab(prefab, atTransform.position, atTransform.rotation, magnitude, creator);
        }
        public Promise Spawn(Vector3 position, float angle, int magnitude = 0, Entity creator = null) {
            // The angle is in degrees around the z axis, so 90 turns the spawn a quarter turn in
            // the 2D plane.
            return SpawnPrefab(prefab, position, Quaternion.AngleAxis(angle, Vector3.forward), magnitude, creator);
        }
        public Promise SpawnPrefab(Spawnable prefab, Transform atTransform, int magnitude = 0, Entity creator = null) {
            return SpawnPrefab(prefab, atTransform.position, atTransform.rotation, magnitude, creator);
        }
        public Promise SpawnPrefab(Spawnable prefab, Vector3 position, Quaternion rotation, int magnitude = 0, Entity creator = null) {
            int spawnCount = 1;
            // Only SpawnCountMagnitude turns magnitude into a copy count. Magnitude 3 gives 3
            // copies, and 0 gives none. Other types spawn exactly one copy.
            if (magnitudeType == SpawnMagnitudeType.SpawnCountMagnitude) {
                spawnCount = magnitude;
            }
            List<Promise> promiseList = new List<Promise>();
            for(int i = 0; i < spawnCount; i++) {
                // Each copy is parented under the arena transform.
                Spawnable spawned = Instantiate<Spawnable>(prefab, position, rotation, FightManager.I.arena.transform);
                // Every copy receives the full magnitude, not a share of it.
                promiseList.Add(spawned.PromiseSpawn(this, creator, magnitude));
            }
            return Promise.All(promiseList) as Promise; 
        }
    }
}
