/*
 * Asset describing a status effect's display, its magnitude options and its script class.
 * GetNewInstance creates the runtime StatusEffect by reflection, passing this definition to the
 * one-argument constructor of the chosen class.
 */
using System;
using UnityEngine;

using BeastBreaker.Player;
using BeastBreaker.Player.Ability;
using BeastBreaker.Resources;
using BeastBreaker.Records;
using BeastBreaker.SpawnEffects;

namespace BeastBreaker.StatusEffects
{
    [CreateAssetMenu(menuName = "Beast Breaker/Status Effect", fileName = "NewStatusEffect", order = -20)]
    public class StatusEffectDefinition : ActiveEffectDefinition
    {
        [Header("Display")]
        public StatusEffectType type;
        public string displayName = "New Card";
        public Sprite icon;
        [TextArea]
        public string displayDesc;

        [Header("Magnitude")]
        public bool hasMagnitude;
        [ShowIfBool("hasMagnitude")]
        public bool canHaveZeroMagnitude;

        public override string namespaceName { get { return "BeastBreaker.StatusEffects"; } }
        public override Type baseClass { get { return typeof(StatusEffectDefinition); } }



        public StatusEffect GetNewInstance ()
        {
            var instance = Activator.CreateInstance(scriptClass, new object[] { this });
            // Activator throws if the class has no constructor taking the definition; a result
            // that is not a StatusEffect becomes null.
            return instance as StatusEffect;
        }
    }

}
