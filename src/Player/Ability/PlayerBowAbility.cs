/*
 * Bow ability that answers the "ammoCost" variable from its bow definition. Every other variable
 * name is passed to the base PlayerAbility lookup.
 */
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Resources;
using RSG;
using BeastBreaker.Beasts.Appearance;
using BeastBreaker.Effects;
using UnityEngine;
using Vo;

namespace BeastBreaker.Player.Ability
{
    public class PlayerBowAbility : PlayerAbility
    {
        public PlayerBowAbility(PlayerAbilityDefinition definition, GameObject targetObject) : base(definition, targetObject)
        {
        }

        /// <summary>
        /// Reads the same variable through GetVariable and converts the result to int.
        /// </summary>
        public int ammoCost => (int)GetVariable("ammoCost");

        public override Variable GetVariable(string variableName)
        {
            switch (variableName)
            {
                case "ammoCost":
                    // Assumes the definition is a BowAbilityDefinition; the base ammo cost fills
                    // both Variable arguments.
                    var bowDef = def as BowAbilityDefinition;
                    return new Variable(bowDef.baseAmmoCost, bowDef.baseAmmoCost);
                default: return base.GetVariable(variableName);
            }
        }
    }
}
