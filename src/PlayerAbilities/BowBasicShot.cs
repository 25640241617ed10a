/*
 * Fires one arrow at double the avatar's starting speed, while the avatar's own projectile is shot
 * the opposite way as recoil, then grants charge and deals damage when the arrow hits. Ready loads
 * the arrow first and the avatar second, turns the avatar's angle by 180 degrees and overrides its
 * step count. Unready clears those overrides and destroys the arrow. Impacts by the avatar's own
 * projectile are ignored, so only the arrow grants charge or damage.
 */
using BeastBreaker.Player.Ability;
using UnityEngine;
using RSG;
using BeastBreaker.Records;
using Avatar = BeastBreaker.Player.Avatar;

namespace BeastBreaker.PlayerAbilities {
	public class BowBasicShotDefinition : BowAbilityDefinition {
		[Header("BowBasicShot Definition")]
		public Projectile arrowPrefab;
		public int baseDamage = 1;
		public float pauseTime = 0.01f;
		/// <summary>
		/// Step count forced on the avatar's recoil movement; it is reset to 0 on unready.
		/// </summary>
		public int recoilSteps = 5;
		public ShakeDefinition damageShake;
		public GameObject hitEffect;
	}

	public class BowBasicShot : PlayerBowAbility {
		public BowBasicShot(PlayerAbilityDefinition definition, GameObject targetObject) : base(definition, targetObject) {}

		public BowBasicShotDefinition def { get { return definition as BowBasicShotDefinition; } }

		public override Variable GetVariable(string variableName) {
			if (variableName == "damage") return new Variable(def.baseDamage + targetAvatar.addDamage, def.baseDamage);
			return base.GetVariable(variableName);
		}

		Projectile arrow;

		public override void OnAvatarAbilityReady(Avatar avatar, PlayerAbility ability) {
			avatar.loadedProjectiles.Clear();
			arrow = GameObject.Instantiate(def.arrowPrefab);
			arrow.speed.SetAmount(avatar.startingSpeed * 2);
			arrow.transform.position = avatar.transform.position;
			avatar.loadedProjectiles.Add(arrow);
			avatar.loadedProjectiles.Add(avatar.projectile);
			// An offset of 180 degrees sends the avatar directly opposite to the aim.
			avatar.projectile.shootModifications.angleOffset = 180f;
			avatar.projectile.shootModifications.stepsOverride = def.recoilSteps;
			AddTarget(arrow.gameObject);
		}

		public override void OnAvatarAbilityUnready(Avatar avatar, PlayerAbility ability) {
			avatar.loadedProjectiles.Clear();
			avatar.loadedProjectiles.Add(avatar.projectile);
			avatar.projectile.shootModifications.angleOffset = 0f;
			avatar.projectile.shootModifications.stepsOverride = 0;
			
			try {
				RemoveTarget(arrow.gameObject);
				GameObject.Destroy(arrow.gameObject);
			} catch {}
		}

		public override void OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path) {
			// The avatar's recoil movement also reports impacts, and returning here keeps it from
			// granting charge or dealing damage.
			if (projectile == FightManager.I.avatar.projectile) return;
			// The charge gain is queued as a fight reaction rather than applied at once: one
			// charge per object hit, so 3 objects give 3 charge.
			FightManager.I.AddReaction(() => {
				targetAvatar.charge.Gain(impact.numObjectsHit);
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
