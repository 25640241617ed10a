using BeastBreaker.Player;
using BeastBreaker.Player.Ability;
using BeastBreaker.Records;
using RSG;
using UnityEngine;

namespace BeastBreaker.PlayerAbilities {

    public class CautiousStrikeDefinition : PlayerAbilityDefinition {
        [Header("CautiousStrike Definition")]
        public int baseDamage = 1;
        public float pauseTime = 0.01f;
        public ShakeDefinition damageShake;
    }

    /// <summary>
    /// Strike that grants block for every collision before it deals damage.
    /// </summary>
    public class CautiousStrike : PlayerAbility {
        public CautiousStrike(PlayerAbilityDefinition definition, GameObject targetObject) : base(definition, targetObject) {
        }
        public CautiousStrikeDefinition def { get { return definition as CautiousStrikeDefinition; } }
        public override Variable GetVariable(string variableName) {
            if (variableName == "damage") {
                return new Variable(def.baseDamage + targetAvatar.addDamage, def.baseDamage);
            }
            return base.GetVariable(variableName);
        }
        public override void OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path) {
            // Gain block based on number of collisions
            targetAvatar.entity.block.Gain(impact.numObjectsHit);
            // Deal damage based on how many entities we correctly hit
            if (Damage(impact, (int) GetVariable("damage"), AttackTarget.Default)) {
                // Freeze frame the game so player can enjoy hit
                FreezeFrame(def.pauseTime);
                // Shake the screen so player can know they've been hit
                Shake(def.damageShake);
            }
        }
    }
}
