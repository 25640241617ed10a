/*
 * Single-projectile spell that swaps the avatar's loaded shot for one arrow carrying the
 * definition's area of effect. The arrow moves at three quarters of the avatar's starting speed.
 * Spawning its area shakes, and an overlap that deals damage adds a freeze frame. Unreadying
 * restores the avatar's own projectile, zeroes its angle offset and steps override, and destroys
 * the arrow.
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
    public class SpellbookFireball : PlayerAbility
    {
        /// <summary>
        /// Arrow created by the last readying and destroyed again on unready.
        /// </summary>
        private Projectile arrow;
        
        //CONSTRUCTOR
        public SpellbookFireball(PlayerAbilityDefinition definition, GameObject targetObject) : base(definition, targetObject) {}

        //INTERNAL HELPER PROPERTIES
        //Use these helper properties to shortcut getting the ability definition rather than casting it every time
        public SpellbookFireballDefinition def => definition as SpellbookFireballDefinition;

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
            avatar.loadedProjectiles.Clear();
            
            arrow = Object.Instantiate(def.arrowPrefab);
            // Three quarters of the starting speed: a starting speed of 8 gives 6.
            arrow.speed.SetAmount(avatar.startingSpeed * .75f);
            arrow.aoeData = def.aoeData;
            arrow.transform.position = avatar.transform.position;
            avatar.loadedProjectiles.Add(arrow);
            AddTarget(arrow.gameObject);
        }
        
        public override void OnAvatarAbilityUnready(Avatar avatar, PlayerAbility ability)
        {
            avatar.loadedProjectiles.Clear();
            avatar.loadedProjectiles.Add(avatar.projectile);
            // Resetting both shoot modifications returns the default projectile to an unmodified
            // shot.
            avatar.projectile.shootModifications.angleOffset = 0;
            avatar.projectile.shootModifications.stepsOverride = 0;

            try
            {
                // The arrow is destroyed even after it has flown; any exception raised here is
                // swallowed.
                RemoveTarget(arrow.gameObject);
                Object.Destroy(arrow.gameObject);
            } catch {}
        }
        
        public override void OnProjectileAOESpawn(Projectile projectile, AreaOfEffect aoe, MovePath path)
        {
            // The shake plays when the area appears, whether or not anything is damaged.
            Shake(def.damageShake);
        }
        
        public override void OnProjectileAOEOverlap(Projectile projectile, List<Entity> hitEntities, MovePath path)
        {
            if (Damage(hitEntities, GetVariable("damage"), AttackTarget.Default))
            {
                FreezeFrame(def.pauseTime);
            }

        }
    }
}
