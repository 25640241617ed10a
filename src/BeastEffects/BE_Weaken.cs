/*
 * A beast effect whose definition subclass is empty; it can be constructed with or without a
 * target object, and every variable lookup is answered by the base effect.
 */
using BeastBreaker.Beasts;
using BeastBreaker.Player.Weapons;
using UnityEngine;
using Vo;

namespace BeastBreaker.BeastEffects
{
    public class BE_Weaken : BeastEffect
    {
        /// <summary>
        /// The cast uses as, so this returns null when the stored definition is not a
        /// BE_WeakenDefinition.
        /// </summary>
        public BE_WeakenDefinition def
        {
            get
            {
                return this.definition as BE_WeakenDefinition;
            }
        }

        public BE_Weaken(BeastEffectDefinition definition) : base(definition)
        {
        }

        public BE_Weaken(BeastEffectDefinition definition, GameObject targetObject) : base(definition, targetObject)
        {
        }

        public override Variable GetVariable(string variableName)
        {
            return base.GetVariable(variableName);
        }
    }

    public class BE_WeakenDefinition : BeastEffectDefinition
    {
    }
}
