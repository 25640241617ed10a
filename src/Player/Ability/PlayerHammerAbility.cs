/*
 * Hammer ability with a combo resource and a per-turn usage flag. It answers the "combo" variable
 * from that resource and passes every other name to the base lookup.
 */
using BeastBreaker.Resources;
using UnityEngine;
using Vo;

namespace BeastBreaker.Player.Ability
{
    public class PlayerHammerAbility : PlayerAbility
    {
        public Resource combo { get; set; }

        public bool usedThisTurn { get; set; }

        public HammerAbilityDefinition hammerDef => definition as HammerAbilityDefinition;
        
        public PlayerHammerAbility(PlayerAbilityDefinition definition, GameObject targetObject) : base(definition, targetObject)
        {
        }

        public override Variable GetVariable(string variableName)
        {
            if (variableName == "combo")
            {
                // The combo resource is converted to int and paired with 0 as the second Variable
                // argument.
                return new Variable((int)combo, 0);
            }

            return base.GetVariable(variableName);
        }
    }
}
