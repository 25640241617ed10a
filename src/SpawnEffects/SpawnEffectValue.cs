/*
 * A serializable pairing of a spawn effect definition with a magnitude. Its Spawn methods forward
 * to the definition, passing the stored magnitude.
 */
using BeastBreaker.Beasts;
using RSG;
using System;
using UnityEngine;

namespace BeastBreaker.SpawnEffects {
    [Serializable]
    public class SpawnEffectValue {
        public SpawnEffectDefinition effectDef;
        public int magnitude;
        public Promise Spawn(Transform atTransform, Entity creator = null) { return effectDef.Spawn(atTransform, magnitude, creator); }
        public Promise Spawn(Vector3 position, float angle, Entity creator = null) { return effectDef.Spawn(position, angle, magnitude, creator); }
    }
}
