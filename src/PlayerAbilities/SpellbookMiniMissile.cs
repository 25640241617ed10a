/*
 * A bow ability that, when readied, swaps the avatar's loaded projectiles for one spawned missile
 * at three times the avatar's starting speed and registers it as a target. Unready restores the
 * avatar's own projectile, resets its shoot modifications and destroys the missile. Each impact
 * stops the missile, deals the damage variable, and plays freeze, shake and particles when damage
 * lands. A core hit also costs the casting avatar one damage, credited to itself.
 */
using System;
using BeastBreaker.Player;
using BeastBreaker.Player.Ability;
using BeastBreaker.Player.Weapons;
using BeastBreaker.Records;
using UnityEngine;
using Vo;
using Avatar = BeastBreaker.Player.Avatar;

namespace BeastBreaker.PlayerAbilities
{
    public class SpellbookMiniMissile : PlayerBowAbility
    {
        public SpellbookMiniMissileDefinition def
        {
            get
            {
                return this.definition as SpellbookMiniMissileDefinition;
            }
        }

        public SpellbookMiniMissile(PlayerAbilityDefinition definition, GameObject targetObject) : base(definition, targetObject)
        {
        }

        public override Variable GetVariable(string variableName)
        {
            if (variableName == "damage")
            {
                // Example: baseDamage 1 and addDamage 2 build Variable(3, 1).
                return new Variable(this.def.baseDamage + this.targetAvatar.addDamage, this.def.baseDamage);
            }
            return base.GetVariable(variableName);
        }

        public override void OnAvatarAbilityReady(Avatar avatar, PlayerAbility ability)
        {
            // Clearing first ensures the missile is the only loaded projectile.
            avatar.loadedProjectiles.Clear();
            this.arrow = UnityEngine.Object.Instantiate<Projectile>(this.def.arrowPrefab);
            // Example: a starting speed of 4 sets the missile speed to 12.
            this.arrow.speed.SetAmount(avatar.startingSpeed * 3);
            this.arrow.transform.position = avatar.transform.position;
            avatar.loadedProjectiles.Add(this.arrow);
            this.AddTarget(this.arrow.gameObject);
        }

        public override void OnAvatarAbilityUnready(Avatar avatar, PlayerAbility ability)
        {
            avatar.loadedProjectiles.Clear();
            avatar.loadedProjectiles.Add(avatar.projectile);
            avatar.projectile.shootModifications.angleOffset = 0f;
            avatar.projectile.shootModifications.stepsOverride = 0;
            // Any exception from removing or destroying the missile is swallowed, so unready still
            // finishes when the missile is missing.
            try
            {
                this.RemoveTarget(this.arrow.gameObject);
                UnityEngine.Object.Destroy(this.arrow.gameObject);
            }
            catch
            {
            }
        }

        public override void OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            // The missile stops on its first impact whether or not damage lands.
            projectile.Stop();
            if (base.Damage(impact, (int)GetVariable("damage"), new AttackTarget[] { AttackTarget.Default }))
            {
                base.FreezeFrame(this.def.pauseTime);
                base.Shake(this.def.damageShake, 1f);
                base.SpawnParticles(impact, this.def.hitEffect);
            }
            if (impact.didHitCore)
            {
                // The avatar is both the target and the credited source of this one point.
                this.targetAvatar.entity.Damage(1, this.targetAvatar.entity, null);
            }
        }

        private Projectile arrow;
    }
}
