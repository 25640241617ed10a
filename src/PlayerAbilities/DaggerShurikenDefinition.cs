/*
 * Holds the inspector-editable settings for the DaggerShuriken ability: the projectile prefab,
 * base damage, pause time, screen shake and hit effect.
 */
using UnityEngine;
using BeastBreaker.Player.Ability;
using BeastBreaker.Records;

namespace BeastBreaker.PlayerAbilities {
	public class DaggerShurikenDefinition : DaggerAbilityDefinition {
		[Header("DaggerShuriken Definition")]
		public Projectile daggerPrefab;
		public int baseDamage = 1;
		public float pauseTime = 0.01f;
		public ShakeDefinition damageShake;
		public GameObject hitEffect;
	}
}
