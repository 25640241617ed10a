/*
 * Defines a shield bash that removes all block from the projectile's entity when the projectile
 * starts moving, then deals damage on impact. Damage is base damage plus the avatar's added
 * damage. A hit triggers a freeze frame and a screen shake, but no particles.
 */
using BeastBreaker.Player;
using BeastBreaker.Player.Ability;
using BeastBreaker.Records;
using BeastBreaker.SpawnEffects;
using RSG;
using UnityEngine;

namespace BeastBreaker.PlayerAbilities {
    public class ShieldBashDefinition : PlayerAbilityDefinition {
        [Header("ShieldBash Definition")]
        public int baseDamage = 1;
        public float pauseTime = 0.01f;
        public ShakeDefinition damageShake;
    }

    public class ShieldBash : PlayerAbility {

        public ShieldBash(PlayerAbilityDefinition definition, GameObject targetObject) : base(definition, targetObject) {
        }
        public ShieldBashDefinition def { get { return definition as ShieldBashDefinition; } }
        public override Variable GetVariable(string variableName) {
            if (variableName == "damage") {
                // With baseDamage 1 and addDamage 3 the total is 4 and the base stays 1.
                return new Variable(def.baseDamage + targetAvatar.addDamage, def.baseDamage);
            }
            return base.GetVariable(variableName);
        }
        public override void OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path) {
            // Deal damage based on how many entities we correctly hit
            if (Damage(impact, (int)GetVariable("damage"), AttackTarget.Default)) {
                FreezeFrame(def.pauseTime);
                Shake(def.damageShake);
            }
        }
        // Remove all block when whip launches
        public override void OnProjectileStartMove(Projectile projectile) {
            // Block is cleared on the projectile's entity, whereas CautiousStrike gains block on
            // targetAvatar.entity.
            projectile.entity.block.LoseAll();
        }
    }
}
