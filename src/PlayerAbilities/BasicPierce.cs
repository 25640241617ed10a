/*
 * Defines a piercing projectile ability that damages what it hits and shows a trail while the
 * projectile moves. GetVariable supplies the damage figure, and the impact hook reads it. A trail
 * object is created when the projectile starts moving and destroyed when it stops, so the start
 * and end hooks must come in pairs.
 */
using BeastBreaker.Player;
using BeastBreaker.Player.Ability;
using BeastBreaker.Records;
using RSG;
using UnityEngine;

namespace BeastBreaker.PlayerAbilities {

    public class BasicPierceDefinition : PlayerAbilityDefinition {
        [Header("BasicPierce Definition")]
        public int baseDamage = 1;
        public GameObject trailEffect;
        public GameObject hitEffect;
        public ShakeDefinition damageShake;
    }

    public class BasicPierce : PlayerAbility {

        /// <summary>
        /// Holds one trail at a time. It is set at move start and destroyed at move end.
        /// </summary>
        private GameObject spawnedTrail;

        public BasicPierce(PlayerAbilityDefinition definition, GameObject targetObject) : base(definition, targetObject) {
        }
        public BasicPierceDefinition def { get { return definition as BasicPierceDefinition; } }
        public override Variable GetVariable(string variableName) {
            if (variableName == "damage") {
                // The Variable is built from the total and the unmodified base. With baseDamage 1
                // and addDamage 2 it holds 3 and 1.
                return new Variable(def.baseDamage + targetAvatar.addDamage, def.baseDamage);
            }
            return base.GetVariable(variableName);
        }
        public override void OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path) {
            // Deal damage based on how many entities we correctly hit
            if (Damage(impact, (int) GetVariable("damage"), AttackTarget.Default)) {
                // Particles and shake happen only when Damage reports a hit.
                SpawnParticles(impact, def.hitEffect);
                Shake(def.damageShake);
            }
        }

        public override void OnProjectileStartMove(Projectile projectile) {
            // Parenting the trail to the projectile transform makes it follow the projectile.
            spawnedTrail = GameObject.Instantiate(def.trailEffect, projectile.transform);
        }

        public override void OnProjectileEndMove(Projectile projectile, MovePath path) {
            GameObject.Destroy(spawnedTrail);
        }
    }
}
