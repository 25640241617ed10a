using BeastBreaker.Player;
using BeastBreaker.Player.Ability;
using BeastBreaker.Records;
using RSG;
using UnityEngine;
using Avatar = BeastBreaker.Player.Avatar;

namespace BeastBreaker.PlayerAbilities {

    public class FrenzyDefinition : PlayerAbilityDefinition {
        [Header("Frenzy Definition")]
        public int baseDamage = 1;
        public float pauseTime = 0.01f;
        public ShakeDefinition damageShake;
    }

    /// <summary>
    /// Each impact raises the projectile's speed; the total is undone when the ability ends.
    /// </summary>
    public class Frenzy : PlayerAbility {

        int addedSpeed;

        public Frenzy(PlayerAbilityDefinition definition, GameObject targetObject) : base(definition, targetObject) {
        }
        public FrenzyDefinition def { get { return definition as FrenzyDefinition; } }
        public override Variable GetVariable(string variableName) {
            if (variableName == "damage") {
                return new Variable(def.baseDamage + targetAvatar.addDamage, def.baseDamage);
            }
            return base.GetVariable(variableName);
        }
        public override void OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path) {
            // Counting the gain lets the exact amount be removed later; three impacts add 15.
            addedSpeed += 5;
            // Gain 5 speed whenever impacting something
            targetAvatar.projectile.speed.Gain(5);
            // Deal damage based on how many entities we correctly hit
            if (Damage(impact, (int)GetVariable("damage"), AttackTarget.Default)) {
                // Freeze frame the game so player can enjoy hit
                FreezeFrame(def.pauseTime);
                // Shake the screen so player can know they've been hit
                Shake(def.damageShake);
            }
        }

        // after ability ends, Clear added speed
        public override void OnAvatarAbilityEnd(Avatar avatar, PlayerAbility ability) {
            // Takes away only what this ability added, so speed from other sources is kept.
            targetAvatar.projectile.speed.Lose(addedSpeed);
            // Reset so the next use starts counting from zero.
            addedSpeed = 0;
        }
    }
}
