/*
 * Hammer ability that slows the avatar's projectile to half its starting speed while readied and
 * builds charge as the projectile travels. Each step queues a reaction that adds the "charge"
 * variable to the avatar's charge, so a longer path yields more charge. An impact stops the
 * projectile before damage is dealt, and a damaging hit adds a freeze frame, shake and particles.
 * Unreadying puts the projectile back to full starting speed.
 */
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Player;
using BeastBreaker.Player.Ability;
using BeastBreaker.Records;
using RSG;
using UnityEngine;
using Avatar = BeastBreaker.Player.Avatar;

namespace BeastBreaker.PlayerAbilities
{
    public class HammerBasicCharge : PlayerHammerAbility
    {
        //CONSTRUCTOR
        public HammerBasicCharge(PlayerAbilityDefinition definition, GameObject targetObject) : base(definition, targetObject) {}

        //INTERNAL HELPER PROPERTIES
        //Use these helper properties to shortcut getting the ability definition rather than casting it every time
        public HammerBasicChargeDefinition def => definition as HammerBasicChargeDefinition;

        //PROPERTY CALCULATION LOGIC
        public override Variable GetVariable(string variableName)
        {
            switch (variableName)
            {
                case "damage":
                    return new Variable(def.baseDamage + targetAvatar.addDamage, def.baseDamage);
                case "charge":
                    return new Variable(def.baseCharge, def.baseCharge);
                default:
                    return base.GetVariable(variableName);
            }
        }
        
        public override void OnAvatarAbilityReady(Avatar avatar, PlayerAbility ability)
        {
            // Half speed lasts until OnAvatarAbilityUnready restores startingSpeed.
            avatar.projectile.speed.SetAmount(avatar.startingSpeed / 2);
        }
        
        public override void OnAvatarAbilityUnready(Avatar avatar, PlayerAbility ability)
        {
            avatar.projectile.speed.SetAmount(avatar.startingSpeed);
        }
        
        public override void OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            projectile.Stop();

            if (Damage(impact, GetVariable("damage"), AttackTarget.Default))
            {
                FreezeFrame(def.pauseTime);
                Shake(def.damageShake);
                
                SpawnParticles(impact, def.hitEffect);
            }  
        }
        
        public override void OnProjectileTakeStep(Projectile projectile, int stepCount, MovePath path)
        {
            FightManager.I.AddReaction(() =>
            {
                // With baseCharge 2, a path of 3 steps adds 2 per step, 6 in total; the gain is
                // applied when the reaction runs, not when the step is reported.
                targetAvatar.charge.Gain(GetVariable("charge"));
                return Promise.Resolved();
            }, "BasicStrike: Gain Charge");
        }
    }
}
