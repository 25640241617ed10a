/*
 * Dagger ability holding a settable count resource. It exposes its definition as a
 * DaggerAbilityDefinition, which is null for any other definition type.
 */
using BeastBreaker.Resources;
using UnityEngine;
using Vo;

namespace BeastBreaker.Player.Ability
{
    public class PlayerDaggerAbility : PlayerAbility
    {
        public Resource count { get; set; }

        public DaggerAbilityDefinition daggerDef => definition as DaggerAbilityDefinition;
        
        public PlayerDaggerAbility(PlayerAbilityDefinition definition, GameObject targetObject) : base(definition, targetObject)
        {
        }
    }
}
