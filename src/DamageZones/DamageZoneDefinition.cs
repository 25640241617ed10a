/*
 * An asset describing one kind of damage zone: its display text, icon, tiled pattern look, whether
 * it shows a magnitude, and which entities it can affect. Zone behaviour comes from subclasses
 * overriding the five virtual hooks, each of which takes the attack and a DamageZoneValue.
 * GetAllPossibleEntities turns damageTarget into a deduplicated list drawn from the static avatar,
 * projectile or entity registries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BeastBreaker.Beasts;
using BeastBreaker.Player;
using UnityEngine;
using Vo;
using Avatar = BeastBreaker.Player.Avatar;

namespace BeastBreaker.DamageZones
{
    [CreateAssetMenu(fileName = "NewDamageZone", menuName = "Beast Breaker/Damage Zone", order = -20)]
    public class DamageZoneDefinition : ScriptableData
    {
        public override string namespaceName
        {
            get
            {
                return "BeastBreaker.DamageZones";
            }
        }

        public override Type baseClass
        {
            get
            {
                return typeof(DamageZoneDefinition);
            }
        }

        /// <summary>
        /// Empty by default, so a subclass overrides only the hooks it needs; AcidZone, PoisonZone
        /// and StickyZone override only the stop-move hook.
        /// </summary>
        public virtual void OnTriggerAttack(BeastAttack attack, DamageZoneValue zoneValue)
        {
        }

        public virtual void OnEntityEnter(Entity entity, BeastAttack attack, DamageZoneValue zoneValue)
        {
        }

        public virtual void OnEntityExit(Entity entity, BeastAttack attack, DamageZoneValue zoneValue)
        {
        }

        public virtual void OnEntityStartMove(Entity entity, BeastAttack attack, DamageZoneValue zoneValue)
        {
        }

        public virtual void OnEntityStopMove(Entity entity, BeastAttack attack, DamageZoneValue zoneValue)
        {
        }

        public List<Entity> GetAllPossibleEntities()
        {
            // A set is used so that any entity reached twice, for example through both registries,
            // appears once.
            HashSet<Entity> entities = new HashSet<Entity>();
            switch (this.damageTarget)
            {
                case DamageZoneTarget.AvatarsOnly:
                    foreach (Avatar avatar in Avatar.allAvatars)
                    {
                        entities.Add(avatar.entity);
                    }
                    break;
                case DamageZoneTarget.ProjectilesOnly:
                    foreach (Projectile projectile in Projectile.allProjectiles)
                    {
                        entities.Add(projectile.entity);
                    }
                    break;
                case DamageZoneTarget.AvatarsAndProjectiles:
                    foreach (Avatar avatar in Avatar.allAvatars)
                    {
                        entities.Add(avatar.entity);
                    }
                    foreach (Projectile projectile in Projectile.allProjectiles)
                    {
                        entities.Add(projectile.entity);
                    }
                    break;
                case DamageZoneTarget.AllEntities:
                    entities.UnionWith(Entity.allEntities);
                    break;
                // None adds nothing, so the caller gets an empty list.
                case DamageZoneTarget.None:
                    break;
            }
            // The list follows HashSet enumeration, which does not promise any particular order.
            return entities.ToList();
        }

        [Header("Damage Zone")]
        public string displayName;

        /// <summary>
        /// May contain the placeholder [magnitude], which DamageZoneValue.GetDescriptionString
        /// replaces with the current magnitude.
        /// </summary>
        [TextArea]
        public string description;

        public Sprite icon;

        /// <summary>
        /// Defaults to avatars only, so a new asset ignores projectiles until this is changed.
        /// </summary>
        public DamageZoneTarget damageTarget = DamageZoneTarget.AvatarsOnly;

        [Header("Zone Pattern")]
        public Sprite pattern;

        /// <summary>
        /// DamageZoneValueView draws the background with this color at 75% alpha.
        /// </summary>
        public Color color;

        /// <summary>
        /// When false, DamageZoneValueView hides the magnitude counter.
        /// </summary>
        public bool hasMagnitude = true;

        /// <summary>
        /// DamageZoneValueView uses this as the background Image's pixelsPerUnitMultiplier.
        /// </summary>
        public float uiTiling = 10f;

        public float worldTiling = 10f;
    }
}
