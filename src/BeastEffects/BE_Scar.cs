/*
 * A beast effect whose definition adds no fields; either constructor hands off to the base, the
 * second also passing a target object, and variables come only from the base.
 */
using BeastBreaker.Beasts;
using BeastBreaker.Player;
using UnityEngine;
using Vo;

namespace BeastBreaker.BeastEffects
{
    public class BE_Scar : BeastEffect
    {
        /// <summary>
        /// Null when the stored definition is not a BE_ScarDefinition, because the cast uses as.
        /// </summary>
        public BE_ScarDefinition def
        {
            get
            {
                return this.definition as BE_ScarDefinition;
            }
        }

        public BE_Scar(BeastEffectDefinition definition) : base(definition)
        {
        }

        public BE_Scar(BeastEffectDefinition definition, GameObject targetObject) : base(definition, targetObject)
        {
        }

        public override Variable GetVariable(string variableName)
        {
            return base.GetVariable(variableName);
        }
    }

    public class BE_ScarDefinition : BeastEffectDefinition
    {
    }
}
