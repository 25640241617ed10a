/*
 * Defines a super strike that gives the avatar one action when the ability starts and shows a
 * trail while its projectile moves. On impact it deals base damage plus the avatar's added damage,
 * and a hit adds a freeze frame, a screen shake and hit particles. The trail is created at move
 * start as a child of the projectile and destroyed at move end, so those two hooks must come in
 * pairs.
 */
using BeastBreaker.Player;
using BeastBreaker.Player.Ability;
using BeastBreaker.Records;
using RSG;
using UnityEngine;
using Avatar = BeastBreaker.Player.Avatar;

namespace BeastBreaker.PlayerAbilities {

    public class SuperStrikeDefinition : PlayerAbilityDefinition {
        [Header("SuperStrike Definition")]
        public int baseDamage = 1;
        public float pauseTime = 0.01f;
        public ShakeDefinition damageShake;
        public GameObject trailEffect;
        public GameObject hitEffect;
    }

    public class SuperStrike : PlayerAbility {

        /// <summary>
        /// Holds only the trail from the latest move start, which the move-end hook destroys.
        /// </summary>
        private GameObject spawnedTrail;

        public SuperStrike(PlayerAbilityDefinition definition, GameObject targetObject) : base(definition, targetObject) {
        }
        public SuperStrikeDefinition def { get { return definition as SuperStrikeDefinition; } }
        public override Variable GetVariable(string variableName) {
            if (variableName == "damage") {
                // With baseDamage 2 and addDamage 1 the damage is 3 and the base is 2.
                return new Variable(def.baseDamage + targetAvatar.addDamage, def.baseDamage);
            }
            return base.GetVariable(variableName);
        }
        public override void OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path) {
            // Deal damage based on how many entities we correctly hit
            if (Damage(impact, (int)GetVariable("damage"), AttackTarget.Default)) {
                // Freeze frame the game so player can enjoy hit
                FreezeFrame(def.pauseTime);
                // Shake the screen so player can know they've been hit
                Shake(def.damageShake);
                // Particles spawn at the impact, after the freeze and shake.
                SpawnParticles(impact, def.hitEffect);
            }
        }

        // Add an action whenever the super strike is cast
        public override void OnAvatarAbilityStart(Avatar avatar, PlayerAbility ability) {
            // This runs at ability start, before any projectile impact is handled.
            avatar.actions.Gain(1);
        }

        public override void OnProjectileStartMove(Projectile projectile) {
            // Parenting the trail to the projectile makes it follow the projectile.
            spawnedTrail = GameObject.Instantiate(def.trailEffect, projectile.transform);
        }

        public override void OnProjectileEndMove(Projectile projectile, MovePath path) {
            GameObject.Destroy(spawnedTrail);
        }
    }
}
