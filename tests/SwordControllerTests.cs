/*
 * Checks the sword control variants chosen with --sword 2, 3 and 4, and the ButtonList keyboard
 * navigation they rely on. The fight tests script commands. Run also hands a callback the number
 * of commands still waiting, so set-up panel fields can be changed at a precise point through the
 * dynamic Sword accessor. The last test builds a ButtonList by hand on a reset engine and drives
 * it with Rewired action numbers, one action per frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BeastBreaker;
using BeastBreaker.UI;
using Start;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	public class SwordControllerTests
	{
		[Fact]
		public void Sword2KeysWAndSMoveTheSelectionAndAShotEndsTheTurnAndDrawsAFreshAbility()
		{
			// The keys move the selection before the shot. The shot pierces Scale 5, so Basic
			// Pierce is the one fired, and the turn then ends on its own.
			var output = Play.Fight("--seed 2 --sword 2", "click Sword", "show", "key S", "key S", "key W", "aim 0 0", "fire", "show");

			Play.InOrder(output, "[Basic Pierce | Cost 1 | 6 steps]", "[Shield Bash | 5 steps]", "> fire", "pierces Scale 5", "bounces off Core",
				"Phase: Resolve Beast Attack", "Phase: Resolve Avatar Turn", "> show", "[Shield Bash | 5 steps]", "[Side Step | 2 steps]", "Core at (0, 0)  health 2");
			// After the shot, the last show must no longer offer Basic Pierce; a fresh ability has
			// taken its slot.
			Assert.DoesNotContain("Basic Pierce", output.Substring(output.LastIndexOf("> show")));
		}

		[Fact]
		public void Sword3AttackActionFocusesTheListAndTheFiredEndTurnAbilityEndsTheTurn()
		{
			// action 10 gives the ability list focus, and action 6 then fires the End Turn entry.
			// Action 9 picks Classic Strike for the second turn's shot.
			var output = Play.Fight("--seed 2 --sword 3", "click Sword", "action 10", "action 6", "aim 0 0", "fire", "action 9", "aim 0 0", "fire", "show");

			Play.InOrder(output, "> action 10", "ButtonList: Abilities Gains Focus", "> fire", "Phase: Resolve Beast Attack", "Phase: Resolve Avatar Turn",
				"> action 9", "> fire", "bounces off Scale 5", "ClassicStrike: Gain Charge", "Shake: Sword Hit Shake", "> show", "Actions  1/2", "Charge  1/50",
				"[Classic Strike | 5 steps]", "[Classic Pierce | Cost 1 | 6 steps]", "[End Turn]", "Scale 5 at (0, -260)  destroyed");
			// No projectile step may happen between action 6 and action 9, so the fired End Turn
			// moves nothing.
			Assert.DoesNotContain("step 1", Play.Between(output, "> action 6", "> action 9"));
		}

		[Fact]
		public void Sword4RewiredActionsPickTheKeyHintedAbilitiesAndEndTheTurn()
		{
			var output = Play.Fight("--seed 2 --sword 4", "click Sword", "show", "action 10", "aim 0 0", "fire", "show", "action 14");

			// Under sword 4 each ability carries a key hint, Q to R, and entries the avatar cannot
			// pay for are dimmed.
			Play.InOrder(output, "Actions  2/2", "[Classic Strike | Q | 5 steps]", "[Classic Short Strike | W | 3 steps]", "[Classic Super Strike | E | Cost 3 | 7 steps | dimmed]",
				"[Classic Pierce | R | Cost 1 | 6 steps | dimmed]", "[End Turn]", "> fire", "bounces off Scale 5", "Shake: Sword Hit Shake", "> show",
				"Actions  1/2", "Charge  1/50", "Scale 5 at (0, -260)  destroyed", "> action 14", "Phase: Resolve Beast Attack", "Phase: Resolve Avatar Turn");
			// A shot alone does not end a sword 4 turn; no beast attack may appear until action
			// 14.
			Assert.DoesNotContain("Beast Attack", Play.Between(output, "> fire", "> action 14"));
		}

		/// <summary>
		/// before receives the number of commands not yet sent, so left == n runs just before the
		/// n-th command from the end goes out.
		/// </summary>
		static string Run(string sword, Action<int> before, params string[] commands)
		{
			var lines = new Queue<string>(commands);
			return Play.Run("fight --seed 2 --sword " + sword, () =>
			{
				before(lines.Count);
				return lines.Count > 0 ? lines.Dequeue() : null;
			});
		}

		/// <summary>
		/// Looked up afresh on each use, through dynamic, so fields are set on whatever setup
		/// object currently exists.
		/// </summary>
		static dynamic Sword => UnityEngine.Object.FindObjectOfType<TestSetup>().sword;

		[Fact]
		public void WithoutActionsTheEndTurnsOfSword3And4EndTheTurnAndSword4LetsHiddenSlotsBe()
		{
			// Both changes happen before the first command. Sword 3 loses its actions before the
			// weapon is picked, and sword 4 also loses ability slots 2 and 3, so action 12 points
			// at a slot that is now empty.
			var sword3 = Run("3", left => { if (left == 4) Sword.hasActions = false; }, "click Sword", "click End Turn", "aim 0 0", "fire");
			var sword4 = Run("4", left => { if (left == 3) { Sword.hasActions = false; Sword.playerAbilityDefs.RemoveRange(2, 2); } }, "click Sword", "action 12", "action 14");

			Play.InOrder(sword3, "> fire", "Phase: Resolve Beast Attack");
			Play.InOrder(sword4, "> action 14", "Phase: Resolve Beast Attack");
			// Pressing a hint whose slot was removed must not raise an exception in the log.
			Assert.DoesNotContain("Exception", sword4);
		}

		[Theory]
		[InlineData("3", "Sword", "action 10")]
		[InlineData("4", "Sword", "action 10")]
		[InlineData("3", "Daggers", "click Shiv")]
		[InlineData("3", "Warhammer", "click Slam")]
		[InlineData("3", "Spellbook", "click Run")]
		public void ScalingByCostMovesAZeroCostAbilityStepByStep(string sword, string weapon, string select)
		{
			var frames = new List<int>();
			Run(sword, left =>
			{
				var setup = UnityEngine.Object.FindObjectOfType<TestSetup>();
				// Before the first command, cost-based speed is switched on for all four weapon
				// panels. Just before fire, every projectile step records the frame it happened
				// in.
				if (left == 4) foreach (dynamic panel in new[] { setup.sword, setup.daggers, setup.hammer, setup.spellbook }) panel.scaleMovementSpeedByCost = true;
				if (left == 1) FightManager.I.avatar.projectile.onTakeStep += (n, path) => frames.Add(Time.frameCount);
			}, "click " + weapon, select, "aim 0 0", "fire");

			// Steps must spread over frames. With frames[1] equal to frames[^1], all steps from
			// the second on would have landed in one frame.
			Assert.True(frames.Count > 2);
			Assert.NotEqual(frames[1], frames[^1]);
		}

		[Fact]
		public void Sword2KeysWaitForTheShotToResolve()
		{
			var output = Run("2", left =>
			{
				// Before fire, S is pressed during the first projectile step. The shot must still
				// pierce and end the turn, so the key is not handled until the shot resolves.
				if (left == 1) FightManager.I.avatar.projectile.onTakeStep += (n, path) => { if (n == 1) Input.PressKey(KeyCode.S); };
			}, "click Sword", "key S", "aim 0 0", "fire");

			Play.InOrder(output, "> fire", "pierces Scale 5", "Phase: Resolve Beast Attack");
		}

		/// <summary>
		/// Each button logs its own name into clicks when clicked, so both the order of clicks and
		/// focus loss can be checked.
		/// </summary>
		static List<Button> Buttons(GameObject root, List<string> clicks, params string[] names)
		{
			return names.Select(n =>
			{
				var button = Kit.Button(root, n, n);
				button.onClick.AddListener(() => clicks.Add(n));
				return button;
			}).ToList();
		}

		/// <summary>
		/// One Rewired action, then one engine frame so the list reacts before the next assertion.
		/// </summary>
		static void Press(int action)
		{
			Rewired.ReInput.Press(action);
			Engine.Frame();
		}

		[Fact]
		public void ButtonListTakesFocusOnAnAttackActionThenMovesOverUsableButtonsWrappingAndClicksOrLetsGo()
		{
			Engine.Reset();
			var root = new GameObject("Menu");
			var list = root.AddComponent<ButtonList>();
			var clicks = new List<string>();
			var buttons = Buttons(root, clicks, "A", "B", "C", "D");
			// B is not interactable and D is inactive, so neither may ever be selected.
			buttons[1].interactable = false;
			buttons[3].gameObject.SetActive(false);
			list.buttons.AddRange(buttons);
			list.axis = ButtonList.Axis.Vertical;
			list.onLoseFocus += () => clicks.Add("lost");
			// The list is marked pending, so a later action can hand it focus.
			ButtonList.pendingFocusList = list;

			// Action 2 before focus does nothing: the list stays unfocused and nothing is clicked.
			Press(2);
			Assert.False(list.isFocused);
			// Action 10 focuses the list on its first usable button, A; the 9 that follows still
			// leaves A selected.
			Press(10);
			Assert.Same(buttons[0], list.selectedButton);
			Assert.Same(list, ButtonList.focusedList);
			Press(9);
			Assert.Same(buttons[0], list.selectedButton);
			var seen = new List<Selectable>();
			// 9, 9, 6, 7 give C, A, C, C. B and D are passed over, and the selection wraps from C
			// back to A.
			foreach (var action in new[] { 9, 9, 6, 7 })
			{
				Press(action);
				seen.Add(list.selectedButton);
			}
			Assert.Equal(new Selectable[] { buttons[2], buttons[0], buttons[2], buttons[2] }, seen);

			// Action 2 now clicks C, but "lost" is logged first, so focus is let go before the
			// click runs. The list is left unfocused with no selection.
			Press(2);
			Assert.Equal(new[] { "lost", "C" }, clicks);
			Assert.False(list.isFocused);
			Assert.Null(list.selectedButton);
			// After action 11 and one more frame, C is selected again. Action 3 then lets go
			// without a click, clearing focusedList and logging a second "lost".
			Press(11);
			Engine.Frame();
			Assert.Same(buttons[2], list.selectedButton);
			Press(3);
			Assert.False(list.isFocused);
			Assert.Null(ButtonList.focusedList);
			Assert.Equal(new[] { "lost", "C", "lost" }, clicks);
		}
	}
}
