/*
 * Drives scripted fights with a fixed seed and checks what each weapon does. Every test gives
 * Play.Fight or Play.Run a list of commands: click, aim, fire, show and action. Play.InOrder then
 * looks for text fragments in the printed output in the order given. Play.Between cuts out a
 * stretch of that output so a test can show that no projectile moved in it. The last test skips
 * the command list: it builds colliders by hand and steps the engine with Engine.Frame to check
 * when an area of effect adds and removes entities.
 */
using System.Collections.Generic;
using System.Linq;
using BeastBreaker;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class WeaponTests
	{
		/// <summary>
		/// Charge starts at 20 and Super Throw costs 25, so Super Throw is listed as dimmed. The
		/// first fire after it must move nothing.
		/// </summary>
		[Fact]
		public void DaggersAreThrownStickInTheBeastAndComeBackOnTheAvatarsPath()
		{
			var output = Play.Fight("--seed 1", "click Daggers", "click Super Throw", "show", "aim 0 0", "fire",
				"click Charge Throw", "aim 0 0", "fire", "click Shuriken", "aim 0 0", "fire", "show", "click Shiv", "aim 900 500", "fire", "show",
				"click End Turn", "click Super Throw", "aim 0 0", "fire", "show", "action 14");

			// After the Shiv, the expected dagger counts are x3 and x4, and charge is full at
			// 50/50. After the next turn's Super Throw, charge drops to 25/50 and Shuriken shows
			// x0 again.
			Play.InOrder(output, "Charge  20/50", "[Dagger Super Throw | R | Cost 25 | 10 steps | dimmed | x1]", "> click Charge Throw",
				"BasicStrike: Gain Charge", "Dagger(Clone) bounces off Organ", "> click Shuriken", "Dagger(Clone) step 1 at (1000, 0)", "Hit entity",
				"Charge  11/50", "[Dagger Charge Throw | W | 6 steps | x2]", "[Dagger Shuriken | E | Cost 10 | 3 steps | dimmed | x0]", "Organ at (450, 0)  destroyed",
				"> click Shiv", "Charge  50/50", "[Dagger Charge Throw | W | 6 steps | x3]", "[Dagger Shuriken | E | Cost 10 | 3 steps | x4]",
				"> click End Turn", "Phase: Resolve Beast Attack", "Phase: Resolve Avatar Turn", "> fire", "Dagger(Clone) bounces off Scale 1",
				"Charge  25/50", "x0]", "Scale 1 at (225, 130)  destroyed", "> action 14", "Phase: Resolve Beast Attack", "Phase: Resolve Avatar Turn");
			// No "(Clone) step" line may appear between the Super Throw click and the Charge Throw
			// click, so the dimmed ability fired nothing.
			Assert.DoesNotContain("(Clone) step", Play.Between(output, "> click Super Throw", "> click Charge Throw"));
		}

		[Fact]
		public void WarhammerChargesSlamsWithItsComboShattersLaunchesAndSpins()
		{
			// The first Shatter is aimed and fired before any charge has been gained. The later
			// Slam is fired twice in a row.
			var output = Play.Fight("--seed 1", "click Warhammer", "click Shatter", "aim 0 0", "fire", "click Basic Charge", "aim 0 0", "fire", "show",
				"click Bounce", "aim 0 -300", "fire", "click End Turn", "click Slam", "aim 0 0", "fire", "aim 0 0", "fire", "show", "action 14",
				"click Launch", "aim 0 200", "fire", "click Shatter", "aim 0 0", "fire", "show", "click Spin Move", "aim 0 0", "fire", "show");

			// Slam's first fire logs Freeze, and its second fire logs the step and then Damage.
			// The last Spin Move ends the fight with BeastDefeated and the win message.
			Play.InOrder(output, "> click Basic Charge", "Avatar(Clone) step 1 at (800, 0)", "BasicStrike: Gain Charge", "Avatar(Clone) bounces off Organ",
				"Charge  4/50", "Actions  2", "Combo 1]", "Organ at (450, 0)  health 1", "> click Bounce", "Avatar(Clone) bounces off Organ",
				"> click End Turn", "Phase: Resolve Avatar Turn", "> click Slam", "> fire", "HammerBasicShatterDefinition: Freeze", "> fire",
				"Avatar(Clone) bounces off Scale 6", "Avatar(Clone) step 5", "HammerBasicShatterDefinition: Damage",
				"[Hammer Basic Slam | Q | 5 steps | Combo 2]", "Scale 1 at (225, 130)  destroyed", "Scale 6 at (225, -130)  destroyed", "Organ at (450, 0)  destroyed",
				"> action 14", "Phase: Resolve Avatar Turn", "> click Launch", "bounces off Scale 2", "bounces off Scale 6", "Found adjacentTiles",
				"> click Shatter", "Avatar(Clone) bounces off Core", "Found adjacentTiles: 6", "HammerBasicShatterDefinition: Damage", "Avatar(Clone) step 1",
				"Charge  1/50", "Core at (0, 0)  health 1", "> click Spin Move", "Queued End Fight Reaction: BeastDefeated", "You win!");
			// The stretch from the opening Shatter up to the Basic Charge click must hold no step
			// lines.
			Assert.DoesNotContain("(Clone) step", Play.Between(output, "> click Shatter", "> click Basic Charge"));
		}

		[Fact]
		public void SpellbookCastsEachSpellOfItsPairsAndShufflesThem()
		{
			// Shuffle is aimed at (900, 300) or (900, 0), away from the beast at the origin. The
			// Avatar moves two steps for it.
			var output = Play.Fight("--seed 1", "click Spellbook", "show", "click Death Tri", "aim 0 0", "fire", "click Slambolt", "aim 0 400", "fire",
				"click Shuffle", "aim 900 300", "fire", "click Fireball", "aim 0 0", "fire", "click Mini Missile", "aim 0 0", "fire", "click Shuffle", "aim 900 0", "fire",
				"click Slambolt", "aim 0 0", "fire", "show", "click End Turn", "click Shuffle", "aim 900 300", "fire", "click Sixstrike", "aim 826 133", "fire",
				"click Shadowstep", "aim 0 0", "fire", "click Run", "aim 0 0", "fire", "action 14");

			// The first show lists each spell's key, cost and step count. Death Tri's arrow
			// bounces off organs at (550, 128) and (550, -128).
			Play.InOrder(output, "[Spellbook Run | Q | 5 steps]", "[Spellbook Shuffle | W | Cost 5 | 2 steps]", "[Spellbook Death Tri | E | Cost 15 | 6 steps]",
				"[Spellbook Slambolt | R | Cost 10 | 12 steps]", "> click Death Tri", "Arrow(Clone) bounces off Organ at (550, 128)",
				"Arrow(Clone) bounces off Organ at (550, -128)", "Arrow(Clone) step 6", "Shake: Spell Hit Shake", "> click Slambolt", "Arrow(Clone) step 6",
				"Arrow(Clone) bounces off Scale 1", "> click Shuffle", "Avatar(Clone) step 2", "> click Fireball", "Shake: Spell Hit Shake", "Arrow(Clone) bounces off Organ",
				"> click Mini Missile", "Avatar: Take Damage", "Arrow(Clone) bounces off Core", "> click Slambolt", "> show", "Health  2/3", "Charge  0/50",
				"[Spellbook Slambolt | R | Cost 10 | 12 steps | dimmed]", "Core at (0, 0)  health 2", "Scale 1 at (225, 130)  destroyed",
				"Scale 6 at (225, -130)  destroyed", "Organ at (450, 0)  destroyed", "> click End Turn", "Phase: Resolve Avatar Turn",
				"> click Sixstrike", "Arrow(Clone) bounces off Scale 1", "> click Shadowstep", "Avatar(Clone) pierces Core", "Avatar(Clone) step 8",
				"> click Run", "Avatar(Clone) bounces off Core", "> action 14", "Phase: Resolve Beast Attack", "Phase: Resolve Avatar Turn");
			// The search starts at "click Slambolt" followed by "aim 0 0". That pair only matches
			// the second Slambolt, since the first is aimed at (0, 400). With charge 0/50 that
			// cast is dimmed, so nothing may step before the next show.
			Assert.DoesNotContain("(Clone) step", Play.Between(output, "> click Slambolt\n> aim 0 0", "> show"));
		}

		/// <summary>
		/// Each row names a weapon and an ability to fire. The Sword rows pass a sword argument on
		/// the command line and pick their ability with an action number instead of a click.
		/// </summary>
		[Theory]
		[InlineData("", "click Daggers", "click Shiv")]
		[InlineData("", "click Warhammer", "click Slam")]
		[InlineData("", "click Spellbook", "click Run")]
		[InlineData("--sword 3", "click Sword", "action 10")]
		[InlineData("--sword 4", "click Sword", "action 10")]
		public void EndTurnClickedWhileAShotResolvesIsIgnored(string sword, string weapon, string select)
		{
			// The callback hands out these four commands one per call. It returns null once the
			// queue is empty.
			var lines = new Queue<string>(new[] { weapon, select, "aim 0 0", "fire" });
			var output = Play.Run("fight --seed 1 " + sword, () =>
			{
				var avatar = FightManager.I?.avatar;
				// The count is 1 only on the call that hands out "fire", so the handler is added
				// exactly once. On the projectile's first step it clicks the weapon's End Turn
				// button. dynamic is used because each weapon type has its own endTurnButton
				// field.
				if (lines.Count == 1) avatar.projectile.onTakeStep += (n, path) => { if (n == 1) ((dynamic)avatar.weapon).endTurnButton.onClick.Invoke(); };
				return lines.Count > 0 ? lines.Dequeue() : null;
			});

			// The shot must still reach step 2 after the mid-shot click.
			Play.InOrder(output, "> fire", "Avatar(Clone) step 2");
			// Nothing after the fire may show the beast attacking, so the End Turn click had no
			// effect.
			Assert.DoesNotContain("Beast Attack", output.Substring(output.IndexOf("> fire")));
		}

		[Fact]
		public void ComboGrowsOnTheFiredHammerAbilityAndDrainsFromTheOthers()
		{
			var output = Play.Fight("--seed 1", "click Warhammer", "click Basic Charge", "aim 900 -1000", "fire", "click Spin Move", "aim 900 1000", "fire", "show",
				"aim 1500 0", "fire", "show", "click Bounce", "aim 900 1000", "fire", "show");

			// Spin Move at Combo 1 takes 14 steps. Firing it again raises it to Combo 2 and 24
			// steps. Clicking Bounce shows Bounce at Combo 1 and Spin Move back at Combo 1 with 14
			// steps.
			Play.InOrder(output, "Charge  11/50", "[Hammer Basic Charge | W | 6 steps | Combo 0]", "[Hammer Spin Move | Cost 1 | 14 steps | Combo 1]",
				"bounces off a wall", "BasicStrike: Lose Charge", "Avatar(Clone) step 14", "Phase: Resolve Avatar Turn", "Charge  5/50",
				"[Hammer Spin Move | Cost 1 | 24 steps | Combo 2]", "> click Bounce", "[Hammer Basic Bounce | E | 7 steps | Combo 1]",
				"[Hammer Spin Move | Cost 1 | 14 steps | Combo 1]");
		}

		[Fact]
		public void ALyingDaggerIsPickedUpOnceWhenTheAvatarPassesWithinItsRange()
		{
			var output = Play.Fight("--seed 1", "click Daggers", "click Charge Throw", "aim 900 1000", "fire", "click Shiv", "aim 900 -1000", "fire",
				"aim 900 1000", "fire", "show", "aim 900 1000", "fire", "show", "aim 900 -1000", "fire", "show");

			// The thrown dagger stops at (900, 600). Passing at (900, -1) leaves charge at 20 and
			// the count at x2. Passing at (900, 400) picks the dagger up: charge becomes 30 and
			// the count x3. Passing at (900, 1) later changes neither.
			Play.InOrder(output, "Dagger(Clone) step 6 at (900, 600)", "Avatar(Clone) step 4 at (900, -400)", "Avatar(Clone) step 4 at (900, -1)",
				"Charge  20/50", "[Dagger Charge Throw | W | 6 steps | x2]", "Avatar(Clone) step 4 at (900, 400)",
				"Charge  30/50", "[Dagger Charge Throw | W | 6 steps | x3]", "Avatar(Clone) step 4 at (900, 1)", "Charge  30/50", "x3]");
		}

		[Fact]
		public void AnAreaCatchesOnceThePartsInsideItsShapeAndMaskAndLetsGoOfThoseThatLeave()
		{
			// Starts a seeded fight only to set up the scene. Its output is not checked.
			Play.Fight("--seed 1");
			// Builds a test entity on the given layer at (x, y), with a circle collider of radius
			// 40.
			Entity Part(string name, GameLayer layer, float x, float y)
			{
				var go = new GameObject(name) { layer = (int)layer };
				go.transform.position = new Vector2(x, y);
				go.AddComponent<CircleCollider2D>().radius = 40f;
				return go.AddComponent<Entity>();
			}
			// Turns the collider into a trigger and attaches an AreaOfEffect that only looks at
			// the BeastScale and BeastCore layers, so the Barrier should never be caught.
			AreaOfEffect Area(Collider2D collider)
			{
				collider.isTrigger = true;
				var aoe = collider.gameObject.AddComponent<AreaOfEffect>();
				aoe.collider = collider;
				aoe.layerMask = (1 << (int)GameLayer.BeastScale) | (1 << (int)GameLayer.BeastCore);
				return aoe;
			}
			// The circle has radius 100 and is centred at (5000, 5000).
			var circleObj = new GameObject("Circle");
			circleObj.transform.position = new Vector2(5000f, 5000f);
			var circle = circleObj.AddComponent<CircleCollider2D>();
			circle.radius = 100f;
			var round = Area(circle);
			var triangleObj = new GameObject("Triangle");
			var triangle = Area(triangleObj.AddComponent<PolygonCollider2D>());
			var tri = triangleObj.AddComponent<TrigonAreaOfEffect>();
			tri.polyCollider = (PolygonCollider2D)triangle.collider;
			tri.meshGenerator = triangleObj.AddComponent<MeshGenerator>();
			// The right-angle triangle has legs of 1000 starting at (-5000, -5000), so it holds
			// points whose x + y is below -9000. Core has a sum of -9400, so it is inside. Outside
			// Core has a sum of -8600, so it is outside.
			tri.SetPoints(new List<Vector3> { new Vector3(-5000f, -5000f), new Vector3(-4000f, -5000f), new Vector3(-5000f, -4000f) });
			// Scale's centre lies 80 from the circle's centre, so it overlaps. Far Scale lies 300
			// away, which is more than 100 + 40. Barrier overlaps the circle but is on a
			// masked-out layer.
			var scale = Part("Scale", GameLayer.BeastScale, 5080f, 5000f);
			Part("Far Scale", GameLayer.BeastScale, 5300f, 5000f);
			Part("Barrier", GameLayer.BeastBarrier, 5000f, 5050f);
			Part("Core", GameLayer.BeastCore, -4700f, -4700f);
			Part("Outside Core", GameLayer.BeastCore, -4300f, -4300f);
			var caught = new List<string>();
			var released = new List<string>();
			round.onAddEntities += entities => caught.AddRange(entities.Select(e => e.name));
			round.onRemoveEntities += entities => released.AddRange(entities.Select(e => e.name));
			// The triangle has no removal handler, so only the circle can report a release.
			triangle.onAddEntities += entities => caught.AddRange(entities.Select(e => e.name));

			// Two frames pass, yet each entity must be reported only once.
			Engine.Frame();
			Engine.Frame();
			// Moves Scale about 424 from the circle's centre, well outside it, so the next frame
			// should release it.
			scale.transform.position = new Vector2(5300f, 5300f);
			Engine.Frame();

			// Only Scale and then Core are caught, each once.
			Assert.Equal(new[] { "Scale", "Core" }, caught);
			Assert.Equal(new[] { "Scale" }, released);
		}
	}
}
