/*
 * Damages whatever its projectile hits, with freeze-frame, shake and particles when the damage
 * lands, and carries a trail effect on the projectile while it moves. Unlike the other strikes it
 * grants no charge, and it makes no grind check, so grind impacts deal damage too. The trail is
 * parented to the projectile when the move starts and destroyed when the move ends.
 */
using UnityEngine;
using BeastBreaker.Player.Ability;
using BeastBreaker.Records;
using Avatar = BeastBreaker.Player.Avatar;

namespace BeastBreaker.PlayerAbilities {
	public class ClassicSuperStrikeDefinition : PlayerAbilityDefinition {
		[Header("ClassicSuperStrike Definition")]
		public int baseDamage = 1;
		public float pauseTime = 0.01f;
		public ShakeDefinition damageShake;
		public GameObject trailEffect;
		public GameObject hitEffect;
	}

	public class ClassicSuperStrike : PlayerAbility {
		public ClassicSuperStrike(PlayerAbilityDefinition definition, GameObject targetObject) : base(definition, targetObject) {}

		public ClassicSuperStrikeDefinition def { get { return definition as ClassicSuperStrikeDefinition; } }

		public override Variable GetVariable(string variableName) {
			if (variableName == "damage") return new Variable(def.baseDamage + targetAvatar.addDamage, def.baseDamage);
			return base.GetVariable(variableName);
		}

		public override void OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path) {
			// Damage is base plus the avatar's bonus, so base 1 with a bonus of 2 deals 3.
			if (Damage(impact, (int)GetVariable("damage"), AttackTarget.Default)) {
				FreezeFrame(def.pauseTime);
				Shake(def.damageShake);
				SpawnParticles(impact, def.hitEffect);
			}
		}

		GameObject spawnedTrail;

		public override void OnAvatarAbilityStart(Avatar avatar, PlayerAbility ability){
		}

		public override void OnProjectileStartMove(Projectile projectile) {
			// Parenting the trail to the projectile makes it follow the projectile; the field
			// keeps it so the end hook can destroy it.
			spawnedTrail = GameObject.Instantiate(def.trailEffect, projectile.transform);
		}

		public override void OnProjectileEndMove(Projectile projectile, MovePath path) {
			GameObject.Destroy(spawnedTrail);
		}
	}
}
