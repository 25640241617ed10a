/*
 * Plays scripted fights against each beast and checks what they print or what the live fight
 * holds. The first Fight helper passes a seed, a beast and a list of commands to Play.Fight and
 * returns the text. The second feeds the same kind of list to Play.Run one command at a time and
 * calls a look action before each one, so a test can read or change FightManager.I between
 * commands. Both put "click Sword" ahead of the given commands, so every fight starts with the
 * sword picked. Most tests hand the expected fragments to Play.InOrder in the order the log should
 * show them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using BeastBreaker;
using BeastBreaker.Beasts.Brains;
using BeastBreaker.Resources;
using BeastBreaker.SpawnEffects;
using BeastBreaker.StatusEffects;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class BeastTests
	{
		/// <summary>
		/// From the avatar's first place in a seed 1 fight these three moves break the core of a
		/// beast with the common body.
		/// </summary>
		static readonly string[] ThreeStrikes = { "click Basic Strike", "aim -40 342", "fire", "click Basic Pierce", "aim -356 110", "fire", "click Short Strike", "aim -456 -585", "fire" };

		/// <summary>
		/// The options become, for example, "--seed 1 --beast Basic", and a call with "show" plays
		/// "click Sword" and then "show".
		/// </summary>
		static string Fight(string beast, int seed, params string[] lines)
		{
			return Play.Fight($"--seed {seed} --beast {beast}", new[] { "click Sword" }.Concat(lines).ToArray());
		}

		/// <summary>
		/// Runs a fight whose commands are given one by one; each time the game waits for one, the
		/// look is called first.
		/// </summary>
		static void Fight(string beast, int seed, Action look, params string[] lines)
		{
			var queue = new Queue<string>(new[] { "click Sword" }.Concat(lines));
			Play.Run($"fight --seed {seed} --beast {beast}", () =>
			{
				// Waits that come before the fight has an avatar skip the look, so a look can use
				// FightManager.I.avatar and beast without null checks.
				if (FightManager.I?.avatar != null) look();
				// Once every queued command has been handed out, the callback returns null from
				// then on.
				return queue.Count > 0 ? queue.Dequeue() : null;
			});
		}

		/// <summary>
		/// Counts non-overlapping occurrences: splitting "a, b, a" on "a" gives three pieces, so
		/// the result is 2.
		/// </summary>
		static int Count(string output, string part)
		{
			return output.Split(part).Length - 1;
		}

		[Fact]
		public void BasicBeastRegrowsAPoppedScaleAndItsCoresDeathTakesItsBonesPartsButNotItsBarrier()
		{
			// Plays the first two ThreeStrikes moves, shows the beast, then plays the Short Strike
			// that breaks the core and shows it again.
			var output = Fight("Basic", 1, ThreeStrikes.Take(6).Append("show").Concat(ThreeStrikes.Skip(6)).Append("show").ToArray());

			// Scale 1 is pierced before the first show yet has health 1 there, while Scale 2 stays
			// destroyed. After the core dies, its scales and organ read destroyed, but the barrier
			// only reaches health 0.
			Play.InOrder(output, "pierces Scale 1", "pierces Scale 2", "bounces off Core", "> show", "Core at (0, 0)  health 2", "Scale 1 at (225, 130)  health 1",
				"Scale 2 at (0, 260)  destroyed", "> click Short Strike", "Queued End Fight Reaction: BeastDefeated", "You win!", "Core at (0, 0)  destroyed",
				"Scale 1 at (225, 130)  destroyed", "Scale 6 at (225, -130)  destroyed", "Organ at (450, 0)  destroyed", "Barrier at (-450, 0)  health 0");
		}

		[Fact]
		public void BeetleSpawnsASetUpMiniBeastEachTurnThatLeavesWhenItsCoreDies()
		{
			// Both moves aim at (-750, -600), where the final listing expects the mini beasts to
			// stand.
			var output = Fight("Beetle", 3, "click Basic Strike", "aim -750 -600", "fire", "click Basic Pierce", "aim -750 -600", "fire", "show");

			Play.InOrder(output, "Beetle(Clone): Received Beast Turn Set Up Signal", "Brain: Spawning", "Phase: Resolve Avatar Turn", "> click Basic Pierce",
				"bounces off Core at (-866, -631)", "MiniBeast: Unspawning on death", "Brain: Spawning", "Turns Until Flee:  5");
			// Only the text after the last "> show" is searched, so both matches come from that
			// final listing: two mini beasts at the same place.
			Assert.Equal(2, Count(output.Substring(output.LastIndexOf("> show")), "Mini Beast(Clone) at (-750, -600)"));
		}

		[Fact]
		public void DiamondSpawnsPuddlesFromItsEventsAndItsTriggerScaleAndThePoisonPuddlePoisonsTheAvatar()
		{
			// These are two separate seed 1 fights. One plays the first two ThreeStrikes moves,
			// which pierce the trigger scale. The other ends a turn and steps to (900, -500)
			// inside the poison puddle.
			var spawned = Fight("Diamond", 1, ThreeStrikes.Take(6).Append("show").ToArray());
			var poisoned = Fight("Diamond", 1, "click End Turn", "click Basic Strike", "aim 900 -1000", "fire", "hover Poison", "show");

			Play.InOrder(spawned, "Diamond(Clone): Received Beast Custom Event Signal", "Brain: Spawning", "Diamond(Clone): Received Beast Custom Event Signal", "Brain: Spawning",
				"pierces Scale 2", "TriggerTile: Custom Event", "Brain: Spawning", "> show", "Scale 2 at (0, 260)  destroyed",
				"Acid Puddle(Clone) at (-900, -600)  size 3  attack shown", "Sticky Puddle(Clone) at (-900, 600)  size 4", "Poison Puddle(Clone) at (900, -450)  size 3",
				"Poison Puddle(Clone) at (900, -450)  size 3");
			// The poison deals its damage in the beast-attack phase and then changes magnitude,
			// leaving health at 1/3.
			Play.InOrder(poisoned, "step 5 at (900, -500)", "PoisonZone: Apply Poison", "Phase: Resolve Beast Attack", "Poison: Deal Damage", "Stamp: -2",
				"Poison: Change Magnitude", "Phase: Resolve Avatar Turn", "> show", "Health  1/3", "Poison  Take 1 damage at the start of your turn",
				"Poison Puddle(Clone) at (900, -450)  size 3  attack hidden");
		}

		[Fact]
		public void FrogsPuddlesGrowShowShrinkAndGoTheAcidHurtsAndItsCroakersStayHidden()
		{
			// The avatar ends a turn, strikes toward the acid puddle at (-1050, 450), side-steps
			// to (-900, 450) and ends another turn, with a show after each End Turn.
			var output = Fight("Frog", 5, "click End Turn", "show", "click Basic Strike", "aim -1050 450", "fire", "click Side Step", "aim -900 450", "fire",
				"click End Turn", "show");

			Play.InOrder(output, "Frog(Clone): Received Beast Custom Event Signal", "Brain: Spawning", "Brain: Spawning", "> show", "Croaker Left at (-338, 585)  hidden",
				"Acid Puddle(Clone) at (-1050, 450)  size 4  attack shown", "Poison Puddle(Clone) at (-900, -750)  size 4  attack shown", "step 5 at (-1058, 474)",
				"Acid Zone: Deal Damage", "Avatar: Take Damage", "> click End Turn", "Acid Zone: Deal Damage", "> show", "Health  1/3", "Croaker Right at (338, 585)  hidden",
				"Acid Puddle(Clone) at (-1050, 450)  size 3", "Sticky Puddle(Clone) at (0, 750)  size 2", "Sticky Puddle(Clone) at (0, 750)  size 4");
			// The last listing holds a single Acid Puddle, now at size 3 rather than the earlier
			// size 4.
			Assert.Equal(1, Count(output.Substring(output.LastIndexOf("> show")), "Acid Puddle"));
		}

		[Fact]
		public void GunTurtlesDamageBallMovesHurtsTheAvatarItReachesAndDiesToItsShot()
		{
			var output = Fight("GunTurtle", 2, "show", "click End Turn", "click Basic Strike", "aim 0 -1000", "fire", "click Basic Strike", "aim 0 0", "fire", "show");

			Play.InOrder(output, "Brain: Spawning", "> show", "Damage Ball(Clone) at (0, -450)  size 1  health 0  attack shown", "> click End Turn", "DamageBall: Damage touching entity",
				"Avatar: Take Damage", "DamageBall: Die after hit", "DamageBall: Unspawn", "Brain: Spawning", "> click Basic Strike", "step 5 at (0, -1100)",
				"Phase: Resolve Beast Attack", "> aim 0 0", "bounces off Damage Ball(Clone) at (0, -1061)", "DamageBall: Unspawn", "DamageBall: Damage touching entity",
				"> show", "Health  1/3", "Damage Ball(Clone) at (0, -450)");
			// The final show lists one damage ball, the new one at (0, -450), because the one
			// struck at (0, -1061) was unspawned.
			Assert.Equal(1, Count(output.Substring(output.LastIndexOf("> show")), "Damage Ball(Clone) at"));
		}

		[Fact]
		public void MiniBeastNipsAndFallsToAStrikeAndAPierce()
		{
			// All three moves aim at the centre: a strike bounces off Scale 6, the pierce goes
			// through Scale 1, and the core falls.
			var output = Fight("MiniBeast", 1, "click Basic Strike", "aim 0 0", "fire", "click Basic Strike", "aim 0 0", "fire", "click Basic Pierce", "aim 0 0", "fire", "show");

			Play.InOrder(output, "MiniBeast(Clone): Received Beast Trigger Attack Signal", "BeastAttackZone: Dealing Damage", "Avatar: Take Damage", "bounces off Scale 6",
				"BasicStrike: Gain Charge", "pierces Scale 1", "bounces off Core", "You win!", "Core at (0, 0)  destroyed");
		}

		/// <summary>
		/// The boar plans its attack where the avatar stands as the turn ends, turned around when
		/// that is east or south, and shows the zone; the avatar dodges by stepping out of it. The
		/// centre is tested before the triangles.
		/// </summary>
		[Fact]
		public void RiggedBoarShowsTheAttackItPlansFromTheAvatarsAreaAndFacing()
		{
			// The first show comes before any End Turn, with the avatar at (900, 0). The avatar is
			// then moved to (-900, 0), (-300, -900) and (0, -450) before later turns end.
			var output = Fight("RiggedBoar", 1, "show", "move Avatar -900 0", "click End Turn", "show", "click End Turn", "show", "move Avatar -300 -900",
				"click End Turn", "show", "move Avatar 0 -450", "click End Turn", "show");
			// Each match runs lazily from an Avatar line across lines to the next "attack over"
			// line. It keeps the position, a one-digit health, the attack name and the zone's
			// corners; the first show gives "(900, 0) 3 Swipe Side Turned Around (0, 0) (1500,
			// 1200) (1500, -1200)".
			var shows = Regex.Matches(output, @"Avatar at (\(.*?\))  health (\d)[\s\S]*?(\w[\w ]*) attack over (.*)").Select(m => $"{m.Groups[1]} {m.Groups[2]} {m.Groups[3]} {m.Groups[4]}");

			// Health reads 3, 3, 2, 2, 1 across the shows. The centre attack's zone has four
			// corners, a rectangle, where the others have three.
			Assert.Equal(new[]
			{
				"(900, 0) 3 Swipe Side Turned Around (0, 0) (1500, 1200) (1500, -1200)",
				"(-900, 0) 3 Swipe Side (0, 0) (-1500, -1200) (-1500, 1200)",
				"(-900, 0) 2 Swipe Side (0, 0) (-1500, -1200) (-1500, 1200)",
				"(-300, -900) 2 Lunge Top Turned Around (0, 0) (1500, -1200) (-1500, -1200)",
				"(0, -450) 1 Impale Center (-750, -600) (750, -600) (750, 600) (-750, 600)",
			}, shows);
		}

		[Fact]
		public void RiggedFrogKicksWhatIsBehindIt()
		{
			var output = Fight("RiggedFrog", 2, "click End Turn");

			Play.InOrder(output, "> click End Turn", "RiggedFrog(Clone): Received Beast Trigger Attack Signal", "BeastAttackZone: Dealing Damage", "Avatar: Take Damage");
		}

		[Fact]
		public void SharksFinCoreTakesItsFinWithItAndItsBodyTakesFinAndTail()
		{
			// Strikes the fin core at (450, 450), lets the shark attack, then kills the main core
			// through its menu.
			var output = Fight("Shark", 1, "click Basic Strike", "aim 450 450", "fire", "click End Turn", "show", "menu Core / Die", "show");

			// Destroying the fin core also destroys both fin scales while the tail keeps its
			// health. Killing the main core then destroys the tail as well and wins.
			Play.InOrder(output, "bounces off Fin Core at (583, 318)", "Shark(Clone): Received Beast Trigger Attack Signal", "Avatar: Take Damage", "> show", "Core at (0, 0)  health 3",
				"Fin Core at (450, 450)  destroyed", "Fin Scale 1 at (675, 580)  destroyed", "Fin Scale 2 at (450, 710)  destroyed", "Tail Core at (-450, -450)  health 1",
				"Tail Scale 2 at (-450, -710)  health 1", "> menu Core / Die", "Queued End Fight Reaction: BeastDefeated", "> show", "You win!", "Core at (0, 0)  destroyed",
				"Fin Core at (450, 450)  destroyed", "Tail Core at (-450, -450)  destroyed", "Tail Scale 2 at (-450, -710)  destroyed");
		}

		[Fact]
		public void PoppedScalesRegrowUpToTheBeastsDefence()
		{
			var alive = new List<int>();
			var turn = 0;
			// Each look records how many scales are alive, sets defence to 1 on the first call and
			// 5 after that, and kills the first three live scales.
			Fight("RoughDraft", 1, () =>
			{
				var beast = FightManager.I.beast;
				alive.Add(beast.allScales.Count(s => s.entity.isAlive));
				beast.stats.defense.SetAmount(turn++ == 0 ? 1 : 5);
				foreach (var scale in beast.allScales.Where(s => s.entity.isAlive).Take(3).ToList())
				{
					scale.entity.Die(null, false);
				}
			}, "click End Turn", "click End Turn");

			// The six scales start alive. Three are killed and one regrows under defence 1, giving
			// 4. Three more are killed and five regrow, giving 6.
			Assert.Equal(new[] { 6, 4, 6 }, alive);
		}

		[Fact]
		public void StrengthMagnitudeGoesToOneSpawnAndSpawnCountMagnitudeMakesThatManySpawns()
		{
			var spawned = new List<string>();
			var done = false;
			Fight("Beetle", 1, () =>
			{
				// The spawns happen only once, at the first wait that has an avatar.
				if (done) return;
				done = true;
				var brain = (BeetleBrain)FightManager.I.beast.brain;
				foreach (var type in new[] { SpawnMagnitudeType.None, SpawnMagnitudeType.StrengthMagnitude, SpawnMagnitudeType.SpawnCountMagnitude })
				{
					var def = ScriptableObject.CreateInstance<MiniBeastDefinition>();
					def.name = "Mini Beast";
					def.magnitudeType = type;
					// Taking a snapshot of allSpawnables before the spawn lets Except pick out
					// exactly what this call created.
					var before = Spawnable.allSpawnables.ToList();
					def.SpawnPrefab(brain.spawnBeast, brain.spawnAt, 3);
					var news = Spawnable.allSpawnables.Except(before).ToList();
					// news[0] assumes at least one spawn, and a null magnitude prints "none".
					spawned.Add($"{type}: {news.Count} x {news[0].activeEffect.magnitude?.amount.ToString() ?? "none"}");
				}
			});

			// The 3 passed to SpawnPrefab becomes the magnitude of a single spawn for
			// StrengthMagnitude and the number of spawns for SpawnCountMagnitude. It is dropped
			// for None.
			Assert.Equal(new[] { "None: 1 x none", "StrengthMagnitude: 1 x 3", "SpawnCountMagnitude: 3 x none" }, spawned);
		}

		[Fact]
		public void StatusEffectsTickAtTheStartOfThePlayersTurnAndShowInTheAvatarsViews()
		{
			var poison = Status<PoisonDefinition>("Poison");
			var strength = Status<StrengthDefinition>("Strength");
			var adrenaline = Status<BeastBreaker.StatusEffects.AdrenalineDefinition>("Adrenaline");
			var concentration = Status<ConcentrationDefinition>("Concentration");
			var seen = new List<string>();
			Fight("RoughDraft", 1, () =>
			{
				var avatar = FightManager.I.avatar;
				// The effects are applied only on the first look, after raising max health to 20
				// and filling it.
				if (seen.Count == 0)
				{
					avatar.entity.health.SetMax(20, ResourceMaxBehaviour.FillToMax);
					avatar.entity.ApplyStatusEffect(new StatusEffectValue { effectDef = poison, magnitude = 2 });
					avatar.entity.ApplyStatusEffect(new StatusEffectValue { effectDef = strength, magnitude = 2 });
					avatar.entity.ApplyStatusEffect(new StatusEffectValue { effectDef = adrenaline, magnitude = 3 });
					avatar.entity.ApplyStatusEffect(new StatusEffectValue { effectDef = concentration, magnitude = 1 });
				}
				// Only active views count, and they are sorted by name so the joined text has a
				// fixed order.
				var views = UnityEngine.Object.FindObjectsOfType<StatusEffectView>().Where(v => v.gameObject.activeInHierarchy).OrderBy(v => v.name);
				seen.Add($"health {avatar.entity.health.amount} damage +{avatar.addDamage} steps +{avatar.addSteps} charge {avatar.charge.amount}: "
					+ string.Join(", ", views.Select(v => v.name + " " + v.magnitudeView.GetComponent<TMP_Text>().text)));
			}, "click End Turn", "click Basic Strike", "aim 0 0", "fire", "click End Turn");

			// There is one row per look. Poison takes 2 and then 1 health, Poison and Strength
			// each lose one per tick, and Adrenaline's +3 steps last until the strike is fired,
			// which leaves 2 charge.
			Assert.Equal(new[]
			{
				"health 20 damage +2 steps +3 charge 0: Adrenaline 3, Concentration 1, Poison 2, Strength 2",
				"health 18 damage +1 steps +3 charge 0: Adrenaline 3, Concentration 1, Poison 1, Strength 1",
				"health 18 damage +1 steps +3 charge 0: Adrenaline 3, Concentration 1, Poison 1, Strength 1",
				"health 18 damage +1 steps +3 charge 0: Adrenaline 3, Concentration 1, Poison 1, Strength 1",
				"health 17 damage +0 steps +0 charge 2: Concentration 1",
				"health 17 damage +0 steps +0 charge 2: Concentration 1",
			}, seen);
		}

		/// <summary>
		/// Creates a new definition of the given type at runtime, with both its name and display
		/// name set to the given name and hasMagnitude on.
		/// </summary>
		static T Status<T>(string name) where T : StatusEffectDefinition
		{
			var def = ScriptableObject.CreateInstance<T>();
			def.name = name;
			def.displayName = name;
			def.hasMagnitude = true;
			return def;
		}
	}
}
