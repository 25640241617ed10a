/*
 * Replaces the avatar's single loaded projectile with a volley of arrows, one per point of ammo,
 * each fired a little later than the one before, and damages whatever each arrow hits. When the
 * ability becomes ready, the arrows are spawned at the avatar, queued in the avatar's loaded list,
 * kept in a private list and registered as targets. When it is unreadied, the avatar's own
 * projectile is restored and the arrows are unregistered and destroyed. Ready must run before
 * unready, because unready walks the list that ready creates.
 */
using System.Collections.Generic;
using UnityEngine;
using BeastBreaker.Player.Ability;
using BeastBreaker.Records;
using Avatar = BeastBreaker.Player.Avatar;

namespace BeastBreaker.PlayerAbilities {
	public class BowBasicMultishotDefinition : BowAbilityDefinition {
		[Header("BowBasicShot Definition")]
		public Projectile arrowPrefab;
		public int baseDamage = 1;
		public float pauseTime = 0.01f;
		public ShakeDefinition damageShake;
		public GameObject hitEffect;
		/// <summary>
		/// Delay in seconds added per arrow index; with 0.1, three arrows get delays of 0, 0.1 and
		/// 0.2.
		/// </summary>
		public float delayPerArrow = 0.1f;
	}

	public class BowBasicMultishot : PlayerBowAbility {
		public BowBasicMultishot(PlayerAbilityDefinition definition, GameObject targetObject) : base(definition, targetObject) {}

		public BowBasicMultishotDefinition def { get { return definition as BowBasicMultishotDefinition; } }

		public override Variable GetVariable(string variableName) {
			switch(variableName) {
				case "damage": return new Variable(def.baseDamage + targetAvatar.addDamage, def.baseDamage);
				// The cost equals the current ammo with a floor of 1, so 0 ammo still reports a
				// cost of 1.
				case "ammoCost": return new Variable(Mathf.Max(targetAvatar.ammo, 1), 1);
			}
			return base.GetVariable(variableName);
		}

		List<Projectile> arrows;

		public override void OnAvatarAbilityReady(Avatar avatar, PlayerAbility ability) {
			avatar.loadedProjectiles.Clear();
			arrows = new List<Projectile>();
			// With 0 ammo no arrows are made and the loaded list is left empty.
			for (int i = 0; i < avatar.ammo; i++) {
				var arrow = GameObject.Instantiate(def.arrowPrefab);
				arrow.speed.SetAmount(avatar.startingSpeed);
				arrow.shootModifications.delay = def.delayPerArrow * i;
				arrow.transform.position = avatar.transform.position;
				
				avatar.loadedProjectiles.Add(arrow);
				arrows.Add(arrow);
				// Each arrow stays registered as a target until RemoveTarget is called in the
				// unready hook.
				AddTarget(arrow.gameObject);
			}
		}

		public override void OnAvatarAbilityUnready(Avatar avatar, PlayerAbility ability) {
			avatar.loadedProjectiles.Clear();
			avatar.loadedProjectiles.Add(avatar.projectile);
			
			foreach(var arrow in arrows) {
				// Any exception here is swallowed, so one failing arrow does not stop cleanup of
				// the rest.
				try {
					RemoveTarget(arrow.gameObject);
					GameObject.Destroy(arrow.gameObject);
				} catch {}
			}
		}

		public override void OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path) {
			if (Damage(impact, (int) GetVariable("damage"), AttackTarget.Default)) {
				FreezeFrame(def.pauseTime);
				Shake(def.damageShake);
				SpawnParticles(impact, def.hitEffect);
			}
		}
	}
}
