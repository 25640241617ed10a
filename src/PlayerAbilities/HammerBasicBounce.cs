/*
 * Hammer ability that leaves the avatar's projectile unchanged and only adds damage on impact.
 * Each impact that Damage reports as a hit plays a freeze frame, a shake and hit particles. It
 * also exposes a "charge" variable taken from the definition.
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
    public class HammerBasicBounce : PlayerHammerAbility
    {
        //CONSTRUCTOR
        public HammerBasicBounce(PlayerAbilityDefinition definition, GameObject targetObject) : base(definition, targetObject) {}

        //INTERNAL HELPER PROPERTIES
        //Use these helper properties to shortcut getting the ability definition rather than casting it every time
        public HammerBasicBounceDefinition def => definition as HammerBasicBounceDefinition;

        //PROPERTY CALCULATION LOGIC
        public override Variable GetVariable(string variableName)
        {
            switch (variableName)
            {
                case "damage":
                    // Damage is the definition's base plus the avatar's addDamage; base 1 with
                    // addDamage 1 gives 2.
                    return new Variable(def.baseDamage + targetAvatar.addDamage, def.baseDamage);
                case "charge":
                    // Charge takes no avatar bonus, so both arguments are baseCharge.
                    return new Variable(def.baseCharge, def.baseCharge);
                default:
                    return base.GetVariable(variableName);
            }
        }
        
        /// <summary>
        /// Nothing to set up or undo: this ability keeps the avatar's default projectile and speed.
        /// </summary>
        public override void OnAvatarAbilityReady(Avatar avatar, PlayerAbility ability)
        {
            
        }
        
        public override void OnAvatarAbilityUnready(Avatar avatar, PlayerAbility ability)
        {
            
        }
        
        public override void OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            if (Damage(impact, GetVariable("damage"), AttackTarget.Default))
            {
                FreezeFrame(def.pauseTime);
                Shake(def.damageShake);
                
                SpawnParticles(impact, def.hitEffect);
            }  
        }
    }
}
