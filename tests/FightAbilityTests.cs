/*
 * Fires each sword and bow ability once in a seeded fight and checks the events it raises. The
 * callback given to Play.Run is a small state machine driven by a call counter. It picks the
 * weapon, then sets charge and block and selects the ability. After that it subscribes recorders
 * to the beast parts, the avatar's resources, its status effects and its loaded projectiles, and
 * only then aims and fires. Only lines recorded before the first "turn ends" are judged. A second
 * test changes the hammer's Shatter damage before the fight and reads the board back through show.
 */
using System.Collections.Generic;
using System.Linq;
using BeastBreaker;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class FightAbilityTests
	{
		/// <summary>
		/// Each row gives the weapon, the command that selects the ability and the expected part
		/// events in order, joined by ", " and empty when no part is touched. The remaining facts
		/// must each appear somewhere among the recorded lines. From charge 10, Basic Strike
		/// expects a change to 11, while Super Strike expects a change to 7, matching its cost of
		/// 3.
		/// </summary>
		[Theory]
		[InlineData("Sword", "click Basic Strike", "Scale 5 -1, Scale 5 dies", "charge 11")]
		[InlineData("Sword", "click Short Strike", "Scale 5 -2, Scale 5 dies")]
		[InlineData("Sword", "click Super Strike", "Scale 5 -2, Scale 5 dies", "charge 7", "actions 3")]
		[InlineData("Sword", "click Basic Pierce", "Scale 5 -1, Scale 5 dies, Core -1", "charge 9", "Avatar(Clone) pierces Scale 5")]
		[InlineData("Sword", "click Cautious Strike", "Scale 5 -1, Scale 5 dies", "block 4")]
		[InlineData("Sword", "click Ricochet", "Scale 5 -1, Scale 5 dies", "charge 9", "Avatar(Clone) bounces off a wall")]
		[InlineData("Sword", "click Shield Bash", "Scale 5 -2, Scale 5 dies", "block 0")]
		[InlineData("Sword", "click Frenzy", "Scale 5 -1, Scale 5 dies", "charge 8", "speed 15", "speed 10")]
		[InlineData("Sword", "click Adrenaline", "", "charge 9", "Adrenaline 3")]
		[InlineData("Sword", "click Pulverize", "Scale 4 -1, Scale 4 dies, Scale 5 -1, Scale 5 dies, Scale 6 -1, Scale 6 dies", "charge 8")]
		[InlineData("Sword", "click Shattering Blow", "Scale 4 dies, Scale 5 dies, Scale 6 dies", "charge 7")]
		[InlineData("Sword", "click Scalestorm", "", "charge 8", "Strength 3")]
		[InlineData("Sword", "click Side Step", "", "Avatar(Clone) moves 2 steps")]
		[InlineData("Sword", "click Slide", "Scale 5 -1, Scale 5 dies", "charge 9")]
		[InlineData("Sword", "click End Turn | 0 steps", "", "charge 0")]
		[InlineData("Bow", "action 10", "Scale 5 -1, Scale 5 dies", "ammo 2", "charge 11", "Arrow(Clone) moves 8 steps", "Avatar(Clone) step 1 at (0, -700)", "Avatar(Clone) moves 2 steps")]
		[InlineData("Bow", "action 11", "Scale 5 -1, Scale 5 dies, Core -1, Core -1", "ammo 0")]
		[InlineData("Bow", "action 12", "Scale 5 -1, Scale 5 dies, Scale 4 -1, Scale 4 dies, Core -1, Scale 6 -1, Scale 6 dies", "ammo 0")]
		[InlineData("Bow", "action 13", "", "ammo 2", "Avatar(Clone) moves 3 steps")]
		public void EachAbilityFiredOnceDoesWhatItsClassSays(string weapon, string select, string parts, params string[] facts)
		{
			// seen collects every recorded event as text, and step counts how many times the
			// callback has been called.
			var seen = new List<string>();
			var step = 0;
			Play.Run("fight --seed 2", () =>
			{
				// FightManager.I may not exist yet on the first call, hence the null-conditional;
				// avatar is only used from the second call on, after the weapon is picked.
				var avatar = FightManager.I?.avatar;
				switch (step++)
				{
					case 0:
						return "click " + weapon;
					case 1:
						// Known starting values make the expected numbers meaningful: Cautious
						// Strike's "block 4" is one above the 3 set here, and Shield Bash's "block
						// 0" means the block is used up.
						avatar.charge.SetAmount(10);
						avatar.entity.block.SetAmount(3);
						return select;
					case 2:
						// Recorders are attached only after the ability is selected, so set-up
						// changes such as the SetAmount calls above never reach seen; everything
						// recorded comes from aiming and firing.
						foreach (var part in FightManager.I.beast.GetComponentsInChildren<Entity>())
						{
							// The "part " prefix lets the assertion pick part lines out of the
							// mixed log and strip them back to "Scale 5 -1" form.
							part.onDamaged += r => seen.Add($"part {part.name} -{r.damageApplied}");
							part.onDie += r => seen.Add($"part {part.name} dies");
						}
						avatar.charge.onChangeAmount += r => seen.Add("charge " + r.resultAmount);
						avatar.entity.block.onChangeAmount += r => seen.Add("block " + r.resultAmount);
						avatar.projectile.speed.onChangeAmount += r => seen.Add("speed " + r.resultAmount);
						avatar.actions.onChangeAmount += r => seen.Add("actions " + r.resultAmount);
						avatar.ammo.onChangeAmount += r => seen.Add("ammo " + r.resultAmount);
						// A gained status records its starting magnitude and then every later
						// change, so "Adrenaline 3" or "Strength 3" can match either one.
						avatar.entity.statusEffects.onGain += e =>
						{
							seen.Add($"{e.def.name} {e.magnitude.amount}");
							e.magnitude.onChangeAmount += r => seen.Add($"{e.def.name} {r.resultAmount}");
						};
						// Only projectiles loaded at this moment get recorders. An impact line
						// reads pierces, bounces off or hits, and names "a wall" when no entity
						// was hit.
						foreach (var p in avatar.loadedProjectiles)
						{
							p.onTakeStep += (n, path) => seen.Add($"{p.name} step {n} at ({Mathf.RoundToInt(p.transform.position.x)}, {Mathf.RoundToInt(p.transform.position.y)})");
							p.onImpact += (i, path) => seen.Add($"{p.name} {(i.isPierce ? "pierces" : i.isBounce ? "bounces off" : "hits")} {(i.hitEntities.Count == 0 ? "a wall" : string.Join(", ", i.hitEntities.Select(e => e.name)))}");
							p.onEndMove += path => seen.Add($"{p.name} moves {p.stepsMoved} steps");
						}
						// This marker is where the move ends; lines after it come from the beast's
						// turn and are cut away below.
						FightManager.I.onPlayerTurnEnd += () => seen.Add("turn ends");
						// The final assertion needs at least one non-null unready; a null one is
						// recorded as "unready nothing" and does not count.
						avatar.onAbilityUnready += a => seen.Add(a == null ? "unready nothing" : "unready");
						// The next call sends "fire", and every later call returns null, which
						// ends the script.
						return "aim 0 0";
					case 3:
						return "fire";
					default:
						return null;
				}
			});
			// Cutting at the first "turn ends" keeps the beast's turn out of the checks. For End
			// Turn, "charge 0" must still show up before that marker.
			var move = seen.TakeWhile(e => e != "turn ends").ToList();

			// Part lines are compared as one ordered string, so order and count matter here,
			// unlike the facts, which only need to be present.
			Assert.Equal(parts, string.Join(", ", move.Where(e => e.StartsWith("part ")).Select(e => e.Substring(5))));
			Assert.All(facts, fact => Assert.Contains(fact, move));
			// This check looks at the whole log rather than the cut one, so the unready may come
			// after the turn ends.
			Assert.Contains("unready", seen);
		}

		[Fact]
		public void HammerShatterDealsItsDamageToTheHitTileAndItsNeighbours()
		{
			var lines = new Queue<string>(new[] { "click Warhammer", "click Shatter", "aim 0 0", "fire", "show" });
			var output = Play.Run("fight --seed 2", () =>
			{
				// While all five lines remain, before the first command, the hammer panel's fourth
				// ability gets base damage 2. The panel is reached through dynamic, so the member
				// lookup happens at run time.
				if (lines.Count == 5) ((dynamic)UnityEngine.Object.FindObjectOfType<TestSetup>().hammer).playerAbilityDefs[3].baseDamage = 2;
				// With four lines left, the weapon is picked but Shatter is not yet clicked, so
				// charge is raised to 10 before selecting it.
				if (lines.Count == 4) FightManager.I.avatar.charge.SetAmount(10);
				return lines.Count > 0 ? lines.Dequeue() : null;
			});

			// The Core must read health 1 after the shot bounces off Scale 5 and three adjacent
			// tiles are found.
			Play.InOrder(output, "bounces off Scale 5", "Found adjacentTiles: 3", "> show", "Core at (0, 0)  health 1");
		}
	}
}
