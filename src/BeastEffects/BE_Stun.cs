/*
 * A beast effect with an empty definition subclass; unlike some siblings it offers only the
 * constructor that takes a target object, and variables come from the base.
 */
using BeastBreaker.Beasts;
using BeastBreaker.Player;
using UnityEngine;
using Vo;

namespace BeastBreaker.BeastEffects
{
    public class BE_Stun : BeastEffect
    {
        /// <summary>
        /// The cast uses as, so a definition of another type yields null here.
        /// </summary>
        public BE_StunDefinition def
        {
            get
            {
                return this.definition as BE_StunDefinition;
            }
        }

        public BE_Stun(BeastEffectDefinition definition, GameObject targetObject) : base(definition, targetObject)
        {
        }

        public override Variable GetVariable(string variableName)
        {
            return base.GetVariable(variableName);
        }
    }

    public class BE_StunDefinition : BeastEffectDefinition
    {
    }
}
