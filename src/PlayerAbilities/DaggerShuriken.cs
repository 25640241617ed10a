/*
 * Turns the avatar's shot into a ring of daggers spaced evenly around a full circle, and damages
 * whatever each dagger strikes. Readying replaces the avatar's loaded projectiles with newly
 * instantiated daggers. Each dagger is registered as a target and linked back to this ability
 * through its Dagger component. Unreadying restores the avatar's own projectile and destroys every
 * dagger that never moved. A damaging impact freezes, shakes and spawns particles, then pins the
 * dagger to the first living beast organ it hit. Starting the ability empties count, which
 * readying reads for the number of daggers.
 */
using System.Collections.Generic;
using System.Linq;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Player;
using BeastBreaker.Player.Ability;
using BeastBreaker.Records;
using RSG;
using UnityEngine;
using Avatar = BeastBreaker.Player.Avatar;

namespace BeastBreaker.PlayerAbilities
{
    public class DaggerShuriken : PlayerDaggerAbility
    {
        /// <summary>
        /// Daggers created by the last OnAvatarAbilityReady call; OnAvatarAbilityUnready walks this
        /// list and then sets it to null.
        /// </summary>
        private List<Projectile> daggers;
    
        //CONSTRUCTOR
        public DaggerShuriken(PlayerAbilityDefinition definition, GameObject targetObject) : base(definition, targetObject) {}

        //INTERNAL HELPER PROPERTIES
        //Use these helper properties to shortcut getting the ability definition rather than casting it every time
        public DaggerShurikenDefinition def => definition as DaggerShurikenDefinition;
        
        //PROPERTY CALCULATION LOGIC
        public override Variable GetVariable(string variableName)
        {
            switch (variableName) {
                case "damage":
                    return new Variable(def.baseDamage + targetAvatar.addDamage, def.baseDamage);
                default:
                    return base.GetVariable(variableName);
            }
        }
        
        public override void OnAvatarAbilityReady(Avatar avatar, PlayerAbility ability)
        {
            avatar.loadedProjectiles.Clear();
            // Each dagger gets an equal share of 360 degrees: a count of 4 gives a spread of 90,
            // so the offsets are 0, 90, 180 and 270.
            var angleSpread = 360f / (int) count;
            daggers = new List<Projectile>();
            for (var i = 0; i < (int) count; i++)
            {
                var newDagger = Object.Instantiate(def.daggerPrefab);
                // Daggers fly at one and a half times the avatar's starting speed, rounded to a
                // whole number; a starting speed of 3 gives 4.5, which RoundToInt rounds to the
                // even value 4.
                newDagger.speed.SetAmount(Mathf.RoundToInt(avatar.startingSpeed * 1.5f));
                newDagger.transform.position = avatar.transform.position;
                avatar.loadedProjectiles.Add(newDagger);
                newDagger.shootModifications.angleOffset = angleSpread * i;
                newDagger.GetComponent<Dagger>().ability = this;
                daggers.Add(newDagger);
                AddTarget(newDagger.gameObject);
            }
        }
        
        public override void OnAvatarAbilityUnready(Avatar avatar, PlayerAbility ability)
        {  
            avatar.loadedProjectiles.Clear();
            avatar.loadedProjectiles.Add(avatar.projectile);
            foreach (var dagger in daggers)
            {
                try
                {
                    // Only daggers that have not moved are removed and destroyed, so a dagger
                    // already thrown stays in the scene. An exception for one dagger is swallowed
                    // and the loop goes on to the rest.
                    if (!dagger.hasMoved)
                    {
                        RemoveTarget(dagger.gameObject);
                        Object.Destroy(dagger.gameObject);
                    }
                } catch {}
            }
            
            daggers = null;
        }
        
        public override void OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            if (Damage(impact, GetVariable("damage"), AttackTarget.Default))
            {
                FreezeFrame(def.pauseTime);
                Shake(def.damageShake);
                
                SpawnParticles(impact, def.hitEffect);

                // Only a living beast organ qualifies; if no hit entity matches, the dagger is
                // simply stopped where it is.
                var hitEntity = impact.hitEntities.FirstOrDefault(e => e.isBeastOrgan && e.isAlive);
                Debug.Log($"Hit entity: {hitEntity}");
                
                if (hitEntity != null)
                {
                    // Moving the dagger to the impact point before parenting keeps it attached to
                    // the organ at the spot it struck.
                    projectile.transform.position = (Vector3) impact.pos;
                    projectile.transform.SetParent(hitEntity.transform);
                }
            }  

            projectile.Stop();
        }
        
        public override void OnAvatarAbilityStart(Avatar avatar, PlayerAbility ability)
        {
            count.LoseAll();
        }
    }
}
