/*
 * Dagger ability that only exposes a "damage" variable, equal to base damage plus the avatar's
 * bonus damage. Its impact hook is overridden with an empty body.
 */
using UnityEngine;
using BeastBreaker.Player.Ability;
using BeastBreaker.Records;

namespace BeastBreaker.PlayerAbilities {
	public class DaggerBasicShivDefinition : DaggerAbilityDefinition {
		[Header("DaggerBasicShiv Definition")]
		public int baseDamage = 1;
		public float pauseTime = 0.01f;
		public ShakeDefinition damageShake;
		public GameObject hitEffect;
	}

	public class DaggerBasicShiv : PlayerDaggerAbility {
		public DaggerBasicShiv(PlayerAbilityDefinition definition, GameObject targetObject) : base(definition, targetObject) {}

		public DaggerBasicShivDefinition def { get { return definition as DaggerBasicShivDefinition; } }

		public override Variable GetVariable(string variableName) {
			if (variableName == "damage") return new Variable(def.baseDamage + targetAvatar.addDamage, def.baseDamage);
			return base.GetVariable(variableName);
		}

		/// <summary>
		/// The empty override replaces the base impact behaviour, so nothing happens here when this
		/// ability's projectile hits.
		/// </summary>
		public override void OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path) {
		}
	}
}
