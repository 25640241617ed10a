/*
 * Hammer ability that attaches the definition's area of effect to the avatar's projectile while
 * readied and lengthens its path with combo. Area overlaps deal the damage variable; they shake
 * only when damage lands but freeze on every overlap. Each impact queues a reaction that takes 5
 * charge from the avatar.
 */
using System.Collections.Generic;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Player;
using BeastBreaker.Player.Ability;
using BeastBreaker.Records;
using RSG;
using UnityEngine;
using Avatar = BeastBreaker.Player.Avatar;

namespace BeastBreaker.PlayerAbilities
{
    public class HammerSpinMove : PlayerHammerAbility
    {
        //CONSTRUCTOR
        public HammerSpinMove(PlayerAbilityDefinition definition, GameObject targetObject) : base(definition, targetObject) {}

        //INTERNAL HELPER PROPERTIES
        //Use these helper properties to shortcut getting the ability definition rather than casting it every time
        public HammerSpinMoveDefinition def => definition as HammerSpinMoveDefinition;

        //PROPERTY CALCULATION LOGIC
        public override Variable GetVariable(string variableName)
        {
            switch (variableName)
            {
                case "damage":
                    return new Variable(def.baseDamage + targetAvatar.addDamage, def.baseDamage);
                case "extraSteps":
                    // extraSteps is combo times stepMult: combo 2 with the default stepMult of 10
                    // adds 20.
                    return new Variable(combo * def.stepMult, 0);
                case "steps":
                    // Steps add the base, the avatar's addSteps and extraSteps; base 5, addSteps 1
                    // and combo 2 give 5 + 1 + 20 = 26.
                    return new Variable(def.baseSteps + targetAvatar.addSteps + GetVariable("extraSteps"), def.baseSteps);
                default:
                    return base.GetVariable(variableName);
            }
        }
        
        public override void OnAvatarAbilityReady(Avatar avatar, PlayerAbility ability)
        {
            avatar.projectile.aoeData = def.aoeData;
        }
        
        public override void OnAvatarAbilityUnready(Avatar avatar, PlayerAbility ability)
        {
            avatar.projectile.aoeData = null;
        }
        
        public override void OnProjectileAOEOverlap(Projectile projectile, List<Entity> hitEntities, MovePath path)
        {
            if (Damage(hitEntities, GetVariable("damage"), AttackTarget.Default))
            {
                Shake(def.damageShake);
            }
            // The freeze sits outside the damage check, so overlaps that deal no damage still
            // pause.
            FreezeFrame(def.pauseTime);
        }
        
        public override void OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            FightManager.I.AddReaction(() =>
            {
                // The 5 is fixed here rather than read from the definition.
                targetAvatar.charge.Lose(5);
                return Promise.Resolved();
            }, "BasicStrike: Lose Charge");
        }       
    }
}
