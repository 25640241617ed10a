/*
 * An ability that, when readied, loads six projectiles spread evenly around the avatar, all at the
 * avatar's starting speed and each registered as a target. Unready restores the avatar's own
 * projectile and destroys every spawned one. Each impact deals the damage variable and plays
 * freeze, shake and particles if damage lands; the projectile is not stopped, so it keeps moving
 * after a hit.
 */
using System;
using System.Collections.Generic;
using BeastBreaker.Player;
using BeastBreaker.Player.Ability;
using BeastBreaker.Player.Weapons;
using BeastBreaker.Records;
using BeastBreaker.Resources;
using UnityEngine;
using Vo;
using Avatar = BeastBreaker.Player.Avatar;

namespace BeastBreaker.PlayerAbilities
{
    public class SpellbookSixstrike : PlayerAbility
    {
        public SpellbookSixstrikeDefinition def
        {
            get
            {
                return this.definition as SpellbookSixstrikeDefinition;
            }
        }

        public SpellbookSixstrike(PlayerAbilityDefinition definition, GameObject targetObject) : base(definition, targetObject)
        {
        }

        public override Variable GetVariable(string variableName)
        {
            if (variableName == "damage")
            {
                // Example: baseDamage 1 and addDamage 1 give Variable(2, 1).
                return new Variable(this.def.baseDamage + this.targetAvatar.addDamage, this.def.baseDamage);
            }
            return base.GetVariable(variableName);
        }

        public override void OnAvatarAbilityReady(Avatar avatar, PlayerAbility ability)
        {
            avatar.loadedProjectiles.Clear();
            int arrowCount = 6;
            float angleStep = 60f;
            // Centers the fan on zero: -(5 × 60) × 0.5 = -150, so the offsets are -150, -90, -30,
            // 30, 90 and 150 degrees, spanning the full circle.
            float firstAngle = -((arrowCount - 1) * angleStep) * 0.5f;
            this.arrows = new List<Projectile>();
            for (int i = 0; i < arrowCount; i++)
            {
                Projectile projectile = UnityEngine.Object.Instantiate<Projectile>(this.def.arrowPrefab);
                projectile.speed.SetAmount(avatar.startingSpeed);
                projectile.shootModifications.angleOffset = firstAngle + (angleStep * i);
                projectile.transform.position = avatar.transform.position;
                // Every projectile starts at the avatar's position and differs from the others
                // only in its angle offset.
                avatar.loadedProjectiles.Add(projectile);
                this.arrows.Add(projectile);
                // Registered as a target, so the ability's hooks apply to it.
                this.AddTarget(projectile.gameObject);
            }
        }

        public override void OnAvatarAbilityUnready(Avatar avatar, PlayerAbility ability)
        {
            // Puts the avatar's own projectile back as the single loaded one.
            avatar.loadedProjectiles.Clear();
            avatar.loadedProjectiles.Add(avatar.projectile);
            foreach (Projectile projectile in this.arrows)
            {
                // Each projectile has its own try, so one failed removal or destroy does not stop
                // the rest.
                try
                {
                    this.RemoveTarget(projectile.gameObject);
                    UnityEngine.Object.Destroy(projectile.gameObject);
                }
                catch
                {
                }
            }
        }

        public override void OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            if (base.Damage(impact, (int)GetVariable("damage"), new AttackTarget[] { AttackTarget.Default }))
            {
                base.FreezeFrame(this.def.pauseTime);
                base.Shake(this.def.damageShake, 1f);
                base.SpawnParticles(impact, this.def.hitEffect);
            }
        }

        private List<Projectile> arrows;
    }

    public class SpellbookSixstrikeDefinition : PlayerAbilityDefinition
    {
        [Header("BowBasicShot Definition")]
        public Projectile arrowPrefab;

        public ShakeDefinition damageShake;

        public GameObject hitEffect;

        public int baseDamage = 1;

        /// <summary>
        /// Passed to FreezeFrame on every damaging hit.
        /// </summary>
        public float pauseTime = 0.01f;
    }
}
