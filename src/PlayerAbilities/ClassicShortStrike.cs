/*
 * Strike ability in which every impact that is not a grind queues a charge gain for the avatar and
 * deals damage, with freeze-frame, shake and particles if the damage lands. Grind impacts are
 * skipped entirely and give neither charge nor damage.
 */
using UnityEngine;
using RSG;
using BeastBreaker.Player.Ability;
using BeastBreaker.Records;

namespace BeastBreaker.PlayerAbilities {
	public class ClassicShortStrikeDefinition : PlayerAbilityDefinition {
		[Header("ClassicShortStrike Definition")]
		public int baseDamage = 1;
		public float pauseTime = 0.01f;
		public ShakeDefinition damageShake;
		public GameObject hitEffect;
	}

	public class ClassicShortStrike : PlayerAbility {
		public ClassicShortStrike(PlayerAbilityDefinition definition, GameObject targetObject) : base(definition, targetObject) {}

		public ClassicShortStrikeDefinition def { get { return definition as ClassicShortStrikeDefinition; } }

		public override Variable GetVariable(string variableName) {
			if (variableName == "damage") return new Variable(def.baseDamage + targetAvatar.addDamage, def.baseDamage);
			return base.GetVariable(variableName);
		}

		public override void OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path) {
			if (!impact.isGrind) {
				FightManager.I.AddReaction(() => {
					// One charge per object hit in this impact, so two objects give 2 charge.
					targetAvatar.charge.Gain(impact.numObjectsHit);
					return Promise.Resolved();
				}, "ClassicShortStrike: Gain Charge");
				if (Damage(impact, (int)GetVariable("damage"), AttackTarget.Default)) {
					FreezeFrame(def.pauseTime);
					Shake(def.damageShake);
					SpawnParticles(impact, def.hitEffect);
				}
			}
		}
	}
}
