/*
 * Builds two sword panels that both get the same four classic abilities from ClassicAbilities.
 * Sword3 spawns its ability buttons from a pool in a vertical list and keeps a separate end-turn
 * definition, while Sword4 uses four fixed ability views.
 */
using System.Collections.Generic;
using BeastBreaker;
using BeastBreaker.Player.Ability;
using BeastBreaker.Player.Weapons;
using BeastBreaker.PlayerAbilities;
using BeastBreaker.UI;
using UnityEngine;

namespace Start
{
	/// <summary>
	/// The panels of the other sword controllers (3 and 4) as their prefabs and ability assets
	/// would lay them out.
	/// </summary>
	public static partial class Weapons
	{
		/// <summary>
		/// Sword3 is the only sword panel here with a speed display; both show actions as
		/// "{value}/{max}" and set hasActions.
		/// </summary>
		public static WeaponViewController Sword3(GameObject canvas, Transform prefabs)
		{
			var obj = Kit.Obj("Sword", canvas, false);
			var sword = obj.AddComponent<SwordViewController3>();
			sword.hasActions = true;
			sword.canvasGroup = obj.AddComponent<CanvasGroup>();
			sword.actionsDisplay = Kit.Label(obj, "Actions", "{value}/{max}", false);
			sword.healthDisplay = Bar(obj, "Health");
			sword.blockDisplay = Kit.Label(obj, "Block", "{value}", false);
			sword.chargeDisplay = Bar(obj, "Charge");
			sword.speedDisplay = Kit.Label(obj, "Speed", "{value}", false);
			sword.statusEffectsView = StatusEffects(obj, prefabs);
			// The pool's template is an ability view built under the prefabs transform, so buttons
			// are spawned from it rather than made as fixed views. The ButtonList sits on the
			// pool's own object with a vertical axis, and the end-turn button is a child of that
			// same object, not of the panel.
			sword.abilityButtonPool = Kit.Pool(obj, "Abilities", AbilityView(prefabs.gameObject, "AbilityButton", prefabs, false).gameObject);
			sword.abilityList = sword.abilityButtonPool.gameObject.AddComponent<ButtonList>();
			sword.abilityList.axis = ButtonList.Axis.Vertical;
			sword.endTurnButton = Kit.Button(sword.abilityButtonPool.gameObject, "EndTurn", "End Turn");
			sword.playerAbilityDefs = ClassicAbilities(prefabs);
			// Ending the turn is also an ability definition here, held apart from
			// playerAbilityDefs; Sword4 sets none.
			sword.endTurnDef = Ability<ClassicEndTurnDefinition>("Classic End Turn", 0, 0, "Lose all actions.", "");
			obj.SetActive(true);
			return sword;
		}

		public static WeaponViewController Sword4(GameObject canvas, Transform prefabs)
		{
			var obj = Kit.Obj("Sword", canvas, false);
			var sword = obj.AddComponent<SwordViewController4>();
			sword.hasActions = true;
			sword.canvasGroup = obj.AddComponent<CanvasGroup>();
			sword.actionsDisplay = Kit.Label(obj, "Actions", "{value}/{max}", false);
			sword.healthDisplay = Bar(obj, "Health");
			sword.blockDisplay = Kit.Label(obj, "Block", "{value}", false);
			sword.chargeDisplay = Bar(obj, "Charge");
			sword.statusEffectsView = StatusEffects(obj, prefabs);
			sword.abilityViews = AbilityViews<PlayerAbilityView>(obj, prefabs, 4);
			sword.endTurnButton = Kit.Button(obj, "EndTurn", "End Turn");
			sword.playerAbilityDefs = ClassicAbilities(prefabs);
			obj.SetActive(true);
			return sword;
		}

		/// <summary>
		/// Called once per panel, so Sword3 and Sword4 each get their own shake, hit effect, trail
		/// and definitions; within one call, all four abilities share them.
		/// </summary>
		static List<PlayerAbilityDefinition> ClassicAbilities(Transform prefabs)
		{
			var shake = Kit.Shake("Sword Hit Shake");
			var hit = HitEffect(prefabs);
			var trail = TrailEffect(prefabs);

			var strike = Ability<ClassicStrikeDefinition>("Classic Strike", 0, 5, "Gain 1 charge for each object hit.", "Deal [damage] damage on each hit.");
			strike.damageShake = shake;
			strike.hitEffect = hit;

			var shortStrike = Ability<ClassicShortStrikeDefinition>("Classic Short Strike", 0, 3, "Gain 1 charge for each object hit.", "Deal [damage] damage on each hit.");
			shortStrike.baseDamage = 2;
			shortStrike.damageShake = shake;
			shortStrike.hitEffect = hit;

			var superStrike = Ability<ClassicSuperStrikeDefinition>("Classic Super Strike", 3, 7, "", "Deal [damage] damage on each hit.");
			superStrike.baseDamage = 3;
			superStrike.damageShake = shake;
			// Only Super Strike and Pierce are given the trail effect.
			superStrike.trailEffect = trail;
			superStrike.hitEffect = hit;

			var pierce = Ability<ClassicPierceDefinition>("Classic Pierce", 1, 6, "", "Pass through scales, dealing [damage] damage to each one.");
			pierce.damageShake = shake;
			pierce.trailEffect = trail;
			pierce.hitEffect = hit;
			pierce.doesModifyCollision = true;
			// Pierce removes only the BeastScale layer at priority 10, where Shadowstep's modifier
			// removes four beast layers.
			pierce.collisionModifier = new CollisionModifier { type = CollisionModifier.Type.Remove, priority = 10, layers = new List<GameLayer> { GameLayer.BeastScale } };

			return new List<PlayerAbilityDefinition> { strike, shortStrike, superStrike, pierce };
		}
	}
}
