/*
 * Handles the strike's impacts. Grind impacts are ignored. Every other impact queues a reaction
 * that gives the avatar one charge per object hit, then deals base damage plus the avatar's bonus
 * damage. Freeze-frame, shake and hit particles play only if the damage call reports success.
 */
using UnityEngine;
using RSG;
using BeastBreaker.Player.Ability;
using BeastBreaker.Records;

namespace BeastBreaker.PlayerAbilities {
	public class ClassicStrikeDefinition : PlayerAbilityDefinition {
		[Header("ClassicStrike Definition")]
		public int baseDamage = 1;
		public float pauseTime = 0.01f;
		public ShakeDefinition damageShake;
		public GameObject hitEffect;
	}

	public class ClassicStrike : PlayerAbility {
		public ClassicStrike(PlayerAbilityDefinition definition, GameObject targetObject) : base(definition, targetObject) {}

		public ClassicStrikeDefinition def { get { return definition as ClassicStrikeDefinition; } }

		public override Variable GetVariable(string variableName) {
			if (variableName == "damage") return new Variable(def.baseDamage + targetAvatar.addDamage, def.baseDamage);
			return base.GetVariable(variableName);
		}

		public override void OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path) {
			if (!impact.isGrind) {
				// The gain goes through the fight manager's reaction queue, so the charge arrives
				// when that reaction runs, not at the moment of impact.
				FightManager.I.AddReaction(() => {
					targetAvatar.charge.Gain(impact.numObjectsHit);
					return Promise.Resolved();
				}, "ClassicStrike: Gain Charge");
				if (Damage(impact, (int)GetVariable("damage"), AttackTarget.Default)) {
					FreezeFrame(def.pauseTime);
					Shake(def.damageShake);
					SpawnParticles(impact, def.hitEffect);
				}
			}
		}
	}
}
