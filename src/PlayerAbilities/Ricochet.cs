/*
 * Defines a ricochet ability whose impact deals base damage plus the avatar's added damage. On a
 * hit it pauses the frame, shakes the screen and spawns hit particles. It overrides no movement
 * hooks, so unlike BasicPierce it creates no trail.
 */
using BeastBreaker.Player;
using BeastBreaker.Player.Ability;
using BeastBreaker.Records;
using RSG;
using UnityEngine;

namespace BeastBreaker.PlayerAbilities {

    public class RicochetDefinition : PlayerAbilityDefinition {
        [Header("Ricochet Definition")]
        public int baseDamage = 1;
        public float pauseTime = 0.01f;
        public ShakeDefinition damageShake;
        public GameObject hitEffect;
    }

    public class Ricochet : PlayerAbility {
        public Ricochet(PlayerAbilityDefinition definition, GameObject targetObject) : base(definition, targetObject) {
        }
        public RicochetDefinition def { get { return definition as RicochetDefinition; } }
        public override Variable GetVariable(string variableName) {
            if (variableName == "damage") {
                // With baseDamage 2 and addDamage 1 the damage read on impact is 3.
                return new Variable(def.baseDamage + targetAvatar.addDamage, def.baseDamage);
            }
            return base.GetVariable(variableName);
        }
        public override void OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path) {
            // Deal damage based on how many entities we correctly hit
            if (Damage(impact, (int) GetVariable("damage"), AttackTarget.Default)) {
                // These effects run only when Damage returns true. A miss causes no pause, shake
                // or particles.
                FreezeFrame(def.pauseTime);
                Shake(def.damageShake);
                SpawnParticles(impact, def.hitEffect);
            }
        }
    }
}
