/*
 * Plays the region map mode through seeded Play.Region scripts, and also builds small Region grids
 * directly. Most tests begin with the same two choices through Start, then tap cell positions and
 * compare rows of the show output, where each cell takes a fixed-width column. Some tests hook
 * onto RegionViewController.I from inside the Play.Run callback or run code between commands.
 * Others rerun the generator over twenty seeds to check object counts, spacing and reachability.
 * The remaining ones check GetPath on a hand-built grid and step a beast on such grids to see
 * which target it heads for. The coordinates given to these grids all sum to zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BeastBreaker;
using BeastBreaker.RegionObjects;
using RSG;
using UnityEngine;
using Xunit;
using Beast = BeastBreaker.RegionObjects.Beast;

namespace Tests
{
	public class RegionTests
	{
		/// <summary>
		/// The shared opening picks heavy damage equipment and then skips the companion choice.
		/// </summary>
		static readonly string[] Opening = { "click Heavy damage equipment", "click Skip" };

		/// <summary>
		/// The given commands run after the opening, with the map seeded by seed.
		/// </summary>
		static string Start(int seed, params string[] lines)
		{
			return Play.Region(seed, Opening.Concat(lines).ToArray());
		}

		/// <summary>
		/// Builds a bare definition that can be spawned in hand-built grids. Its relationship list
		/// is empty but not null, so it carries no spacing rules.
		/// </summary>
		static T Definition<T>(string name, bool blocksPath) where T : RegionObjectDefinition
		{
			var def = ScriptableObject.CreateInstance<T>();
			def.name = name;
			def.blocksPath = blocksPath;
			def.relationships = new List<RegionObjectDefinition.SpawnRelationship>();
			return def;
		}

		[Fact]
		public void TheMapIsGeneratedUnderFogAndTheKeysResizeAndRegenerateIt()
		{
			// UpArrow widens the printed x range from -250..250 to -300..300, DownArrow shrinks it
			// again, and Space regenerates at the same size. Each key restarts at equipment
			// picking, which is why the opening is repeated.
			var output = Start(1, "show", "key UpArrow", "show", "click Heavy damage equipment", "click Skip", "key DownArrow", "click Heavy damage equipment",
				"click Skip", "key Space", "show");

			Play.InOrder(output, "> show", "Recon:  0/3", "Crystals Eaten:  0/4", "Rigged Boar", "Level:  ?", "1: ???  2: ???  3: ???  4: ???",
				"x:   -250", "250\n", "  -173                     ~.      ~.       1      @S       .      ~.      ~.",
				"> key UpArrow", "Start: Pick Equipment", "x:   -300", "300\n",
				"> key DownArrow", "Start: Pick Equipment", "> key Space", "Start: Pick Equipment", "x:   -250", "250\n");
		}

		[Fact]
		public void AFailedGenerationOffersToTryAgainOrGrowTheGrid()
		{
			// Shrinking the grid three times makes spawning the beast fail. Try Again fails again
			// at that size, and Increase Grid Size recovers with an x range starting at -150.
			var output = Start(1, "key DownArrow", "click Heavy damage equipment", "click Skip", "key DownArrow", "click Heavy damage equipment", "click Skip",
				"key DownArrow", "show", "click Try Again", "click Increase Grid Size", "show");

			Play.InOrder(output, "Couldn't spawn Beast!", "Generation Failure.", "Map Generation Failed", "[Try Again]", "[Increase Grid Size]",
				"> click Try Again", "Generation Failure.", "> click Increase Grid Size", "Start: Pick Equipment", "x:   -150");
		}

		[Fact]
		public void TheOpeningAsksForEquipmentThenUpToThreeCompanions()
		{
			// One companion is picked, then Random fills another and Skip ends the choice. The
			// Companions list must show Scout and Courier, up to the limit of three.
			var output = Play.Region(1, "show", "click Status effect equipment", "click Scout", "show", "click Random", "click Skip", "show");

			Play.InOrder(output, "What kind of equipment do you bring with you?", "[Heavy damage equipment]", "[Status effect equipment]",
				"> click Status effect", "Start: Pick Companions", "> show", "Base: Scar", "Which companion will you bring along (2/3)", "[Random]", "[Climber]",
				"[Researcher]", "[Skip]", "Companions:", "[Scout]", "> click Random", "> click Skip", "GotoCoords: Enter Hex", "> show", "Companions:", "[Scout]", "[Courier]");
			// The text from "(2/3)" up to "[Skip]" is the second offer's list; Scout, already
			// taken, must not be offered again.
			var second = output.Substring(output.IndexOf("(2/3)"));
			Assert.DoesNotContain("[Scout]", second.Substring(0, second.IndexOf("[Skip]")));
		}

		[Fact]
		public void TappingACellMovesTheAvatarLiftsFogAndPicksUpFoodButAMountainIsRefused()
		{
			// The first tap moves the avatar and picks up one material. The second tap prints
			// nothing between its own prompt and the next, so the move is refused and turns stay
			// at 2.
			var output = Start(1, "tap -50 -173", "tap -100 87", "show");

			Play.InOrder(output, "> tap -50 -173", "GotoCoords: Leave Hex", "GotoCoords: Enter Hex", "Stamp: +1 materials!", "GotoCoords: Move Beast",
				"> tap -100 87\n> show", "Turns:  2", "Materials:  1",
				"  -130                 ~.      ~.       .       .      ~.      ~.      ~.      ~.",
				"  -173                     ~.       .      @.       S      ~.      ~.      ~.");
		}

		[Fact]
		public void ATowerRevealsItsRaysAndACrystalSeenTeachesItsBonus()
		{
			// Stepping onto the tower teaches a bonus and shows rows it can see. After the avatar
			// leaves, the tower row is printed again in its other cell form.
			var output = Start(1, "tap -25 43", "show", "tap -50 -173", "show");

			Play.InOrder(output, "> tap -25 43", "Stamp: Learned Bonus!", "> show", "3: Increased Defense",
				"   217                         ~.      ~.       #      ~.       .      ~.",
				"    43          3       .       .       .      @T       .       .       2       .       :",
				"  -173                      C      ~.      ~1       S      ~.       .      ~.",
				"> show", "    43         ~3      ~.      ~.      ~.       T      ~.      ~.      ~2      ~.      ~:");
		}

		[Fact]
		public void TheSettlementCraftsEssenceAndItemsAndRefusesWhatCannotBePaid()
		{
			// Three taps gather 5 materials before the settlement opens. Acid costs 2, leaving 3
			// and making Damage Item affordable; Strong Poison at 5 is then refused with "You
			// can't afford to craft that!".
			var output = Start(1, "tap -50 87", "tap 0 87", "tap 0 -173", "show", "click Craft Essence", "click Acid (2", "click Craft Items", "click Damage Item",
				"click Craft Essence", "show", "click Strong Poison", "show", "click OK", "click Close", "show");

			Play.InOrder(output, "Stamp: +3 materials!", "Stamp: +2 materials!", "> show", "Materials:  5", "Settlement", "[Craft Essence]", "[Craft Items]", "[Close]",
				"> show", "Essence: Acid  Item 1: Damage", "Materials:  2", "Craft Essence", "[Explosive (2 materials)]", "[Poison (2 materials)]",
				"[Acid (2 materials)]", "[Strong Explosive (5 materials)]", "[Strong Poison (5 materials)]", "[Strong Acid (5 materials)]", "[Back]",
				"> show", "You can't afford to craft that!", "[OK]", "> click Close", "GotoCoords: Move Beast", "> show", "Essence: Acid", "Materials:  2");
		}

		[Fact]
		public void AMoveTellsOfLeavingTheCellOnce()
		{
			// -1 means the handler is not attached yet. The first callback attaches it once, and a
			// single tap must then count exactly one leave.
			var left = -1;
			var script = new Queue<string>(Opening.Append("tap -50 -173"));
			Play.Run("region --seed 1", () =>
			{
				if (left < 0)
				{
					left = 0;
					RegionViewController.I.onAvatarLeaveCell += () => left++;
				}
				return script.Count > 0 ? script.Dequeue() : null;
			});

			Assert.Equal(1, left);
		}

		[Fact]
		public void ADialogOpenedByAnOptionClosesBackToTheDialogBeneath()
		{
			var closed = new List<string>();
			// The two dialogs are built and opened on the first call, before any command is sent.
			var script = new Queue<string>(new[] { "click Open Inner", "click Close Inner", "show", "click Close Outer", "show" });
			var output = Play.Run("region --seed 1", () =>
			{
				if (script.Count == 5)
				{
					var choices = RegionViewController.I.choice;
					var inner = new RegionChoice("Inner");
					inner.AddOption("Close Inner", () => Promise.Resolved());
					var outer = new RegionChoice("Outer");
					// Open Inner resolves only after the inner dialog closes, so its Then runs
					// before the outer dialog's own Then; closed must read inner, then outer.
					outer.AddOption("Open Inner", () => choices.ResolveChoice(inner).Then(() => closed.Add("inner")), false);
					outer.AddOption("Close Outer", () => Promise.Resolved());
					choices.ResolveChoice(outer).Then(() => closed.Add("outer"));
				}
				return script.Count > 0 ? script.Dequeue() : null;
			});

			// After Close Inner the outer dialog is shown again. Closing Outer returns to the
			// equipment question that was open beneath it.
			Play.InOrder(output, "> click Close Inner", "> show", "Outer", "[Open Inner]", "[Close Outer]", "> click Close Outer", "> show",
				"What kind of equipment do you bring with you?", "[Heavy damage equipment]");
			Assert.Equal(new[] { "inner", "outer" }, closed);
		}

		[Fact]
		public void StandingNextToTheBeastGivesReconOfItsStatsAndModifiers()
		{
			// The cell next to the beast at seed 1 gives one recon point, revealing level, aggro,
			// strength, defense and a weakness, while other fields stay hidden.
			var output = Start(1, "tap 200 0", "show");

			Play.InOrder(output, "> tap 200 0", "GotoCoords: Gain Recon", "Stamp: Learned Weakness!", "> show", "Recon:  1/3", "Rigged Boar", "Unknown", "Level:  3", "Aggro:  6",
				"Strength:  0", "Defense:  0", "Weak vs Burn", "???");
		}

		[Fact]
		public void ScoutClimberAndForagerDoTheirWorkOrRefuseAWrongCell()
		{
			// Three companions are taken. Each is sent once to a cell it accepts, and the Climber
			// is also sent once to a wrong one, which shows an error with OK. After the last job
			// every companion is listed as disabled.
			var output = Play.Region(1, "click Heavy damage equipment", "click Scout", "click Climber", "click Forager", "click Scout", "tap -100 87", "show", "tap 50 0",
				"click Climber", "tap -50 -173", "show", "click OK", "click Climber", "tap -100 87", "click Forager", "tap -100 87", "tap 0 87", "show");

			// After Scout is chosen, the tap prints nothing and show still displays the scout
			// prompt with Cancel, so the job has not started yet.
			Play.InOrder(output, "> click Scout\n> tap -100 87\n> show", "Scout  Send the scout to look around a cell.", "[Cancel]",
				"> tap 50 0", "Stamp: Learned Bonus!", "> tap -50 -173", "Companion: Error", "Climber must be sent to a high up location!", "[OK]",
				"> tap -100 87", "Stamp: Learned Bonus!", "> tap -100 87\n> tap 0 87", "Stamp: +5 materials!", "> show", "Materials:  5",
				"2: Increased Strength  3: ???  4: Increased Speed", "[Scout] (disabled)", "[Climber] (disabled)", "[Forager] (disabled)",
				"    87              .       .       #       .       .       .       .       .       .",
				"     0     ~.      ~.       C      ~.       .       .       C       .      ~.      ~.      ~.");
		}

		[Fact]
		public void CourierMailCarrierAndPerfumerDoTheirWorkOrRefuseAWrongCell()
		{
			// Courier and Perfumer are each first sent to a wrong cell, then to a right one. Mail
			// Carrier opens a shop that swaps the base equipment to Burn.
			var output = Play.Region(1, "click Heavy damage equipment", "click Courier", "click Mail Carrier", "click Perfumer", "click Courier", "tap 50 -173", "show",
				"click OK", "click Courier", "tap 0 -173", "show", "click Close", "click Mail Carrier", "show", "click Burn Equipment", "click Perfumer", "tap 150 0",
				"show", "click OK", "click Perfumer", "tap 50 -173", "show");

			Play.InOrder(output, "Courier must be sent to the settlement!", "> click OK", "> tap 0 -173", "Courier: Open shop", "> show", "Settlement", "[Craft Essence]",
				"[Courier] (disabled)", "> click Mail Carrier", "Mail Carrier: Shop", "> show", "Replace base equipment", "[Damage Equipment]", "[Burn Equipment]",
				"[Anger Equipment]", "[Cancel]", "> tap 150 0", "> show", "Base: Burn", "Perfumer must be sent to a visible location!", "[Mail Carrier] (disabled)",
				"> tap 50 -173\n> show", "[Perfumer] (disabled)", "  -173                     ~.      ~.       1      @S       L      ~.      ~.");
		}

		[Fact]
		public void CancelKeepsACompanionAndMinerAndResearcherWorkOnlyOnWhatWasSeen()
		{
			// Cancel leaves Scout available. Miner is refused until Scout has revealed the crystal
			// at 50 0, and Researcher is refused on an empty cell but works on the beast's cell.
			var output = Play.Region(1, "click Heavy damage equipment", "click Scout", "click Miner", "click Researcher", "click Scout", "click Cancel", "show",
				"tap -50 -173", "click Miner", "tap 50 0", "show", "click OK", "click Scout", "tap 50 0", "click Miner", "tap 50 0", "click Researcher",
				"tap -50 -173", "show", "click OK", "tap 200 0", "click Researcher", "tap 225 43", "show");

			Play.InOrder(output, "> click Cancel\n> show", "Companions:\n        [Scout]\n", "> tap -50 -173", "Stamp: +1 materials!",
				"> tap 50 0", "Companion: Error", "Miner must be sent to a known crystal location!", "> tap 50 0", "Stamp: Learned Bonus!",
				"> tap 50 0", "Stamp: Crystal destroyed!", "> tap -50 -173", "> show", "2: Destroyed!", "Researcher must be sent to something to research!",
				"> tap 225 43", "Stamp: Learned Weakness!", "> show", "Weak vs Burn", "[Scout] (disabled)", "[Miner] (disabled)", "[Researcher] (disabled)");
		}

		[Fact]
		public void TheBeastEatsTheNearestCrystalGrowsAndLeavesTracks()
		{
			// Each tap lets the beast act. Eating a crystal raises Crystals Eaten from 0/4 to 1/4
			// and Strength from 0 to 3, and marks bonus 1 with an asterisk.
			var output = Start(1, "tap 200 0", "show", "tap 200 0", "show");

			Play.InOrder(output, "> show", "Crystals Eaten:  0/4", "Strength:  0", "> tap 200 0", "BeastDefinition: Move to crystal", "Shake: Crystal Shake", "> show",
				"Crystals Eaten:  1/4", "Strength:  3", "1: ???*", "    43         ~.      ~.      ~.      ~.       T      ~.      ~.      ~.       .       :");
		}

		[Fact]
		public void TheBeastTakesALureWithoutGrowing()
		{
			// With seed 5 the beast goes to the lure rather than a crystal, so Crystals Eaten
			// stays 0/3.
			var output = Start(5, "tap 150 -173", "show", "tap 150 -173", "tap 150 -173", "tap 150 -173", "show");

			Play.InOrder(output, "> show", "  -130                 ~.      ~.      ~.      ~.       #      ~.       L       .",
				"> show", "Crystals Eaten:  0/3", "   -87             ~.      ~.      ~.      ~.      ~.       #       :      ~.       .",
				"  -130                 ~.      ~.      ~.      ~.       #      ~.       B       .");
		}

		[Fact]
		public void MeetingTheBeastPromptsAFightThatEndsTheRegionWithAScoreOrIsAvoided()
		{
			// Both runs meet the beast, from different cells. The first avoids the fight, and the
			// beast then goes on to a crystal; the second fights.
			var avoided = Start(1, "tap 200 87", "show", "click Avoid");
			var fought = Start(1, "tap 225 43", "show", "click Fight", "show");

			Play.InOrder(avoided, "GotoCoords: Move Beast", "BeastDefinition: Stepping on Avatar", "> show", "The Beast is distracted and does not see you.", "[Fight]",
				"[Avoid]", "> click Avoid", "BeastDefinition: Move to crystal", "Shake: Beast Step Shake");
			// The final score adds 2 for initiative and 4 for damage items, giving 6, and only
			// Restart is offered.
			Play.InOrder(fought, "GotoCoords: Activate Object", "> show", "You sneak up on the beast.", "[Fight]", "[Avoid]", "> click Fight", "> show",
				"You fight the beast! You take the initiative! +2 You do damage with your damage items! +4 FINAL SCORE: 6", "[Restart]");
		}

		[Fact]
		public void TheBeastReachingTheSettlementDestroysItAndRestartLoadsTheSceneAnew()
		{
			// Fourteen waits let the beast eat all four crystals and reach the settlement. After
			// Restart the counter is back at 0/4.
			var output = Start(1, Enumerable.Repeat("tap 50 -173", 14).Concat(new[] { "show", "click Restart", "show" }).ToArray());

			Play.InOrder(output, "BeastDefinition: Move to settlement", "> show", "Crystals Eaten:  4/4",
				"The beast has destroyed the settlement. You lose.", "[Restart]", "> click Restart", "Start: Pick Equipment", "> show", "Crystals Eaten:  0/4",
				"[Heavy damage equipment]");
		}

		[Fact]
		public void GeneratedRegionsKeepCountsAndDistancesAndLetTheSettlementReachEveryOpenCell()
		{
			// Opening a region makes the controller's generator available. Generate is then rerun
			// for seeds 1 to 20, reseeding Unity's Random each time so every run can be
			// reproduced.
			Play.Region(1);
			var generator = RegionViewController.I.generator;
			for (var seed = 1; seed <= 20; seed++)
			{
				UnityEngine.Random.InitState(seed);
				var region = generator.Generate();
				foreach (var entry in generator.objects)
				{
					var objects = region.GetAllObjectsOfType(entry.objectDef);
					// The count must fall in minCount..maxCount-1, or be exactly minCount when
					// that upper end is lower. For example, min 2 and max 4 allow 2 or 3, while
					// min 3 and max 3 allow only 3.
					Assert.InRange(objects.Count, entry.minCount, Math.Max(entry.minCount, entry.maxCount - 1));
					foreach (var rule in entry.objectDef.relationships)
					{
						// No object of the rule's other type may lie closer than minDist. When
						// both types are the same, an object is not compared with itself.
						Assert.All(objects, o => Assert.DoesNotContain(region.GetAllObjectsOfType(rule.otherObject), other => other != o && region.GetDistance(o.coords, other.coords) < rule.minDist));
					}
				}
				// Exactly one settlement must exist; Single throws otherwise.
				var settlement = region.GetCell(region.GetAllObjectsOfType(generator.settlementDef).Single().coords);
				// Breadth-first flood from the settlement over cells that hold no path-blocking
				// object. reached.Add returns false for cells already seen, which both filters
				// them out and marks new ones.
				var reached = new HashSet<RegionCell> { settlement };
				var frontier = new Queue<RegionCell>(reached);
				while (frontier.Count > 0)
				{
					foreach (var next in frontier.Dequeue().neighbors.Where(n => (n.regionObject == null || !n.regionObject.definition.blocksPath) && reached.Add(n)))
					{
						frontier.Enqueue(next);
					}
				}
				// Every open cell of the region must have been reached from the settlement.
				Assert.Equal(region.allCells.Count(c => c.regionObject == null || !c.regionObject.definition.blocksPath), reached.Count);
			}
		}

		[Fact]
		public void PathsAreShortestGoAroundWallsAndAvoidWhatTheyAreTold()
		{
			var wall = Definition<ObstacleDefinition>("Obstacle", true);
			var lure = Definition<LureDefinition>("Lure", false);
			// Three walls and a lure on a fresh grid; all the coordinates sum to zero.
			var region = new Region(3);
			foreach (var coords in new[] { new Vector3(-1, 2, -1), new Vector3(0, 0, 0), new Vector3(0, 1, -1) })
			{
				region.SpawnObject(wall, coords);
			}
			region.SpawnObject(lure, new Vector3(1, -1, 0));
			var from = region.GetCell(new Vector3(-1, 0, 1));
			var to = region.GetCell(new Vector3(1, 1, -2));

			var path = region.GetPath(from, to);
			var detour = region.GetPath(from, to, lure);

			// Paths include both end cells, so 5 cells are 4 steps and 7 cells are 6. Avoiding the
			// lure costs two more steps.
			Assert.Equal(5, path.Count);
			Assert.Equal(7, detour.Count);
			foreach (var p in new[] { path, detour })
			{
				Assert.Equal(from, p[0]);
				Assert.Equal(to, p[p.Count - 1]);
				// Each consecutive pair of cells must be neighbours, so the path never jumps.
				Assert.All(p.Zip(p.Skip(1)), step => Assert.Contains(step.Second, step.First.neighbors));
				// No path crosses a wall; the plain path may cross the lure, but the detour
				// touches no object at all.
				Assert.All(p, c => Assert.True(c.regionObject == null || c.regionObject.definition == lure));
			}
			Assert.DoesNotContain(detour, c => c.regionObject != null);
			// A wall as target gives null, and so does a lure as target when lures are avoided.
			Assert.Null(region.GetPath(from, region.GetCell(new Vector3(0, 0, 0))));
			Assert.Null(region.GetPath(from, region.GetCell(new Vector3(1, -1, 0)), lure));
		}

		[Fact]
		public void EssenceCostsTwoOrFiveItemsOneForDamageAndTwoOtherwise()
		{
			var paid = new List<string>();
			RegionStats Stats() => RegionViewController.I.region.stats;
			// Give sets materials to an exact amount between commands, and note records materials,
			// essence with strength, and the item slots.
			Action Give(int materials) => () => Stats().food.SetAmount(materials);
			Action note = () => paid.Add($"{Stats().food.amount} {Stats().essence}{Stats().essenceStrength} {string.Join(",", Stats().items)}");
			// Trace: 5 minus Acid's 2 leaves 3, and Strong Poison is refused. A new 5 pays for
			// Strong Poison, leaving 0. With 1, Stun Item is refused while Damage Item costs 1.
			// With 4, Anger and Weaken take 2 each, and a fourth item is refused.
			var script = new Queue<object>(new object[] { Opening[0], Opening[1], "tap 50 -173", Give(5), "tap 0 -173",
				"click Craft Essence", "click Acid (2", note, "click Craft Essence", "click Strong Poison", "click OK", note, Give(5), "click Craft Essence",
				"click Strong Poison", note, Give(1), "click Craft Items", "click Stun Item", "click OK", note, "click Craft Items", "click Damage Item", note, Give(4),
				"click Craft Items", "click Anger Item", "click Craft Items", "click Weaken Item", "click Craft Items", "show", "click Back", note, "click Close" });
			var output = Play.Run("region --seed 1", () =>
			{
				// Action entries run in place, all in a row, before the next string command is
				// handed out, so state is changed and read at exact points in the script.
				while (script.Count > 0 && script.Peek() is Action action)
				{
					script.Dequeue();
					action();
				}
				return script.Count > 0 ? (string)script.Dequeue() : null;
			});

			Assert.Equal(new[] { "3 Acid1 None,None,None", "3 Acid1 None,None,None", "0 Poison2 None,None,None", "1 Poison2 None,None,None", "0 Poison2 Damage,None,None",
				"0 Poison2 Damage,Anger,Weaken" }, paid);
			Play.InOrder(output, "> click Weaken Item", "> click Craft Items", "You cannot carry more items!");
		}

		[Fact]
		public void TheBeastStepsTowardTheNearestCrystalOrLureAroundTheSettlementElseTowardTheSettlement()
		{
			// A region is opened only to obtain the beast definition with its linked settlement,
			// crystal and lure definitions.
			Play.Region(1, Opening);
			var beastDef = (BeastDefinition)RegionViewController.I.beastDef;
			// Each call builds a fresh grid with the beast at the origin plus the given objects.
			// It then lets the beast move once and resolves the global reaction tree so the queued
			// move completes.
			Beast Step(params (RegionObjectDefinition def, Vector3 at)[] objects)
			{
				// Crystal and buff stats are set on every grid before the beast is spawned.
				var region = new Region(3);
				region.stats.crystals = new BeastBreaker.Resources.Resource(0, 1);
				region.stats.beastBuffs = new[] { new RegionStats.BeastBuff { type = RegionStats.BeastBuffType.Strength } };
				region.SpawnObject(beastDef, Vector3.zero);
				foreach (var (def, at) in objects)
				{
					region.SpawnObject(def, at);
				}
				var beast = (Beast)region.GetCell(Vector3.zero).regionObject;
				beast.PostAvatarMove(region);
				ReactionTree.I.Resolve();
				return beast;
			}
			// The shared settlement sits at (0, 3, -3), away from the origin.
			var settlement = (beastDef.settlementDef, new Vector3(0, 3, -3));

			// The four cases are a lure nearer than a crystal, nothing but the settlement, a
			// crystal behind a settlement next to the beast, and a crystal right next to the
			// beast.
			var toLure = Step(settlement, (beastDef.crystalDef, new Vector3(3, -3, 0)), (beastDef.lureDef, new Vector3(-2, 0, 2)));
			var toSettlement = Step(settlement);
			var around = Step((beastDef.settlementDef, new Vector3(1, -1, 0)), (beastDef.crystalDef, new Vector3(2, -2, 0)));
			var toCrystal = Step(settlement, (beastDef.crystalDef, new Vector3(1, 0, -1)), (beastDef.lureDef, new Vector3(-2, 0, 2)));

			// Distances are measured on a separate empty grid of the same size, so no object on it
			// can affect them.
			var grid = new Region(3);
			Assert.Equal(1, grid.GetDistance(toLure.coords, new Vector3(-2, 0, 2)));
			Assert.Equal(2, grid.GetDistance(toSettlement.coords, new Vector3(0, 3, -3)));
			// The beast that has to go around ends one cell from where it started and two from the
			// crystal, since it steps beside the settlement rather than onto it.
			Assert.Equal(1, grid.GetDistance(around.coords, Vector3.zero));
			Assert.Equal(2, grid.GetDistance(around.coords, new Vector3(2, -2, 0)));
			Assert.Equal(new Vector3(1, 0, -1), toCrystal.coords);
		}
	}
}
