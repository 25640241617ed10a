/*
 * Builds three weapon panels under a canvas at run time. Each public builder follows one pattern:
 * it makes the panel object, adds its controller and a CanvasGroup, and fills the displays and
 * ability views. It then makes one shake and one hit effect that all of that weapon's abilities
 * share, sets up each ability definition and hands the list to the controller. The private helpers
 * build the dagger projectile and the area objects under the prefabs transform, and the
 * definitions reference them as templates. Each panel is switched on only after all of this is
 * wired.
 */
using System.Collections.Generic;
using BeastBreaker;
using BeastBreaker.Player;
using BeastBreaker.Player.Ability;
using BeastBreaker.Player.Weapons;
using BeastBreaker.PlayerAbilities;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
	/// <summary>
	/// The daggers, warhammer and spellbook panels of the fight UI as their prefabs and ability
	/// assets would lay them out.
	/// </summary>
	public static partial class Weapons
	{
		/// <summary>
		/// Returns the panel as a WeaponViewController, though its controller is a
		/// DaggersViewController whose dagger-only fields (charge per turn, count views) are set
		/// before the return.
		/// </summary>
		public static WeaponViewController Daggers(GameObject canvas, Transform prefabs)
		{
			var obj = Kit.Obj("Daggers", canvas, false);
			var daggers = obj.AddComponent<DaggersViewController>();
			daggers.canvasGroup = obj.AddComponent<CanvasGroup>();
			daggers.healthDisplay = Bar(obj, "Health");
			daggers.blockDisplay = Kit.Label(obj, "Block", "{value}", false);
			daggers.chargeDisplay = Bar(obj, "Charge");
			daggers.chargePerTurnDisplay = Kit.Label(obj, "Charge Per Turn", "+{value}", false);
			daggers.statusEffectsView = StatusEffects(obj, prefabs);
			daggers.abilityViews = AbilityViews<DaggerAbilityView>(obj, prefabs, 4);
			// Each dagger ability view gets a "Count" child, and both that child and its
			// "x{value}" label are stored on the view; the hammer's combo container, by contrast,
			// is not kept.
			foreach (var view in daggers.abilityViews)
			{
				view.countContainer = RectObj("Count", view.gameObject);
				view.countView = Kit.ValueLabel(view.countContainer, "Value", "x{value}");
			}
			daggers.endTurnButton = Kit.Button(obj, "EndTurn", "End Turn");

			// One shake, one hit effect and one dagger projectile are made per call and shared by
			// reference by every dagger ability below, so a change to any of them shows in all of
			// them; a second call to Daggers makes a separate set.
			var shake = Kit.Shake("Dagger Hit Shake");
			var hit = HitEffect(prefabs);
			var dagger = Dagger(prefabs);

			// The shiv gets the shake and hit effect but no dagger prefab or base count; only the
			// three throwing abilities are given the projectile.
			var shiv = Ability<DaggerBasicShivDefinition>("Dagger Basic Shiv", 0, 4, "Pick up the daggers you pass: +1 throw and 10 charge each.", "Deals no damage.");
			shiv.damageShake = shake;
			shiv.hitEffect = hit;

			var chargeThrow = Ability<DaggerChargeThrowDefinition>("Dagger Charge Throw", 0, 6, "Throws a dagger that stays where it lands.", "Deal [damage] damage and gain [charge] charge on each hit.");
			chargeThrow.baseCount = 3;
			chargeThrow.daggerPrefab = dagger;
			chargeThrow.damageShake = shake;
			chargeThrow.hitEffect = hit;

			var shuriken = Ability<DaggerShurikenDefinition>("Dagger Shuriken", 10, 3, "Throws all its daggers in a ring.", "Each dagger deals [damage] damage, stops on its first hit and sticks in an organ.");
			shuriken.baseCount = 4;
			shuriken.daggerPrefab = dagger;
			shuriken.damageShake = shake;
			shuriken.hitEffect = hit;

			var superThrow = Ability<DaggerSuperThrowDefinition>("Dagger Super Throw", 25, 10, "Throws one fast dagger.", "Deal [damage] damage on each hit.");
			superThrow.baseCount = 1;
			superThrow.baseDamage = 2;
			superThrow.daggerPrefab = dagger;
			superThrow.damageShake = shake;
			superThrow.hitEffect = hit;

			// This list is typed List<DaggerAbilityDefinition>, unlike the hammer and spellbook
			// lists, so every entry must derive from DaggerAbilityDefinition or this will not
			// compile; it has four entries for the four ability views made above.
			daggers.playerAbilityDefs = new List<DaggerAbilityDefinition> { shiv, chargeThrow, shuriken, superThrow };
			// Switching the panel on is the last step, after the controller, displays and ability
			// list are all assigned.
			obj.SetActive(true);
			return daggers;
		}

		/// <summary>
		/// Same pattern as Daggers, with an actions label in place of charge per turn and six
		/// ability views for the six hammer abilities.
		/// </summary>
		public static WeaponViewController Hammer(GameObject canvas, Transform prefabs)
		{
			var obj = Kit.Obj("Warhammer", canvas, false);
			var hammer = obj.AddComponent<HammerViewController>();
			hammer.canvasGroup = obj.AddComponent<CanvasGroup>();
			hammer.healthDisplay = Bar(obj, "Health");
			hammer.blockDisplay = Kit.Label(obj, "Block", "{value}", false);
			hammer.chargeDisplay = Bar(obj, "Charge");
			hammer.actionsDisplay = Kit.Label(obj, "Actions", "{value}", false);
			hammer.statusEffectsView = StatusEffects(obj, prefabs);
			hammer.abilityViews = AbilityViews<HammerAbilityView>(obj, prefabs, 6);
			foreach (var view in hammer.abilityViews)
			{
				// Only the "Combo {value}" label is stored on the view; the "Combo" child holding
				// it is not.
				view.comboView = Kit.ValueLabel(RectObj("Combo", view.gameObject), "Value", "Combo {value}");
			}
			hammer.endTurnButton = Kit.Button(obj, "EndTurn", "End Turn");

			var shake = Kit.Shake("Hammer Hit Shake");
			var hit = HitEffect(prefabs);

			var slam = Ability<HammerBasicSlamDefinition>("Hammer Basic Slam", 0, 5, "Where it stops, the slam strikes again once for each combo.", "Its first hit strikes an area: [damage] damage to each part inside.");
			// Slam and spin each get their own circular area object from Area: radius 250 here
			// with AOEBehavior.FirstBounce, and 150 for the spin with Constant.
			slam.aoeData = new AOEData(Area(prefabs, "Slam Area", 250f), AOEBehavior.FirstBounce);
			slam.damageShake = shake;
			slam.hitEffect = hit;

			var charge = Ability<HammerBasicChargeDefinition>("Hammer Basic Charge", 0, 6, "Moves at half speed and gains [charge] charge each step.", "Stops on its first hit and deals [damage] damage.");
			charge.damageShake = shake;
			charge.hitEffect = hit;

			var bounce = Ability<HammerBasicBounceDefinition>("Hammer Basic Bounce", 0, 7, "", "Deal [damage] damage on each hit.");
			bounce.damageShake = shake;
			bounce.hitEffect = hit;

			var shatter = Ability<HammerBasicShatterDefinition>("Hammer Basic Shatter", 2, 5, "After a hit on the beast, one more step.", "Deal 1 damage to each part hit and to its neighbours.");
			shatter.damageShake = shake;
			shatter.hitEffect = hit;

			var launch = Ability<HammerBasicLaunchDefinition>("Hammer Basic Launch", 1, 8, "Moves at half speed. Its first hit only bounces it; the next one stops it.", "That next hit deals [damage] damage to each part hit and to its neighbours.");
			launch.damageShake = shake;
			launch.hitEffect = hit;

			var spin = Ability<HammerSpinMoveDefinition>("Hammer Spin Move", 1, 4, "[extraSteps] more steps from combo. Each hit costs 5 charge.", "Deal [damage] damage to each part the spin passes over.");
			spin.aoeData = new AOEData(Area(prefabs, "Spin Area", 150f), AOEBehavior.Constant);
			spin.damageShake = shake;
			spin.hitEffect = hit;

			hammer.playerAbilityDefs = new List<PlayerAbilityDefinition> { slam, charge, bounce, shatter, launch, spin };
			obj.SetActive(true);
			return hammer;
		}

		/// <summary>
		/// Sets fillChargeEachTurn before any display, builds its actions display with ValueLabel
		/// on an "Actions" child instead of Kit.Label, and uses plain PlayerAbilityView with no
		/// per-view extras.
		/// </summary>
		public static WeaponViewController Spellbook(GameObject canvas, Transform prefabs)
		{
			var obj = Kit.Obj("Spellbook", canvas, false);
			var book = obj.AddComponent<SpellbookViewController>();
			book.fillChargeEachTurn = true;
			book.canvasGroup = obj.AddComponent<CanvasGroup>();
			book.healthDisplay = Bar(obj, "Health");
			book.blockDisplay = Kit.Label(obj, "Block", "{value}", false);
			book.chargeDisplay = Bar(obj, "Charge");
			book.actionsDisplay = Kit.ValueLabel(Kit.Obj("Actions", obj, false), "Value", "{value}");
			book.statusEffectsView = StatusEffects(obj, prefabs);
			// Four ability views, while the list at the end holds eight definitions.
			book.abilityViews = AbilityViews<PlayerAbilityView>(obj, prefabs, 4);
			book.endTurnButton = Kit.Button(obj, "EndTurn", "End Turn");

			var shake = Kit.Shake("Spell Hit Shake");
			var hit = HitEffect(prefabs);
			// One arrow projectile is built and shared as arrowPrefab by fireball, missile, death
			// tri, slambolt and sixstrike; run, shuffle and shadowstep get none, and run and
			// shuffle get no shake or hit effect either.
			var arrow = Arrow(prefabs);

			var run = Ability<SpellbookRunDefinition>("Spellbook Run", 0, 5, "", "A plain move.");

			var shuffle = Ability<SpellbookShuffleDefinition>("Spellbook Shuffle", 5, 2, "Draw a new pair of spells.", "A short move.");

			var fireball = Ability<SpellbookFireballDefinition>("Spellbook Fireball", 10, 6, "Casts one slow fireball.", "Its first hit bursts: [damage] damage to each part inside.");
			fireball.arrowPrefab = arrow;
			fireball.aoeData = new AOEData(Area(prefabs, "Fireball Area", 300f), AOEBehavior.FirstBounce);
			fireball.damageShake = shake;
			fireball.hitEffect = hit;

			var missile = Ability<SpellbookMiniMissileDefinition>("Spellbook Mini Missile", 5, 8, "Casts one fast missile. A hit on the core costs you 1 health.", "Stops on its first hit and deals [damage] damage.");
			missile.arrowPrefab = arrow;
			missile.damageShake = shake;
			missile.hitEffect = hit;

			// Death Tri is the only ability given spreadPerArrow (40). Its area is the polygon
			// from Triangle rather than a circle, paired with AOEBehavior.EndOfMove.
			var deathTri = Ability<SpellbookDeathTriDefinition>("Spellbook Death Tri", 15, 6, "Casts two bolts apart.", "Where they stop, deal [damage] damage to each part in the triangle between you and them.");
			deathTri.arrowPrefab = arrow;
			deathTri.spreadPerArrow = 40f;
			deathTri.aoeData = new AOEData(Triangle(prefabs), AOEBehavior.EndOfMove);
			deathTri.damageShake = shake;
			deathTri.hitEffect = hit;

			var slambolt = Ability<SpellbookSlamboltDefinition>("Spellbook Slambolt", 10, 12, "Casts a bolt that speeds up each step.", "Stops on its first hit on the beast: 1 damage for every 5 steps travelled.");
			slambolt.arrowPrefab = arrow;
			slambolt.damageShake = shake;
			slambolt.hitEffect = hit;

			var shadowstep = Ability<SpellbookShadowstepDefinition>("Spellbook Shadowstep", 5, 8, "", "Passes through the beast; at the arena's edge, steps across to the other side.");
			// Shadowstep's only setup is this collision modifier, which removes all four beast
			// layers (scale, core, organ, barrier) at priority 10; Classic Pierce uses the same
			// type and priority for BeastScale alone.
			shadowstep.doesModifyCollision = true;
			shadowstep.collisionModifier = new CollisionModifier { type = CollisionModifier.Type.Remove, priority = 10, layers = new List<GameLayer> { GameLayer.BeastScale, GameLayer.BeastCore, GameLayer.BeastOrgan, GameLayer.BeastBarrier } };

			var sixstrike = Ability<SpellbookSixstrikeDefinition>("Spellbook Sixstrike", 20, 8, "Casts six bolts in a ring.", "Each deals [damage] damage on each hit.");
			sixstrike.arrowPrefab = arrow;
			sixstrike.damageShake = shake;
			sixstrike.hitEffect = hit;

			book.playerAbilityDefs = new List<PlayerAbilityDefinition> { run, shuffle, fireball, missile, deathTri, slambolt, shadowstep, sixstrike };
			obj.SetActive(true);
			return book;
		}

		/// <summary>
		/// Builds the dagger projectile template under the prefabs transform: an
		/// AvatarAttack-layer, player-team entity with start radius 20, a 0.1 post-move pause,
		/// fresh ShootModifications and a bounce-arrow aim view.
		/// </summary>
		static Projectile Dagger(Transform prefabs)
		{
			var obj = Kit.Obj("Dagger", prefabs);
			obj.layer = (int)GameLayer.AvatarAttack;
			obj.AddComponent<Entity>().team = EntityTeam.PLAYERS;
			var projectile = obj.AddComponent<Projectile>();
			projectile.startRadius = 20;
			projectile.postMovePause = 0.1f;
			projectile.shootModifications = new Projectile.ShootModifications();
			projectile.aimViewPrefab = Kit.AimView(prefabs, "ArrowAim", "BounceArrow", false, "ArrowAimLine");
			// The glow component starts disabled with a single "Glow" child as its glow object,
			// and the Dagger component on the same object is given a reference to it.
			var glow = obj.AddComponent<DaggerGlowEffect>();
			glow.glowObjects = new[] { Kit.Obj("Glow", obj, false) };
			glow.enabled = false;
			obj.AddComponent<Dagger>().glowEffect = glow;
			obj.AddComponent<DaggerChargeBonus>();
			return projectile;
		}

		/// <summary>
		/// Builds a trigger circle of the given radius under the prefabs transform and hands it to
		/// the AreaOfEffect as its collider.
		/// </summary>
		static AreaOfEffect Area(Transform prefabs, string name, float radius)
		{
			var obj = Kit.Obj(name, prefabs);
			obj.layer = (int)GameLayer.AvatarAttack;
			var collider = obj.AddComponent<CircleCollider2D>();
			collider.radius = radius;
			collider.isTrigger = true;
			var aoe = obj.AddComponent<AreaOfEffect>();
			aoe.collider = collider;
			// The mask holds the scale, core and organ beast layers; BeastBarrier is left out.
			aoe.layerMask = Mask(GameLayer.BeastScale, GameLayer.BeastCore, GameLayer.BeastOrgan);
			return aoe;
		}

		/// <summary>
		/// Like Area, but with a polygon trigger collider that is given no points here. That
		/// collider and a MeshGenerator on the same object go to TrigonAreaOfEffect. The method
		/// returns the AreaOfEffect, not the TrigonAreaOfEffect.
		/// </summary>
		static AreaOfEffect Triangle(Transform prefabs)
		{
			var obj = Kit.Obj("Death Tri Area", prefabs);
			obj.layer = (int)GameLayer.AvatarAttack;
			var collider = obj.AddComponent<PolygonCollider2D>();
			collider.isTrigger = true;
			var aoe = obj.AddComponent<AreaOfEffect>();
			aoe.collider = collider;
			aoe.layerMask = Mask(GameLayer.BeastScale, GameLayer.BeastCore, GameLayer.BeastOrgan);
			var tri = obj.AddComponent<TrigonAreaOfEffect>();
			tri.polyCollider = collider;
			tri.meshGenerator = obj.AddComponent<MeshGenerator>();
			return aoe;
		}
	}
}
