/*
 * Damages whatever its projectile hits and attaches a trail effect to the projectile for the
 * length of each move. The trail is spawned as a child of the projectile when movement starts and
 * is kept in a field. It is destroyed when movement ends, so start and end calls must pair up.
 */
using UnityEngine;
using BeastBreaker.Player.Ability;
using BeastBreaker.Records;

namespace BeastBreaker.PlayerAbilities {
	public class ClassicPierceDefinition : PlayerAbilityDefinition {
		[Header("ClassicPierce Definition")]
		public int baseDamage = 1;
		public GameObject trailEffect;
		public GameObject hitEffect;
		public ShakeDefinition damageShake;
	}

	public class ClassicPierce : PlayerAbility {
		public ClassicPierce(PlayerAbilityDefinition definition, GameObject targetObject) : base(definition, targetObject) {}

		public ClassicPierceDefinition def { get { return definition as ClassicPierceDefinition; } }

		public override Variable GetVariable(string variableName) {
			if (variableName == "damage") return new Variable(def.baseDamage + targetAvatar.addDamage, def.baseDamage);
			return base.GetVariable(variableName);
		}

		public override void OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path) {
			// Particles and shake play only when Damage reports that it landed; this ability has
			// no freeze frame.
			if (Damage(impact, (int)GetVariable("damage"), AttackTarget.Default)) {
				SpawnParticles(impact, def.hitEffect);
				Shake(def.damageShake);
			}
		}

		/// <summary>
		/// Only the most recent trail is held, so a second start before an end would overwrite it.
		/// </summary>
		GameObject spawnedTrail;

		public override void OnProjectileStartMove(Projectile projectile) {
			spawnedTrail = GameObject.Instantiate(def.trailEffect, projectile.transform);
		}

		public override void OnProjectileEndMove(Projectile projectile, MovePath path) {
			GameObject.Destroy(spawnedTrail);
		}
	}
}
