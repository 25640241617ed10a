/*
 * A beast effect with an empty definition subclass; it is built only with a target object and
 * reads every variable through the base effect.
 */
using BeastBreaker.Beasts;
using BeastBreaker.Player;
using BeastBreaker.Resources;
using UnityEngine;
using Vo;

namespace BeastBreaker.BeastEffects
{
    public class BE_Anger : BeastEffect
    {
        /// <summary>
        /// The cast uses as, so this is null when the stored definition is some other type.
        /// </summary>
        public BE_AngerDefinition def
        {
            get
            {
                return this.definition as BE_AngerDefinition;
            }
        }

        public BE_Anger(BeastEffectDefinition definition, GameObject targetObject) : base(definition, targetObject)
        {
        }

        public override Variable GetVariable(string variableName)
        {
            return base.GetVariable(variableName);
        }
    }

    public class BE_AngerDefinition : BeastEffectDefinition
    {
    }
}
