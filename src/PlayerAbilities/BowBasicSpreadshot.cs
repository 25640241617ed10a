/*
 * Replaces the avatar's loaded projectile with a fan of arrows, one per point of ammo, spread
 * evenly around the aim direction, and damages whatever each arrow hits. Ready builds the arrows,
 * loads them, records them in a list and registers each as a target. Unready puts the avatar's own
 * projectile back, then unregisters and destroys the recorded arrows. The reported ammo cost is
 * the current ammo, with a floor of 1.
 */
using System.Collections.Generic;
using BeastBreaker.Player.Ability;
using UnityEngine;
using BeastBreaker.Records;
using Avatar = BeastBreaker.Player.Avatar;

namespace BeastBreaker.PlayerAbilities {
	public class BowBasicSpreadshotDefinition : BowAbilityDefinition {
		[Header("BowBasicShot Definition")]
		public Projectile arrowPrefab;
		public int baseDamage = 1;
		public float pauseTime = 0.01f;
		public float spreadPerArrow = 15f;
		public ShakeDefinition damageShake;
		public GameObject hitEffect;
	}

	public class BowBasicSpreadshot : PlayerBowAbility {
		public BowBasicSpreadshot(PlayerAbilityDefinition definition, GameObject targetObject) : base(definition, targetObject) {}

		public BowBasicSpreadshotDefinition def { get { return definition as BowBasicSpreadshotDefinition; } }

		public override Variable GetVariable(string variableName) {
			switch(variableName) {
				case "damage": return new Variable(def.baseDamage + targetAvatar.addDamage, def.baseDamage);
				case "ammoCost": return new Variable(Mathf.Max(targetAvatar.ammo, 1), 1);
			}
			return base.GetVariable(variableName);
		}

		List<Projectile> arrows;

		public override void OnAvatarAbilityReady(Avatar avatar, PlayerAbility ability) {
			avatar.loadedProjectiles.Clear();
			// Centres the fan on the aim. With 3 ammo and 15 degrees per arrow, the start is -15,
			// giving offsets of -15, 0 and 15. With 1 ammo the start is 0, so the single arrow
			// flies straight.
			float startingAngle = -(avatar.ammo - 1) * def.spreadPerArrow * 0.5f;
			arrows = new List<Projectile>();
			for (int i = 0; i < avatar.ammo; i++) {
				var arrow = GameObject.Instantiate(def.arrowPrefab);
				arrow.speed.SetAmount(avatar.startingSpeed);
				arrow.shootModifications.angleOffset = startingAngle + def.spreadPerArrow * i;
				arrow.transform.position = avatar.transform.position;
				
				avatar.loadedProjectiles.Add(arrow);
				arrows.Add(arrow);
				AddTarget(arrow.gameObject);
			}
		}

		public override void OnAvatarAbilityUnready(Avatar avatar, PlayerAbility ability) {
			avatar.loadedProjectiles.Clear();
			avatar.loadedProjectiles.Add(avatar.projectile);
			
			foreach(var arrow in arrows) {
				// Exceptions are swallowed per arrow, so cleanup continues through the whole list.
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
