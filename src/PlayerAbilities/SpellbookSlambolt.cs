/*
 * An ability that loads one slow projectile that speeds up and grows stronger as it travels. Ready
 * spawns it at a quarter of the avatar's starting speed with a speed max of 30 and resets the step
 * count. Each step adds one to the count and one to the speed. On impact, damage is the steps
 * travelled divided by stepsPerDamage, and the shake scales with that damage. Unready restores the
 * avatar's own projectile.
 */
using System;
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
    public class SpellbookSlambolt : PlayerAbility
    {
        public SpellbookSlamboltDefinition def
        {
            get
            {
                return this.definition as SpellbookSlamboltDefinition;
            }
        }

        public SpellbookSlambolt(PlayerAbilityDefinition definition, GameObject targetObject) : base(definition, targetObject)
        {
        }

        /// <summary>
        /// Answers only from the base, so the definition's baseDamage is not read in this file.
        /// </summary>
        public override Variable GetVariable(string variableName)
        {
            return base.GetVariable(variableName);
        }

        public override void OnAvatarAbilityReady(Avatar avatar, PlayerAbility ability)
        {
            avatar.loadedProjectiles.Clear();
            this.arrow = UnityEngine.Object.Instantiate<Projectile>(this.def.arrowPrefab);
            // Example: a starting speed of 8 gives a speed of 2.
            this.arrow.speed.SetAmount(avatar.startingSpeed * 0.25f);
            this.arrow.speed.SetMax(30, ResourceMaxBehaviour.NoChange);
            this.arrow.transform.position = avatar.transform.position;
            avatar.loadedProjectiles.Add(this.arrow);
            // Resets only here, so the count keeps growing across later impacts until the next
            // ready.
            this.stepsTraveled = 0;
            this.AddTarget(this.arrow.gameObject);
        }

        public override void OnAvatarAbilityUnready(Avatar avatar, PlayerAbility ability)
        {
            avatar.loadedProjectiles.Clear();
            avatar.loadedProjectiles.Add(avatar.projectile);
            avatar.projectile.shootModifications.angleOffset = 0f;
            avatar.projectile.shootModifications.stepsOverride = 0;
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
            // Only impacts that can deal damage stop the projectile; other impacts let it fly on.
            if (impact.canDoDamage)
            {
                projectile.Stop();
            }
            // Integer division floors already. Example: 12 steps with stepsPerDamage 5 gives 2,
            // and under 5 steps gives 0; stepsPerDamage must not be zero.
            int damage = (int)Mathf.Floor(this.stepsTraveled / this.def.stepsPerDamage);
            if (base.Damage(impact, damage, new AttackTarget[] { AttackTarget.Default }))
            {
                base.FreezeFrame(this.def.pauseTime);
                // With a shake strength equal to the damage, 2 damage shakes twice as hard as 1.
                base.Shake(this.def.damageShake, (float)damage);
                base.SpawnParticles(impact, this.def.hitEffect);
            }
        }

        public override void OnProjectileTakeStep(Projectile projectile, int stepCount, MovePath path)
        {
            this.stepsTraveled++;
            // Raises the arrow field's speed, not the stepping projectile passed in.
            this.arrow.speed.Gain(1);
        }

        private int stepsTraveled;

        private Projectile arrow;
    }

    public class SpellbookSlamboltDefinition : PlayerAbilityDefinition
    {
        [Header("SpellbookSlambolt Definition")]
        public Projectile arrowPrefab;

        public ShakeDefinition damageShake;

        public GameObject hitEffect;

        public int baseDamage = 1;

        public float pauseTime = 0.01f;

        /// <summary>
        /// The number of steps the projectile must travel to add one point of damage.
        /// </summary>
        public int stepsPerDamage = 5;
    }
}
