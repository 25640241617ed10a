/*
 * Strike that damages only the first thing its projectile hits on each move. A flag is cleared
 * when movement starts and set after the first impact, so later impacts in the same move return
 * early. Freeze-frame, shake and particles follow only if that first damage lands.
 */
using UnityEngine;
using BeastBreaker.Player.Ability;
using BeastBreaker.Records;

namespace BeastBreaker.PlayerAbilities {
	public class ShortStrikeDefinition : PlayerAbilityDefinition {
		[Header("ShortStrike Definition")]
		public int baseDamage = 1;
		public float pauseTime = 0.01f;
		public ShakeDefinition damageShake;
		public GameObject hitEffect;
	}

	public class ShortStrike : PlayerAbility {
		public ShortStrike(PlayerAbilityDefinition definition, GameObject targetObject) : base(definition, targetObject) {}

		public ShortStrikeDefinition def { get { return definition as ShortStrikeDefinition; } }

		bool didImpact;

		public override Variable GetVariable(string variableName) {
			if (variableName == "damage") return new Variable(def.baseDamage + targetAvatar.addDamage, def.baseDamage);
			return base.GetVariable(variableName);
		}

		public override void OnProjectileStartMove(Projectile projectile) {
			didImpact = false;
		}

		public override void OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path) {
			if (didImpact) return;
			if (Damage(impact, (int)GetVariable("damage"), AttackTarget.Default)) {
				FreezeFrame(def.pauseTime);
				Shake(def.damageShake);
				SpawnParticles(impact, def.hitEffect);
			}
			// The flag is set even when Damage fails, so a first impact that deals no damage still
			// uses up the strike for that move.
			didImpact = true;
		}
	}
}
