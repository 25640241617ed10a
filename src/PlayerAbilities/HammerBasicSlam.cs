/*
 * Hammer ability that gives the avatar's projectile an area of effect while readied. When the
 * projectile finishes moving, the area is repeated once per combo point. Each repeat is a queued
 * pause followed by FlashAoe at the projectile's position and move direction, and one more pause
 * comes at the end. Entities caught by an area overlap take the damage variable, and a damaging
 * overlap adds a freeze frame and shake. Unreadying clears the area data.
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
    public class HammerBasicSlam : PlayerHammerAbility
    {
        //CONSTRUCTOR
        public HammerBasicSlam(PlayerAbilityDefinition definition, GameObject targetObject) : base(definition, targetObject) {}

        //INTERNAL HELPER PROPERTIES
        //Use these helper properties to shortcut getting the ability definition rather than casting it every time
        public HammerBasicSlamDefinition def => definition as HammerBasicSlamDefinition;

        //PROPERTY CALCULATION LOGIC
        public override Variable GetVariable(string variableName)
        {
            switch (variableName)
            {
                case "damage":
                    return new Variable(def.baseDamage + targetAvatar.addDamage, def.baseDamage);
                default:
                    return base.GetVariable(variableName);
            }
        }
        
        public override void OnAvatarAbilityReady(Avatar avatar, PlayerAbility ability)
        {
            // aoeData stays on the default projectile until OnAvatarAbilityUnready sets it back to
            // null.
            avatar.projectile.aoeData = def.aoeData;
        }
        
        public override void OnAvatarAbilityUnready(Avatar avatar, PlayerAbility ability)
        {
            avatar.projectile.aoeData = null;
        }
        
        public override void OnProjectileEndMove(Projectile projectile, MovePath path)
        {
            // With combo 2 the reactions run pause, flash, pause, flash, pause; with combo 0 only
            // the final pause is queued.
            for (var i = 0; i < combo; i++)
            {
                FightManager.I.AddReaction(() =>
                {
                    return PromiseClock.Wait(def.slamPauseTime);
                }, "HammerBasicShatterDefinition: Freeze");
                FightManager.I.AddReaction(() =>
                {
                    projectile.FlashAoe(projectile.transform.position, projectile.moveDir);
                    return Promise.Resolved();
                }, "HammerBasicShatterDefinition: Damage");
            }
            
            FightManager.I.AddReaction(() =>
            {
                return PromiseClock.Wait(def.slamPauseTime);
            }, "HammerBasicShatterDefinition: Freeze");
        }
        
        public override void OnProjectileAOEOverlap(Projectile projectile, List<Entity> hitEntities, MovePath path)
        {
            // All entities of one overlap go to Damage in a single call, so the freeze and shake
            // play once per overlap rather than once per entity.
            if (Damage(hitEntities, GetVariable("damage"), AttackTarget.Default))
            {
                FreezeFrame(def.pauseTime);
                Shake(def.damageShake);
            }  
        }
    }
}
