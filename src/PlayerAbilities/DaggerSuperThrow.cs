/*
 * Single-dagger throw. Readying swaps the avatar's loaded projectiles for one new dagger, and
 * unreadying restores the avatar's default projectile and destroys the dagger if it never moved.
 * An impact that deals damage plays a freeze frame, a shake and hit particles. The dagger is kept
 * in a field so the unready step can find it.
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
    public class DaggerSuperThrow : PlayerDaggerAbility
    {
        /// <summary>
        /// Dagger made by the most recent OnAvatarAbilityReady; OnAvatarAbilityUnready reads it.
        /// </summary>
        private Projectile dagger;
        
        //CONSTRUCTOR
        public DaggerSuperThrow(PlayerAbilityDefinition definition, GameObject targetObject) : base(definition, targetObject) {}

        //INTERNAL HELPER PROPERTIES
        //Use these helper properties to shortcut getting the ability definition rather than casting it every time
        public DaggerSuperThrowDefinition def => definition as DaggerSuperThrowDefinition;

        //PROPERTY CALCULATION LOGIC
        public override Variable GetVariable(string variableName)
        {
            switch (variableName)
            {
                case "damage":
                    // With baseDamage 1 and an avatar addDamage of 2 the first argument is 3, and
                    // baseDamage is passed as the second.
                    return new Variable(def.baseDamage + targetAvatar.addDamage, def.baseDamage);
                default:
                    return base.GetVariable(variableName);
            }
        }
        
        public override void OnAvatarAbilityReady(Avatar avatar, PlayerAbility ability)
        {
            avatar.loadedProjectiles.Clear();
            dagger = Object.Instantiate(def.daggerPrefab);
            // Same speed rule as the shuriken daggers: 1.5 times the avatar's starting speed,
            // rounded to a whole number.
            dagger.speed.SetAmount(Mathf.RoundToInt(avatar.startingSpeed * 1.5f));
            dagger.transform.position = avatar.transform.position;
            avatar.loadedProjectiles.Add(dagger);
            dagger.GetComponent<Dagger>().ability = this;
            AddTarget(dagger.gameObject);
        }
        
        public override void OnAvatarAbilityUnready(Avatar avatar, PlayerAbility ability)
        {
            avatar.loadedProjectiles.Clear();
            avatar.loadedProjectiles.Add(avatar.projectile);
            try
            {
                // A dagger that has already moved stays in the scene; any exception raised here is
                // swallowed.
                if (!dagger.hasMoved)
                {
                    RemoveTarget(dagger.gameObject);
                    Object.Destroy(dagger.gameObject);
                }
            } catch {}
        }
        
        public override void OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            // The effects play only when Damage reports a hit, and this method does not call Stop
            // on the projectile.
            if (Damage(impact, GetVariable("damage"), AttackTarget.Default))
            {
                FreezeFrame(def.pauseTime);
                Shake(def.damageShake);
                
                SpawnParticles(impact, def.hitEffect);
            }  
        }
    }
}
