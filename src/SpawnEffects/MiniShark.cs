/*
 * Defines a spawn effect with no settings. Its spawn and unspawn hooks each look up the Beast
 * component on the spawned object.
 */
using BeastBreaker.Beasts;
using RSG;
using UnityEngine;

namespace BeastBreaker.SpawnEffects {
    public class MiniSharkDefinition : SpawnEffectDefinition {
    }

    public class MiniShark : SpawnEffect {
        public MiniShark(SpawnEffectDefinition definition, GameObject targetObject) : base(definition, targetObject) { }
        public MiniSharkDefinition def { get { return definition as MiniSharkDefinition; } }
        /// <summary>
        /// GetVariable only defers to the base.
        /// </summary>
        public override Variable GetVariable(string variableName) {
            return base.GetVariable(variableName);
        }
        public override void OnSpawned(Spawnable target) {
            Beast minion = target.GetComponent<Beast>();
        }

        public override void OnUnspawned(Spawnable target) {
            Beast minion = target.GetComponent<Beast>();
        }
    }
}
