/*
 * Base class for spawn effects. It holds a magnitude resource, which is created only when the
 * definition's magnitude type is StrengthMagnitude, and it logs an error when built without a
 * target object.
 */
using BeastBreaker.Beasts;
using BeastBreaker.Resources;
using RSG;
using UnityEngine;

namespace BeastBreaker.SpawnEffects {
    public class SpawnEffect : ActiveEffect {
        /// <summary>
        /// This stays null for any other magnitude type.
        /// </summary>
        public Resource magnitude { get; private set; }
        /// <summary>
        /// Subclasses hide this with their own def property that casts to their definition type.
        /// </summary>
        public virtual SpawnEffectDefinition def { get { return definition as SpawnEffectDefinition; } }
        public SpawnEffect(ActiveEffectDefinition definition) : base(definition) {
            Debug.LogError("Spawn effects MUST have a target");
        }
        public SpawnEffect(ActiveEffectDefinition definition, GameObject targetObject) : base(definition, targetObject) {
            if(def.magnitudeType == SpawnMagnitudeType.StrengthMagnitude) {
                magnitude = new Resource(0, -1, false);
            }
        }
    }
}
