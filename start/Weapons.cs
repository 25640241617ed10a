/*
 * Builds the sword and bow panels of the fight canvas together with the ability, status and spawn
 * assets they use. Each panel is created inactive, filled with bars, labels, a status effect list
 * and ability buttons, then given its ability definitions and activated. Ability and Status
 * register every asset under a Resources path as they create it. Hit and trail effects, the status
 * effect template and the two hover popups are built once under the prefabs transform and found
 * again by name through Shared on later calls. Blast areas and arrows are rebuilt on every call.
 */
using System.Collections.Generic;
using System.Linq;
using BeastBreaker;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Player;
using BeastBreaker.Player.Ability;
using BeastBreaker.Player.Weapons;
using BeastBreaker.PlayerAbilities;
using BeastBreaker.Resources;
using BeastBreaker.SpawnEffects;
using BeastBreaker.StatusEffects;
using BeastBreaker.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
	/// <summary>
	/// The sword and bow panels of the fight UI as their prefabs and ability assets would lay them
	/// out.
	/// </summary>
	public static partial class Weapons
	{
		public static WeaponViewController Sword(GameObject canvas, Transform prefabs, bool deck = false)
		{
			var obj = Kit.Obj("Sword", canvas, false);
			// The controller type is chosen at runtime, so fields are set through dynamic binding:
			// both types must expose every member assigned below, or the assignment fails when it
			// runs rather than at compile time.
			dynamic sword = obj.AddComponent(deck ? typeof(SwordViewController2) : typeof(SwordViewController));
			sword.canvasGroup = obj.AddComponent<CanvasGroup>();
			sword.healthDisplay = Bar(obj, "Health");
			sword.blockDisplay = Kit.Label(obj, "Block", "{value}", false);
			sword.chargeDisplay = Bar(obj, "Charge");
			sword.speedDisplay = Kit.Label(obj, "Speed", "{value}", false);
			sword.statusEffectsView = StatusEffects(obj, prefabs);
			// The button template is built under prefabs without a key hint and serves as the
			// pool's prefab.
			sword.abilityButtonPool = Kit.Pool(obj, "Abilities", AbilityView(prefabs.gameObject, "AbilityButton", prefabs, false).gameObject);
			var endTurn = Kit.Obj("EndTurn", obj);
			sword.endTurnGroup = endTurn.AddComponent<CanvasGroup>();
			sword.endTurnButton = Kit.Button(endTurn, "Button", "End Turn");

			var abilities = SwordAbilities(prefabs);
			// Deck mode keeps only these seven names; Where keeps the order of the full list,
			// which here matches this array.
			var drawn = new[] { "Basic Strike", "Short Strike", "Basic Pierce", "Cautious Strike", "Ricochet", "Shield Bash", "Side Step" };
			sword.playerAbilityDefs = deck ? abilities.Where(d => drawn.Contains(d.name)).ToList() : abilities;
			// Activated only after every field is set.
			obj.SetActive(true);
			return sword;
		}

		static List<PlayerAbilityDefinition> SwordAbilities(Transform prefabs)
		{
			// One shake, hit effect and trail effect are shared by all sword abilities.
			var shake = Kit.Shake("Sword Hit Shake");
			var hit = HitEffect(prefabs);
			var trail = TrailEffect(prefabs);
			var strength = Status<StrengthDefinition>("Strength", StatusEffectType.Positive, "Deal [magnitude] more damage. Loses 1 at the start of each turn.");
			// The status and the ability named Adrenaline are different types from two namespaces;
			// their assets do not clash because Status registers under StatusEffects/ and Ability
			// under PlayerAbilities/.
			var adrenaline = Status<BeastBreaker.StatusEffects.AdrenalineDefinition>("Adrenaline", StatusEffectType.Positive, "Your next move goes [magnitude] steps further.");
			// beastParts covers the scale, core and organ layers; the Pulverize blast gets all
			// three, while the Shattering Blow blast gets the scale layer only.
			var beastParts = Mask(GameLayer.BeastScale, GameLayer.BeastCore, GameLayer.BeastOrgan);

			// The arguments after the name are cost, steps, effect text and impact text, so Basic
			// Strike costs 0 and moves 5 steps.
			var basicStrike = Ability<BasicStrikeDefinition>("Basic Strike", 0, 5, "Gain 1 charge for each object hit.", "Deal [damage] damage on each hit.");
			basicStrike.baseDamage = 1;
			basicStrike.damageShake = shake;
			basicStrike.hitEffect = hit;

			var shortStrike = Ability<ShortStrikeDefinition>("Short Strike", 0, 3, "", "Deal [damage] damage on the first hit only.");
			shortStrike.baseDamage = 2;
			shortStrike.damageShake = shake;
			shortStrike.hitEffect = hit;

			var superStrike = Ability<SuperStrikeDefinition>("Super Strike", 3, 7, "Gain 1 action.", "Deal [damage] damage on each hit.");
			superStrike.baseDamage = 2;
			superStrike.damageShake = shake;
			superStrike.trailEffect = trail;
			superStrike.hitEffect = hit;

			var basicPierce = Ability<BasicPierceDefinition>("Basic Pierce", 1, 6, "", "Pass through scales, dealing [damage] damage to each one.");
			basicPierce.baseDamage = 1;
			basicPierce.damageShake = shake;
			basicPierce.trailEffect = trail;
			basicPierce.hitEffect = hit;
			basicPierce.doesModifyCollision = true;
			// Asks for the BeastScale layer to be removed from collision, at priority 10.
			basicPierce.collisionModifier = new CollisionModifier { type = CollisionModifier.Type.Remove, priority = 10, layers = new List<GameLayer> { GameLayer.BeastScale } };

			var cautiousStrike = Ability<CautiousStrikeDefinition>("Cautious Strike", 0, 4, "", "Gain 1 block for each object hit. Deal [damage] damage on each hit.");
			cautiousStrike.baseDamage = 1;
			cautiousStrike.damageShake = shake;

			var ricochet = Ability<RicochetDefinition>("Ricochet", 1, 9, "", "Deal [damage] damage on each hit.");
			ricochet.baseDamage = 1;
			ricochet.damageShake = shake;
			ricochet.hitEffect = hit;

			var shieldBash = Ability<ShieldBashDefinition>("Shield Bash", 0, 5, "Lose all block.", "Deal [damage] damage on each hit.");
			shieldBash.baseDamage = 2;
			shieldBash.damageShake = shake;

			var frenzy = Ability<FrenzyDefinition>("Frenzy", 2, 5, "", "Gain 5 speed and deal [damage] damage on each hit.");
			frenzy.baseDamage = 1;
			frenzy.damageShake = shake;

			// With 0 steps, Ability sets hasMovement to false; Scalestorm and End Turn are built
			// the same way.
			var adrenalineAbility = Ability<BeastBreaker.PlayerAbilities.AdrenalineDefinition>("Adrenaline", 1, 0, "Gain 3 |S:Adrenaline|.", "");
			adrenalineAbility.statusEffect = new StatusEffectValue { effectDef = adrenaline, magnitude = 3 };

			var pulverize = Ability<PulverizeDefinition>("Pulverize", 2, 5, "", "On hitting the beast, deal 1 damage to every part around you.");
			// Each blast spawns its own area object, with magnitude 1 and the StrengthMagnitude
			// type set in Blast.
			pulverize.aoe = new SpawnEffectValue { effectDef = Blast<PoundDefinition>("Pound", prefabs, beastParts, shake), magnitude = 1 };

			var shatteringBlow = Ability<ShatteringBlowDefinition>("Shattering Blow", 3, 5, "", "On hitting the beast, shatter every scale around you.");
			shatteringBlow.aoe = new SpawnEffectValue { effectDef = Blast<CleaveDefinition>("Cleave", prefabs, Mask(GameLayer.BeastScale), shake), magnitude = 1 };

			var scalestorm = Ability<ScalestormDefinition>("Scalestorm", 2, 0, "Gain 1 |S:Strength| for each scale near you.", "");
			// Set up with radius 5, the scale layer mask and 1 Strength per scale, matching its
			// effect text.
			scalestorm.radius = 5;
			scalestorm.scaleMask = Mask(GameLayer.BeastScale);
			scalestorm.effectPerScale = new StatusEffectValue { effectDef = strength, magnitude = 1 };

			var sideStep = Ability<SideStepDefinition>("Side Step", 0, 2, "", "A short move that deals no damage, unlike |P:Basic Strike|.");
			sideStep.baseDamage = 0;

			var slide = Ability<SlideDefinition>("Slide", 1, 6, "", "Deal [damage] damage on each hit.");
			slide.baseDamage = 1;
			slide.damageShake = shake;
			slide.trailEffect = trail;
			slide.hitEffect = hit;

			var endTurnAbility = Ability<EndTurnDefinition>("End Turn", 0, 0, "Lose all charge.", "");

			return new List<PlayerAbilityDefinition>
			{
				basicStrike, shortStrike, superStrike, basicPierce, cautiousStrike, ricochet, shieldBash, frenzy,
				adrenalineAbility, pulverize, shatteringBlow, scalestorm, sideStep, slide, endTurnAbility,
			};
		}

		public static WeaponViewController Bow(GameObject canvas, Transform prefabs)
		{
			var obj = Kit.Obj("Bow", canvas, false);
			var bow = obj.AddComponent<BowViewController>();
			bow.canvasGroup = obj.AddComponent<CanvasGroup>();
			bow.healthDisplay = Bar(obj, "Health");
			bow.blockDisplay = Kit.Label(obj, "Block", "{value}", false);
			bow.chargeDisplay = Bar(obj, "Charge");
			bow.ammoDisplay = Kit.Label(obj, "Ammo", "{value}/{max}", false);
			bow.statusEffectsView = StatusEffects(obj, prefabs);
			// Four fixed views named Ability 1 to Ability 4, each with a key hint, in place of a
			// pool.
			bow.abilityViews = AbilityViews<PlayerAbilityView>(obj, prefabs, 4);
			bow.endTurnButton = Kit.Button(obj, "EndTurn", "End Turn");

			var shake = Kit.Shake("Bow Hit Shake");
			var hit = HitEffect(prefabs);
			// Unlike the hit effect, a new arrow and its aim view are built on every Bow call.
			var arrow = Arrow(prefabs);

			var shot = Ability<BowBasicShotDefinition>("Bow Basic Shot", 0, 8, "Uses 1 ammo. You recoil 2 steps.", "The arrow deals [damage] damage on each hit and gains 1 charge for each object hit.");
			// Every bow ability has a base ammo cost of 1; the basic shot also sets 2 recoil
			// steps.
			shot.baseAmmoCost = 1;
			shot.arrowPrefab = arrow;
			shot.baseDamage = 1;
			shot.recoilSteps = 2;
			shot.damageShake = shake;
			shot.hitEffect = hit;

			var multishot = Ability<BowBasicMultishotDefinition>("Bow Basic Multishot", 0, 8, "Uses all ammo: one arrow each, fired one after another.", "Each arrow deals [damage] damage on each hit.");
			multishot.baseAmmoCost = 1;
			multishot.arrowPrefab = arrow;
			multishot.baseDamage = 1;
			// Multishot spaces its arrows by 0.1, and spreadshot fans them by 15 per arrow.
			multishot.delayPerArrow = 0.1f;
			multishot.damageShake = shake;
			multishot.hitEffect = hit;

			var spreadshot = Ability<BowBasicSpreadshotDefinition>("Bow Basic Spreadshot", 0, 6, "Uses all ammo: one arrow each, fanned out.", "Each arrow deals [damage] damage on each hit.");
			spreadshot.baseAmmoCost = 1;
			spreadshot.arrowPrefab = arrow;
			spreadshot.baseDamage = 1;
			spreadshot.spreadPerArrow = 15f;
			spreadshot.damageShake = shake;
			spreadshot.hitEffect = hit;

			var roll = Ability<BowBasicRollDefinition>("Bow Basic Roll", 0, 3, "Uses 1 ammo.", "A short roll.");
			roll.baseAmmoCost = 1;
			roll.baseDamage = 0;

			bow.playerAbilityDefs = new List<BowAbilityDefinition> { shot, multishot, spreadshot, roll };
			obj.SetActive(true);
			return bow;
		}

		static T Ability<T>(string name, int cost, int steps, string effect, string impact) where T : PlayerAbilityDefinition
		{
			// CreateInstance takes a type and is followed by a cast, so any concrete definition
			// subtype can be made; the name serves as both asset name and display name.
			var def = (T)ScriptableObject.CreateInstance(typeof(T));
			def.name = name;
			def.displayName = name;
			def.baseCost = cost;
			// Movement depends only on steps: 0 steps means no movement.
			def.hasMovement = steps > 0;
			def.baseSteps = steps;
			def.effectDescription = effect;
			def.impactDescription = impact;
			// Registered at PlayerAbilities/ plus the name, the same name that the deck filter in
			// Sword matches against.
			UnityEngine.Resources.Register("PlayerAbilities/" + name, def);
			return def;
		}

		static T Status<T>(string name, StatusEffectType type, string desc) where T : StatusEffectDefinition
		{
			var def = (T)ScriptableObject.CreateInstance(typeof(T));
			def.name = name;
			def.displayName = name;
			def.type = type;
			def.displayDesc = desc;
			// Every status made here has a magnitude.
			def.hasMagnitude = true;
			UnityEngine.Resources.Register("StatusEffects/" + name, def);
			return def;
		}

		static LayerMask Mask(params GameLayer[] layers)
		{
			// Sets one bit per layer value: layers numbered 3 and 5 would give 8 | 32 = 40, and
			// the int converts to a LayerMask on return.
			var mask = 0;
			foreach (var layer in layers)
			{
				mask |= 1 << (int)layer;
			}
			return mask;
		}

		static GameObject Shared(Transform prefabs, string name)
		{
			// Transform.Find with a plain name looks only at direct children of prefabs, so shared
			// templates must be created directly under it, as they are below.
			var found = prefabs.Find(name);
			return found != null ? found.gameObject : null;
		}

		static GameObject RectObj(string name, GameObject parent, bool active = true)
		{
			// Created with a RectTransform so it can be anchored inside the canvas, unlike
			// Kit.Obj.
			var go = new GameObject(name, typeof(RectTransform));
			go.SetActive(active);
			go.transform.SetParent(parent.transform, false);
			return go;
		}

		static GameObject HitEffect(Transform prefabs)
		{
			// Built once and then reused: a second Sword or Bow call finds it by name.
			var obj = Shared(prefabs, "Weapon Hit Effect");
			if (obj != null) return obj;
			obj = Kit.Obj("Weapon Hit Effect", prefabs);
			var particles = obj.AddComponent<ParticleSystem>();
			// A single non-looping 0.5 second burst, with ParticleSelfDestruct holding the
			// particle system.
			particles.loop = false;
			particles.duration = 0.5f;
			obj.AddComponent<ParticleSelfDestruct>().particles = particles;
			return obj;
		}

		static GameObject TrailEffect(Transform prefabs)
		{
			var obj = Shared(prefabs, "Weapon Trail Effect");
			if (obj != null) return obj;
			obj = Kit.Obj("Weapon Trail Effect", prefabs);
			obj.AddComponent<ParticleSystem>();
			return obj;
		}

		static T Blast<T>(string name, Transform prefabs, LayerMask targets, ShakeDefinition shake) where T : SpawnEffectDefinition
		{
			// Not shared: each call adds a new area object named after the effect plus "Area".
			var obj = Kit.Obj(name + "Area", prefabs);
			obj.layer = (int)GameLayer.AvatarAttack;
			var shape = obj.AddComponent<TileShape_Circle>();
			shape.radius = 250f;
			// The collider radius is copied from the shape, so both cover the same 250 unit
			// circle.
			obj.AddComponent<CircleCollider2D>().radius = shape.radius;
			var tile = obj.AddComponent<Tile>();
			tile.innerTile = Kit.Obj("Inner", obj).AddComponent<MeshGenerator>();
			var def = (T)ScriptableObject.CreateInstance(typeof(T));
			def.name = name;
			def.displayName = name;
			def.prefab = obj.AddComponent<Spawnable>();
			def.magnitudeType = SpawnMagnitudeType.StrengthMagnitude;
			// Only Pound and Cleave receive the target mask and shake; any other subtype keeps its
			// defaults for them.
			if (def is PoundDefinition pound)
			{
				pound.targetMask = targets;
				pound.shakeDef = shake;
			}
			if (def is CleaveDefinition cleave)
			{
				cleave.targetMask = targets;
				cleave.shakeDef = shake;
			}
			return def;
		}

		static Projectile Arrow(Transform prefabs)
		{
			var obj = Kit.Obj("Arrow", prefabs);
			obj.layer = (int)GameLayer.AvatarAttack;
			// The arrow belongs to the player team and sits on the AvatarAttack layer, like the
			// blast areas.
			obj.AddComponent<Entity>().team = EntityTeam.PLAYERS;
			var projectile = obj.AddComponent<Projectile>();
			projectile.startRadius = 20;
			projectile.postMovePause = 0.1f;
			projectile.shootModifications = new Projectile.ShootModifications();
			projectile.aimViewPrefab = Kit.AimView(prefabs, "ArrowAim", "BounceArrow", false, "ArrowAimLine");
			obj.AddComponent<Arrow>();
			return projectile;
		}

		static ResourceBarView Bar(GameObject parent, string name)
		{
			var row = RectObj(name, parent);
			Kit.Text(row, "Name", name);
			var bar = row.AddComponent<ResourceBarView>();
			var fill = RectObj("Fill", row);
			bar.percentBar = (RectTransform)fill.transform;
			// The fill's anchors span the whole row from 0 to 1 on both axes.
			bar.percentBar.anchorMin = Vector2.zero;
			bar.percentBar.anchorMax = Vector2.one;
			bar.colorTargets = new[] { fill.AddComponent<Image>() };
			bar.label = Kit.ValueLabel(row, "Value", "{value}/{max}");
			// The gain and lose animations last 0.3 and the flash lasts 0.5, each with an empty
			// gradient.
			bar.gainAnimation = Change(0.3f);
			bar.loseAnimation = Change(0.3f);
			bar.flashAnimation = Change(0.5f);
			return bar;
		}

		static ResourceBarView.ChangeAnimation Change(float duration)
		{
			return new ResourceBarView.ChangeAnimation { colorCurve = new Gradient(), duration = duration };
		}

		static EntityStatusEffectsView StatusEffects(GameObject parent, Transform prefabs)
		{
			var view = Kit.Obj("Status Effects", parent).AddComponent<EntityStatusEffectsView>();
			// The status effect template and its popup are created only when no shared one exists;
			// a later call reuses the first one as is.
			var prefab = Shared(prefabs, "Weapon Status Effect");
			if (prefab == null)
			{
				prefab = RectObj("Weapon Status Effect", prefabs.gameObject);
				var effectView = prefab.AddComponent<StatusEffectView>();
				effectView.icon = RectObj("Icon", prefab).AddComponent<Image>();
				var magnitude = RectObj("Magnitude", prefab);
				effectView.magnitudeContainer = magnitude;
				effectView.magnitudeBG = magnitude.AddComponent<Image>();
				effectView.magnitudeView = Kit.ValueLabel(magnitude, "Value", "{value}");
				effectView.hoverAttachPoint = RectObj("HoverAttach", prefab).transform;
				effectView.hoverAttachDirection = HoverPopup.AttachDirection.TopSide;
				effectView.positiveColor = new Color(0.2f, 0.7f, 0.3f);
				effectView.negativeColor = new Color(0.8f, 0.2f, 0.2f);
				effectView.popupPrefab = StatusPopup(prefabs);
			}
			view.viewPool = Kit.Pool(view.gameObject, "Effects", prefab);
			return view;
		}

		static StatusEffectDetailView StatusPopup(Transform prefabs)
		{
			var shared = Shared(prefabs, "Weapon Status Popup");
			// Returns the component of the shared popup, which is null if that object has no
			// StatusEffectDetailView.
			if (shared != null) return shared.GetComponent<StatusEffectDetailView>();
			var obj = RectObj("Weapon Status Popup", prefabs.gameObject);
			obj.AddComponent<HoverPopup>();
			var popup = obj.AddComponent<StatusEffectDetailView>();
			popup.title = Kit.Text(obj, "Title", "Status Effect");
			popup.icon = RectObj("Icon", obj).AddComponent<Image>();
			popup.description = HoverText(obj, "Description");
			return popup;
		}

		static PlayerAbilityDetailView AbilityPopup(Transform prefabs)
		{
			var shared = Shared(prefabs, "Weapon Ability Popup");
			if (shared != null) return shared.GetComponent<PlayerAbilityDetailView>();
			var obj = RectObj("Weapon Ability Popup", prefabs.gameObject);
			obj.AddComponent<HoverPopup>().attachDirection = HoverPopup.AttachDirection.TopSide;
			var popup = obj.AddComponent<PlayerAbilityDetailView>();
			popup.titleBG = obj.AddComponent<Image>();
			popup.title = Kit.Text(obj, "Title", "Ability");
			popup.effectContainer = RectObj("Effect", obj);
			popup.effectDescription = HoverText(popup.effectContainer, "Description");
			popup.movementContainer = RectObj("Movement", obj);
			popup.durationText = Kit.Text(popup.movementContainer, "Duration", "Move");
			popup.impactDescription = HoverText(popup.movementContainer, "Impact");
			popup.hoverAttachPointRight = RectObj("AttachRight", obj).transform;
			popup.hoverAttachPointTop = RectObj("AttachTop", obj).transform;
			// The popup names itself as its own ability popup prefab and shares the status popup
			// template.
			popup.abilityPopupPrefab = popup;
			popup.statusPopupPrefab = StatusPopup(prefabs);
			return popup;
		}

		static HoverText HoverText(GameObject parent, string name)
		{
			// The cast holds because Kit.Text always adds a TextMeshProUGUI.
			var text = (TextMeshProUGUI)Kit.Text(parent, name);
			var hover = text.gameObject.AddComponent<HoverText>();
			hover.textField = text;
			return hover;
		}

		static List<T> AbilityViews<T>(GameObject panel, Transform prefabs, int count) where T : PlayerAbilityView
		{
			var abilities = Kit.Obj("Abilities", panel);
			// The range starts at 1, so a count of three gives views named Ability 1 to Ability 3.
			return Enumerable.Range(1, count).Select(i => AbilityView<T>(abilities, "Ability " + i, prefabs, true)).ToList();
		}

		static PlayerAbilityView AbilityView(GameObject parent, string name, Transform prefabs, bool keyHint)
		{
			return AbilityView<PlayerAbilityView>(parent, name, prefabs, keyHint);
		}

		static T AbilityView<T>(GameObject parent, string name, Transform prefabs, bool keyHint) where T : PlayerAbilityView
		{
			var obj = RectObj(name, parent);
			var view = obj.AddComponent<T>();
			view.background = obj.AddComponent<Image>();
			view.animator = obj.AddComponent<Animator>();
			view.icon = RectObj("Icon", obj).AddComponent<Image>();
			view.nameField = Kit.Text(obj, "Name");
			// Only views asked for a key hint get that text: the bow views do, but the sword
			// button template does not.
			if (keyHint) view.keyHint = Kit.Text(obj, "KeyHint");
			view.costContainer = RectObj("Cost", obj);
			view.costView = Kit.ValueLabel(view.costContainer, "Value", "Cost {value}");
			view.stepCountField = Kit.Text(obj, "Steps");
			view.textOverlay = Kit.Text(obj, "Overlay");
			// The dark overlay starts hidden and carries an image and a "dimmed" label.
			view.darkOverlay = RectObj("Dark", obj, false);
			view.darkOverlay.AddComponent<Image>();
			Kit.Text(view.darkOverlay, "Label", "dimmed");
			view.hoverAttachPoint = RectObj("HoverAttach", obj).transform;
			view.popupPrefab = AbilityPopup(prefabs);
			view.button = obj.AddComponent<Button>();
			return view;
		}
	}
}
