/*
 * Throws a dagger at one and a half times the avatar's starting speed in place of the avatar's own
 * projectile, granting charge and dealing damage on each impact. Ready spawns the dagger, loads
 * it, links its Dagger component back to this ability and registers it as a target. Unready
 * restores the avatar's projectile and removes the dagger only if it has not moved, so a thrown
 * dagger stays in play.
 */
using BeastBreaker.Player.Ability;
using UnityEngine;
using RSG;
using BeastBreaker.Records;
using Avatar = BeastBreaker.Player.Avatar;

namespace BeastBreaker.PlayerAbilities {
	public class DaggerChargeThrowDefinition : DaggerAbilityDefinition {
		[Header("DaggerChargeThrow Definition")]
		public Projectile daggerPrefab;
		public int baseDamage = 1;
		public int baseCharge = 1;
		public float pauseTime = 0.01f;
		public ShakeDefinition damageShake;
		public GameObject hitEffect;
	}

	public class DaggerChargeThrow : PlayerDaggerAbility {
		public DaggerChargeThrow(PlayerAbilityDefinition definition, GameObject targetObject) : base(definition, targetObject) {}

		public DaggerChargeThrowDefinition def { get { return definition as DaggerChargeThrowDefinition; } }

		public override Variable GetVariable(string variableName) {
			switch(variableName) {
				case "damage": return new Variable(def.baseDamage + targetAvatar.addDamage, def.baseDamage);
				// Charge per object hit is the base charge plus the avatar's bonus damage; with
				// base 1 and a bonus of 2, each object hit gives 3.
				case "charge": return new Variable(def.baseCharge + targetAvatar.addDamage, def.baseCharge);
			}
			return base.GetVariable(variableName);
		}

		Projectile dagger;

		public override void OnAvatarAbilityReady(Avatar avatar, PlayerAbility ability) {
			avatar.loadedProjectiles.Clear();
			dagger = GameObject.Instantiate(def.daggerPrefab);
			// The speed is rounded to a whole number: a starting speed of 5 gives 7.5, which
			// rounds to 8.
			dagger.speed.SetAmount(Mathf.RoundToInt(avatar.startingSpeed * 1.5f));
			dagger.transform.position = avatar.transform.position;

			avatar.loadedProjectiles.Add(dagger);
			// This back-link lets the dagger's own component reach this ability.
			dagger.GetComponent<Dagger>().ability = this;
			AddTarget(dagger.gameObject);
		}

		public override void OnAvatarAbilityUnready(Avatar avatar, PlayerAbility ability) {
			avatar.loadedProjectiles.Clear();
			avatar.loadedProjectiles.Add(avatar.projectile);
			
			try {
				// A dagger that has already moved is left in place and stays registered.
				if (!dagger.hasMoved) {
					RemoveTarget(dagger.gameObject);
					GameObject.Destroy(dagger.gameObject);
				}
			} catch {}
		}

		public override void OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path) {
			FightManager.I.AddReaction(() => {
				// The charge is multiplied by the number of objects hit: 2 objects at a charge of
				// 3 give 6.
				targetAvatar.charge.Gain(impact.numObjectsHit * (int) GetVariable("charge"));
				return Promise.Resolved();
			}, "BasicStrike: Gain Charge");
			if (Damage(impact, (int) GetVariable("damage"), AttackTarget.Default)) {
				FreezeFrame(def.pauseTime);
				Shake(def.damageShake);
				SpawnParticles(impact, def.hitEffect);
			}
		}
	}
}
