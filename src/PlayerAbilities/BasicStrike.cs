/*
 * Defines a basic strike. On each projectile impact it queues a reaction that gives the avatar one
 * charge per object hit, then deals base damage plus the avatar's added damage. When the damage
 * lands, a freeze frame, a screen shake and hit particles follow.
 */
using BeastBreaker.Player;
using BeastBreaker.Player.Ability;
using BeastBreaker.Records;
using RSG;
using UnityEngine;

namespace BeastBreaker.PlayerAbilities {

    public class BasicStrikeDefinition : PlayerAbilityDefinition {
        [Header("BasicStrike Definition")]
        public int baseDamage = 1;
        public float pauseTime = 0.01f;
        public ShakeDefinition damageShake;
        public GameObject hitEffect;
    }

    public class BasicStrike : PlayerAbility {
        public BasicStrike(PlayerAbilityDefinition definition, GameObject targetObject) : base(definition, targetObject) {
        }
        public BasicStrikeDefinition def { get { return definition as BasicStrikeDefinition; } }
        public override Variable GetVariable(string variableName) {
            if (variableName == "damage") {
                // With baseDamage 1 and addDamage 0 the total and base are both 1.
                return new Variable(def.baseDamage + targetAvatar.addDamage, def.baseDamage);
            }
            return base.GetVariable(variableName);
        }
        public override void OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path) {
            // The charge gain is queued instead of applied at once. It returns an already resolved
            // promise, so the reaction adds no wait.
            FightManager.I.AddReaction(() => {
                // With numObjectsHit 2 the avatar gains 2 charge.
                targetAvatar.charge.Gain(impact.numObjectsHit);
                return Promise.Resolved();
            }, "BasicStrike: Gain Charge");
            // Deal damage based on how many entities we correctly hit
            if (Damage(impact, (int) GetVariable("damage"), AttackTarget.Default)) {
                // pauseTime defaults to 0.01. The freeze, shake and particles run only when Damage
                // returns true.
                FreezeFrame(def.pauseTime);
                Shake(def.damageShake);
                SpawnParticles(impact, def.hitEffect);
            }
        }
    }
}
