/*
 * Defines an ability that spawns its configured area effect at the avatar's transform whenever its
 * projectile hits a beast. Impacts on anything else are ignored.
 */
using BeastBreaker.Player;
using BeastBreaker.Player.Ability;
using BeastBreaker.Records;
using BeastBreaker.SpawnEffects;
using UnityEngine;

namespace BeastBreaker.PlayerAbilities {
    public class ShatteringBlowDefinition : PlayerAbilityDefinition {
        [Header("ShatteringBlow Definition")]
        public SpawnEffectValue aoe;
    }
    public class ShatteringBlow : PlayerAbility {
        public ShatteringBlow(PlayerAbilityDefinition definition, GameObject targetObject) : base(definition, targetObject) {
        }

        public ShatteringBlowDefinition def { get { return definition as ShatteringBlowDefinition; } }

        public override Variable GetVariable(string variableName) {
            return base.GetVariable(variableName);
        }

        public override void OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path) {
            if (impact.didHitBeast) {
                // This passes the avatar's transform rather than a position and angle as Pulverize
                // does. The avatar's entity is credited as creator.
                Spawn(def.aoe, targetAvatar.transform, targetAvatar.entity);
            }
        }
    }
}
