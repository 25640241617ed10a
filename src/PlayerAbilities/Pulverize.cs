/*
 * Defines an ability that spawns its configured area effect at the avatar's position whenever its
 * projectile hits a beast. Impacts that hit no beast do nothing.
 */
using BeastBreaker.Player;
using BeastBreaker.Player.Ability;
using BeastBreaker.Records;
using BeastBreaker.SpawnEffects;
using UnityEngine;

namespace BeastBreaker.PlayerAbilities {
    public class PulverizeDefinition : PlayerAbilityDefinition {
        [Header("Pulverize Definition")]
        public SpawnEffectValue aoe;

    }
    public class Pulverize : PlayerAbility {
        public Pulverize(PlayerAbilityDefinition definition, GameObject targetObject) : base(definition, targetObject) {
        }

        public PulverizeDefinition def { get { return definition as PulverizeDefinition; } }

        public override Variable GetVariable(string variableName) {
            return base.GetVariable(variableName);
        }

        public override void OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path) {
            if (impact.didHitBeast) {
                // This passes the projectile's pre-impact angle and credits the avatar's entity as
                // creator. ShatteringBlow passes the avatar's whole transform instead.
                Spawn(def.aoe, targetAvatar.transform.position, impact.preImpactAngle, targetAvatar.entity);
            }
        }
    }
}
