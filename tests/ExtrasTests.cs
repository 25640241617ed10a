/*
 * Checks fight-screen features outside the combat rules: hover details and link popups, reused
 * status icons, pattern previews, entity menu items, mesh colours, edit-mode property blocks, the
 * two-bone arm and controller switching. Tests run Play.Fight or Play.Run with scripted commands,
 * and Shows cuts the output into the listings printed by each show command.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
	public class ExtrasTests
	{
		static readonly string[] patterns = { "Single Pattern", "Grid Pattern", "Hex Pattern", "Circles Pattern", "Penrose Pattern" };

		/// <summary>
		/// Splitting on "\n&gt; " starts each piece at a command's echo: "...\n&gt; show
		/// Arm\nShoulder" yields "show Arm\nShoulder", which is kept.
		/// </summary>
		static List<string> Shows(string output)
		{
			return output.Split("\n> ").Where(s => s.StartsWith("show")).ToList();
		}

		[Fact]
		public void HoverOpensAbilityAndStatusDetailsALinkOpensItsPopupAndLeavingClosesThem()
		{
			var output = Play.Fight("--seed 2", "click Sword", "hover Basic Strike", "show", "hover Adrenaline", "hover Gain 3 Adrenaline.",
				"link StatusEffects/Adrenaline", "show", "link", "unhover", "show", "hover Side Step", "hover A short move", "link PlayerAbilities/Basic Strike", "show",
				"unhover", "click Basic Strike", "aim 0 0", "fire", "click Adrenaline", "fire",
				"hover Adrenaline", "show", "unhover", "show");
			// shows[0] to shows[5] follow the six show commands in order.
			var shows = Shows(output);

			Play.InOrder(shows[0], "[End Turn]", "Basic Strike", "Gain 1 charge for each object hit.", "Move  Deal 1 damage on each hit.", "World:");
			Play.InOrder(shows[1], "[End Turn]", "Adrenaline", "Gain 3 Adrenaline.", "Adrenaline  Your next move goes", "World:");
			// After the link is closed and the hover is left, neither the popup text nor the
			// status detail remains.
			Assert.DoesNotContain("Gain 3 Adrenaline.", shows[2]);
			Assert.DoesNotContain("Your next move", shows[2]);
			Play.InOrder(shows[3], "[End Turn]", "Side Step", "unlike Basic Strike.", "Basic Strike", "Gain 1 charge for each object hit.", "World:");
			Play.InOrder(output, "> fire", "Adrenaline Ability: Apply Status");
			Play.InOrder(shows[4], "[End Turn]", "Adrenaline  Your next move goes 3 steps further.", "World:");
			Assert.DoesNotContain("Your next move", shows[5]);
		}

		[Fact]
		public void AStatusIconLostWhileHoveredAndReusedForAnotherEffectShowsThatEffectOnHover()
		{
			var lines = new[] { "click Sword", "click Scalestorm", "aim 0 0", "fire", "hover Strength", "click End Turn", "click End Turn",
				"click Adrenaline", "aim 0 0", "fire", "hover Adrenaline", "show" };
			var step = 0;
			var output = Play.Run("fight --seed 9", () =>
			{
				// step is the index of the next line, so charge is set to 10 just before "click
				// Scalestorm" and "click Adrenaline" are sent.
				if (step == 1 || step == 7) BeastBreaker.FightManager.I.avatar.charge.SetAmount(10);
				return step < lines.Length ? lines[step++] : null;
			});

			Play.InOrder(output, "> click End Turn", "Strength: Lower Magnitude", "> click Adrenaline", "> show", "    Adrenaline  Your next move goes 3 steps further.", "World:");
		}

		[Fact]
		public void ShowPreviewBuildsEachPatternsScalesWithMeshesAndColliders()
		{
			// Each pattern's preview is built once and Grid's a second time, then every pattern is
			// shown.
			var output = Play.Fight("--seed 1", patterns.Select(p => "menu " + p + " / Show Preview").Append("menu Grid Pattern / Show Preview")
				.Concat(patterns.Select(p => "show " + p)).ToArray());
			var shows = Shows(output);

			// The counts of Scale [n] lines per pattern are Single 1, Grid 25, Hex 35, Circles 24
			// and Penrose 42.
			Assert.Equal(new[] { 1, 25, 35, 24, 42 }, shows.Select(s => Regex.Matches(s, @"Scale \[\d+\]").Count));
			// Every listing holds exactly one Mesh Preview, so building Grid's preview again does
			// not add a second one.
			Assert.All(shows, s => Assert.Single(Regex.Matches(s, "Mesh Preview")));
			Play.InOrder(shows[0], "Scale [0]  collider 16 points (-252, -252) to (252, 252)", "InnerScale  mesh 8 vertices", "OuterScale  mesh 16 vertices");
			Play.InOrder(shows[1], "Scale [7] at (183, 183)  collider 9 points (148, 148) to (252, 252)", "InnerScale  mesh 3 vertices");
			Play.InOrder(shows[4], "Scale [0] at (", "InnerScale  mesh 4 vertices");
		}

		[Fact]
		public void EntityMenuItemsDamageAndKillTheBeastsParts()
		{
			var output = Play.Fight("--seed 2", "click Sword", "menu Scale 2 / Damage", "menu Organ / Damage", "show", "menu Core / Die");

			Play.InOrder(output, "> show", "Core at (0, 0)  health 3", "Scale 2 at (0, 260)  destroyed", "Organ at (450, 0)  health 1",
				"> menu Core / Die", "Queued End Fight Reaction: BeastDefeated", "Phase: END");
		}

		[Fact]
		public void RefreshMeshesColoursEachCornerOfTheColourMesh()
		{
			var output = Play.Fight("--seed 1", "show Color Panel", "menu Color Panel / Refresh Meshes", "show Color Panel");
			var shows = Shows(output);

			Assert.DoesNotContain("colours", shows[0]);
			// Before the refresh no colours are listed; after it, each of the mesh's four corners
			// carries its own colour.
			Assert.Contains("colours (-100, -100) #0000FF (100, -100) #FFFFFF (100, 100) #00FF00 (-100, 100) #FF0000", shows[1]);
		}

		[Fact]
		public void EditModeComponentsFillTheirPropertyBlocksAndSnapNothingInPlay()
		{
			var output = Play.Fight("--seed 1", "show Glass Tile", "show Backdrop", "show Grid Pattern");

			Play.InOrder(output, "Glass Tile at (-1000, -3000)  collider 6 points (-100, -87) to (100, 87)",
				"Inner  mesh 6 vertices  block SpriteRotation 45, SpriteTiling (-0.5, 0.5, 0, 0), SpriteOffset (0.25, 0, 0, 0), GlossTilt 3, ColorTilt ",
				"Backdrop at (0, -3000)  mesh 4 vertices  block Sprite Stone, SpriteRotation 0, SpriteTiling (0.5, -0.75, 0, 0), SpriteOffset (0, 0, 0, 0)",
				"Soft Outline  collider 4 points (-250, -250) to (250, 250)");
		}

		[Fact]
		public void MovingTheTargetTurnsTheArmToItFlipBendsTheOtherWayAndATargetOutOfReachStraightensIt()
		{
			var output = Play.Fight("--seed 1", "show Arm", "move Arm Target 100 100", "move Flipped Arm Target 100 100", "show Arm", "show Flipped Arm",
				"move Arm Target 400 300", "show Arm");
			var shows = Shows(output);

			// Before any move the arm lies straight along x with segments of 100: elbow at (100,
			// 0), hand at (200, 0).
			Play.InOrder(shows[0], "Elbow at (100, 0)\n", "Hand at (200, 0)\n", "Arm Target at (200, 0)");
			// For a target at (100, 100) the shoulder stays put and the elbow turns 90°. The
			// flipped arm bends the other way and turns its shoulder instead.
			Play.InOrder(shows[1], "Shoulder\n", "Elbow at (100, 0)  turned 90°", "Hand at (100, 100)\n", "Arm Target at (100, 100)");
			Play.InOrder(shows[2], "Shoulder  turned 90°", "Elbow at (0, 100)\n", "Hand at (100, 100)\n", "Flipped Arm Target at (100, 100)");
			// The target (400, 300) lies 500 away, beyond the reach of 200, so the arm points
			// straight at it: atan2(300, 400) is about 37°, which puts the elbow at (80, 60) and
			// the hand at (160, 120).
			Play.InOrder(shows[3], "Shoulder  turned 37°", "Elbow at (80, 60)  turned 37°", "Hand at (160, 120)\n", "Arm Target at (400, 300)");
		}

		[Fact]
		public void ControllerChangesAreLoggedAndSwitchTheCursor()
		{
			var output = Play.Fight("--seed 1", "aim 100 100", "connect Pad", "action 0 Pad", "disconnect Pad", "aim 0 0");

			// A pad action makes the pad active and hides the cursor. After the pad disconnects,
			// aiming makes the mouse active again and shows the cursor.
			Play.InOrder(output, "> aim 100 100", "New active controller: Mouse", "Cursor shown", "> action 0 Pad", "New active controller: Pad [", "Cursor hidden",
				"> disconnect Pad", "Controller disconnected.", "> aim 0 0", "New active controller: Mouse", "Cursor shown");
		}
	}
}
