/*
 * Damages whatever its projectile hits, with particles and shake but no freeze frame when the
 * damage lands, and carries a trail effect on the projectile while it moves. The trail is created
 * as a child of the projectile when the move starts and is destroyed through the stored field when
 * the move ends.
 */
using UnityEngine;
using BeastBreaker.Player.Ability;
using BeastBreaker.Records;

namespace BeastBreaker.PlayerAbilities {
	public class SlideDefinition : PlayerAbilityDefinition {
		[Header("Slide Definition")]
		public int baseDamage = 1;
		public GameObject trailEffect;
		public GameObject hitEffect;
		public ShakeDefinition damageShake;
	}

	public class Slide : PlayerAbility {
		public Slide(PlayerAbilityDefinition definition, GameObject targetObject) : base(definition, targetObject) {}

		public SlideDefinition def { get { return definition as SlideDefinition; } }

		public override Variable GetVariable(string variableName) {
			if (variableName == "damage") return new Variable(def.baseDamage + targetAvatar.addDamage, def.baseDamage);
			return base.GetVariable(variableName);
		}

		public override void OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path) {
			// Damage is base plus the avatar's bonus, so base 1 with a bonus of 2 deals 3; effects
			// play only if it lands.
			if (Damage(impact, (int)GetVariable("damage"), AttackTarget.Default)) {
				SpawnParticles(impact, def.hitEffect);
				Shake(def.damageShake);
			}
		}

		/// <summary>
		/// Only the latest trail is held, so a start without a matching end would overwrite the
		/// reference.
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
