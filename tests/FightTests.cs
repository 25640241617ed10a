/*
 * Drives whole seeded fights through Play.Fight command scripts and checks the log text with
 * Play.InOrder, which matches fragments in order. The fights cover the round's phase order, an
 * ability too costly to pay, a pointer over the UI holding back a shot, the avatar settling after
 * a move, bow ammo, gold-scale and block stamps, and the three ways a fight ends, with a restart.
 * The last test drives ReactionTree directly to pin its run order and its handling of throwing
 * reactions. Expected strings are copied from printed output, so their spacing must match exactly.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using BeastBreaker;
using RSG;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class FightTests
	{
		[Fact]
		public void ARoundRunsTheBeastsTurnAroundThePlayersAndTheFleeCounterDrops()
		{
			// End Turn first resolves the beast's attack and its planning and movement, and only
			// then starts the avatar's turn. By then the flee counter reads 5 and health has
			// dropped to 2/3.
			var output = Play.Fight("--seed 2", "click Sword", "click End Turn", "show");

			Play.InOrder(output, "> click End Turn", "Phase: Resolve Beast Attack", "Received Beast Trigger Attack Signal", "Avatar: Take Damage",
				"Received Beast Turn Resolved Signal", "Phase: Plan Beast Turn", "Phase: Resolve Beast Movement", "Received Beast Turn Set Up Signal",
				"Phase: Resolve Avatar Turn", "Turns Until Flee:  5", "Health  2/3");
		}

		[Fact]
		public void AnAbilityThatCannotBePaidIsRefused()
		{
			var output = Play.Fight("--seed 2", "click Sword", "click Super Strike", "show", "aim 0 0", "fire", "show");
			// Each "> show" section is reduced to its charge reading plus the avatar position, so
			// the states before and after firing can be compared as a pair.
			var states = output.Split("> show").Skip(1).Select(s => Regex.Match(s, @"Charge  \d+/\d+").Value + " " + Regex.Match(s, @"Avatar at \(.*?\)").Value);

			// With charge 0 and a cost of 3, Super Strike is listed as dimmed, and firing changes
			// neither charge nor the avatar's place.
			Play.InOrder(output, "> show", "[Super Strike | Cost 3 | 7 steps | dimmed]", "> fire");
			Assert.Equal(new[] { "Charge  0/50 Avatar at (0, -600)", "Charge  0/50 Avatar at (0, -600)" }, states);
		}

		[Fact]
		public void APointerOverTheUiStopsTheAimSoAShotWaitsUntilItLeaves()
		{
			// The shot is fired while the pointer hovers the Basic Strike button, then fired again
			// after the pointer leaves.
			var output = Play.Fight("--seed 2", "click Sword", "click Basic Strike", "aim 0 0", "hover Basic Strike", "fire", "show", "unhover", "fire");

			// Between hover and unhover no projectile step may be logged; the first "step 1" must
			// follow the fire after unhover.
			Assert.DoesNotContain("step 1", Play.Between(output, "> hover", "> unhover"));
			Play.InOrder(output, "Avatar at (0, -600)", "> unhover", "> fire", "Avatar(Clone) step 1");
		}

		[Fact]
		public void TheAvatarsSquashAndStretchSettlesAfterAMove()
		{
			var output = Play.Fight("--seed 3", "click Sword", "click Basic Strike", "aim 0 0", "fire", "click End Turn", "show Avatar");

			// The newline and indent around "Root2  turned 32°" make the match take a whole line,
			// so it cannot land inside a longer number.
			Play.InOrder(output, "> show Avatar", "Avatar(Clone) at (-775, -484)", "\n    Root2  turned 32°\n");
			Assert.DoesNotContain("NaN", output);
		}

		[Fact]
		public void BowShotSpendsAmmoAndRewiredEndActionEndsTheTurn()
		{
			// action 10 selects the bow shot and action 14 ends the turn. Ammo drops from 3 to 2
			// on firing and is back to 3 once the avatar's next turn begins.
			var output = Play.Fight("--seed 2", "click Bow", "action 10", "aim 0 0", "fire", "show", "action 14", "show");

			Play.InOrder(output, "> fire", "Arrow(Clone) step 1", "Arrow(Clone) bounces off Scale 5", "Ammo  2/3", "> action 14", "Phase: Resolve Beast Attack",
				"Phase: Resolve Avatar Turn", "Ammo  3/3");
		}

		[Fact]
		public void GoldScaleGivesAnActionAndBlockTurnsAnAttackAside()
		{
			// Seed 2 is used for the gold scale and seed 1 for the blocked attack, each a separate
			// fight.
			var gold = Play.Fight("--seed 2", "click Bow", "show", "action 12", "aim 0 0", "fire");
			var blocked = Play.Fight("--seed 1", "click Sword", "click Cautious Strike", "aim 0 0", "fire");

			// The newline after "health 1" stops the Scale 5 line from matching the Gold Scale
			// line that follows it.
			Play.InOrder(gold, "Scale 5 at (0, -260)  health 1\n", "Scale 6 at (225, -130)  health 1  Gold Scale", "> fire", "Stamp: +1 Action!");
			Play.InOrder(blocked, "BeastAttackZone: Dealing Damage", "Avatar: Take Damage", "Stamp: Blocked!");
		}

		[Fact]
		public void EachEndOfTheFightShowsItsTextAndRestartReloads()
		{
			// Three shots end the fight with a win. The world is shown before the restart and
			// again after it, and the weapon is picked once more.
			var win = Play.Fight("--seed 1", "click Sword", "show", "click Basic Strike", "aim -40 342", "fire", "click Basic Pierce", "aim -356 110", "fire",
				"click Short Strike", "aim -300 -500", "fire", "wait 5", "show", "click Restart", "show", "click Sword", "show");
			// Each "World:" section up to the next prompt is one world dump; the first and the
			// last must differ once Restart has reloaded the fight.
			var worlds = win.Split("World:").Skip(1).Select(w => w.Split(">")[0]).ToList();
			// Three End Turns with seed 2 knock the avatar out while the flee counter still reads
			// 4.
			var knockedOut = Play.Fight("--seed 2", "click Sword", "click End Turn", "click End Turn", "click End Turn", "show");
			// The RiggedFrog beast with seed 4 survives six End Turns, so the flee counter reaches
			// 0 and the beast flees.
			var fled = Play.Fight("--seed 4 --beast RiggedFrog", "click Sword", "click End Turn", "click End Turn", "click End Turn", "click End Turn",
				"click End Turn", "click End Turn", "show");

			Play.InOrder(win, "Queued End Fight Reaction: BeastDefeated", "Phase: END", "You win!", "> click Restart", "Choose Your Weapon");
			Assert.NotEqual(worlds.First(), worlds.Last());
			// Once the END phase is reached, no beast attack phase may run before Restart is
			// clicked.
			Assert.DoesNotContain("Phase: Resolve Beast Attack", Play.Between(win, "Phase: END", "> click Restart"));
			Play.InOrder(knockedOut, "Queued End Fight Reaction: AvatarDied", "Turns Until Flee:  4", "You've been knocked out. You lose.");
			Play.InOrder(fled, "Queued End Fight Reaction: BeastFlee", "Turns Until Flee:  0", "The beast has fled. You lose.");
		}

		[Fact]
		public void ReactionTreesResolveQueuedChildrenBeforeLaterSiblingsAndGoOnAfterAReactionThrows()
		{
			// A fight is started first so that FightManager.I exists for the last steps.
			Play.Fight("--seed 2", "click Sword");
			var fight = FightManager.I;
			// A separate tree on its own object, so its queue is not shared with the fight's own
			// tree.
			var tree = new GameObject("Tree").AddComponent<ReactionTree>();
			var order = new List<string>();
			// Note records the name and resolves at once, so the order seen is purely the tree's
			// scheduling.
			IPromise Note(string name)
			{
				order.Add(name);
				return Promise.Resolved();
			}
			// A queues A1 and A2 while it runs, and A2 queues A2a. The expected order A, A1, A2,
			// A2a, B shows that children queued during a reaction run before later siblings, depth
			// first.
			tree.Add(() =>
			{
				tree.Add(() => Note("A1"), "A1");
				tree.Add(() =>
				{
					tree.Add(() => Note("A2a"), "A2a");
					return Note("A2");
				}, "A2");
				return Note("A");
			}, "A");
			tree.Add(() => Note("B"), "B");

			tree.Resolve();
			// Broken throws; the later Resolve still runs C, so one throwing reaction does not
			// stall the tree.
			tree.Add(() => throw new System.Exception("Broken"), "Broken");
			tree.Resolve();
			tree.Add(() => Note("C"), "C");
			tree.Resolve();
			tree.Add(() => Note("D"), "D");
			// With the component disabled, D is never noted, which the expected order confirms.
			tree.enabled = false;
			tree.Resolve();
			// The same throw-then-continue rule is checked through FightManager: E still runs
			// after Broken.
			fight.AddReaction(() => throw new System.Exception("Broken"), "Broken");
			fight.ResolveReactionTree();
			fight.AddReaction(() => Note("E"), "E");
			fight.ResolveReactionTree();

			Assert.Equal(new[] { "A", "A1", "A2", "A2a", "B", "C", "E" }, order);
		}
	}
}
