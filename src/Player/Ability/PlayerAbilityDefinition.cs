/*
 * Asset that describes one player ability: display data, effect and impact text, and movement
 * settings. GetNewInstance builds the runtime ability by reflection. It passes this definition and
 * a target object to the constructor of scriptClass, which matches the constructors of the
 * PlayerAbility subclasses.
 */
using System;
using BeastBreaker.Arenas;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Resources;
using BeastBreaker.StatusEffects;
using BeastBreaker.UI;
using RSG;
using TMPro;
using UnityEngine;
using Vo;
using Object = UnityEngine.Object;

namespace BeastBreaker.Player.Ability
{
    [CreateAssetMenu(fileName = "NewAbility", menuName = "Beast Breaker/Player Ability", order = -20)]
    public class PlayerAbilityDefinition : ActiveEffectDefinition
    {
        [Header("Player Ability")]
        public string displayName;
        public Color bgColor = Color.blue;
        public int baseCost;
        public Sprite icon;
        
        [Header("Effect")]
        [TextArea]
        public string effectDescription;
        
        [Header("Movement")]
        public bool hasMovement;
        [TextArea] 
        public string impactDescription;
        [SortingLayer]
        public string showAvatarOnLayer = "Avatar";
        /// <summary>
        /// Shown in the inspector only when hasMovement is ticked; collisionModifier in turn
        /// depends on doesModifyCollision.
        /// </summary>
        [ShowIfBool("hasMovement")]
        public int baseSteps = 5;
        [ShowIfBool("hasMovement")]
        public bool doesModifyCollision;
        [ShowIfBool("doesModifyCollision")]
        public CollisionModifier collisionModifier;

        public override string namespaceName => "BeastBreaker.PlayerAbilities";
        public override Type baseClass => typeof(PlayerAbilityDefinition);

        /// <summary>
        /// scriptClass needs a constructor taking (PlayerAbilityDefinition, GameObject); if the
        /// created object is not a PlayerAbility, `as` returns null.
        /// </summary>
        public PlayerAbility GetNewInstance(GameObject targetObject) =>
            Activator.CreateInstance(scriptClass, this, targetObject) as PlayerAbility;
    }
}
