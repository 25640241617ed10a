/*
 * Lays out showcase objects for the fight scene under the given root, away from its origin. It
 * builds a row of five scale pattern generators and, above them, a row with a glass tile, a
 * textured backdrop and a colour panel. Two IK arms go to the right and a debug text goes up top.
 * Build calls the private helpers, which make objects through Kit and Square and only set fields,
 * so nothing is kept between calls and each call adds a fresh set. The mouse hook is a static on
 * DeviceManager, so a later build replaces it.
 */
using System;
using System.Collections.Generic;
using BeastBreaker;
using BeastBreaker.Animation;
using BeastBreaker.Beasts.ScalePattern;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Rendering;
using BeastBreaker.UI;
using TMPro;
using UnityEngine;

namespace Start
{
	/// <summary>
	/// What else the fight scene holds for the editor's part, the rig and the devices: the scale
	/// pattern generators (one per pattern, with a soft and a hard outline), a glass tile and a
	/// backdrop with their edit-mode components, a colour mesh, two two-bone arms (one flipped),
	/// the resolution hack and the debug text. They stand below and beside the arena.
	/// </summary>
	public static class FightExtras
	{
		public static void Build(GameObject root, GameObject canvas, Transform prefabs)
		{
			// The pattern row sits at y -4000, and each generator is placed by local x from -2000
			// to 2000 in steps of 1000, so they stand 1000 apart.
			var patterns = Kit.Obj("Scale Patterns", root);
			patterns.transform.position = new Vector3(0f, -4000f, 0f);
			Pattern(patterns, "Single Pattern", -2000f, g => g.enableSingle = true);
			Pattern(patterns, "Grid Pattern", -1000f, g => g.enableGrid = true);
			Pattern(patterns, "Hex Pattern", 0f, g => g.enableHex = true);
			Pattern(patterns, "Circles Pattern", 1000f, g => g.enableCircles = true);
			Pattern(patterns, "Penrose Pattern", 2000f, g => g.enablePenroseP3 = true);

			var tileObj = Kit.Obj("Glass Tile", root);
			tileObj.transform.position = new Vector3(-1000f, -3000f, 0f);
			// Radius and mortar size are set before the inner outline and the collider path are
			// read from the shape just below, so both are taken at this size.
			var shape = tileObj.AddComponent<TileShape_Polygon>();
			shape.radius = 100f;
			shape.mortarSize = 4f;
			var tile = tileObj.AddComponent<Tile>();
			tile.innerTile = BeastPrefabs.Mesh(Kit.Obj("Inner", tileObj), shape.GetInnerOutline());
			tileObj.AddComponent<PolygonCollider2D>().points = shape.GetLocalPath().ToArray();
			tile.orderInLayer = 3;
			tileObj.AddComponent<TileSetup>();
			tileObj.AddComponent<PolygonSnapper>().snapIncrement = 50;
			var uvTile = tileObj.AddComponent<UVMaterialTile>();
			uvTile.scale = 0.5f;
			uvTile.flipX = true;
			uvTile.rotation = 45f;
			uvTile.offset = new Vector2(0.25f, 0f);
			tileObj.AddComponent<GlassMaterial>();

			var backdrop = Kit.Obj("Backdrop", root);
			backdrop.transform.position = new Vector3(0f, -3000f, 0f);
			// Square(200f) gives a 400 by 400 quad centred on the object, and the colour panel
			// below is half that size.
			BeastPrefabs.Mesh(backdrop, Square(200f));
			var uv = backdrop.AddComponent<UVMaterial>();
			uv.uniformScale = false;
			uv.tiling = new Vector2(0.5f, -0.75f);
			uv.texture = new Texture2D { name = "Stone" };

			var panel = Kit.Obj("Color Panel", root);
			panel.transform.position = new Vector3(1000f, -3000f, 0f);
			BeastPrefabs.Mesh(panel, Square(100f));
			var colors = panel.AddComponent<ColorMesh>();
			colors.tlColor = Color.red;
			colors.trColor = Color.green;
			colors.blColor = Color.blue;
			colors.brColor = Color.white;

			Arm(root, "Arm", new Vector3(2500f, 500f, 0f), false);
			Arm(root, "Flipped Arm", new Vector3(2500f, -500f, 0f), true);

			Kit.Obj("Resolution", root).AddComponent<ResolutionHack>();
			var debug = Kit.Obj("Debug", root);
			debug.transform.position = new Vector3(0f, 2000f, 0f);
			var debugText = Kit.Obj("Text", debug).AddComponent<TextMeshPro>();
			debug.AddComponent<DebugUI>().textField = debugText;

			// Prints whether the cursor is visible, so each mouse change shows up in the console
			// transcript.
			DeviceManager.onChangeMouse = () => Console.WriteLine(Cursor.visible ? "Cursor shown" : "Cursor hidden");
		}

		static void Pattern(GameObject parent, string name, float x, Action<ScalePatternGenerator> enable)
		{
			var obj = Kit.Obj(name, parent);
			obj.transform.localPosition = new Vector3(x, 0f, 0f);
			var generator = obj.AddComponent<ScalePatternGenerator>();
			// Single is cleared before the callback so that only the flag the callback sets is
			// known to be on; for the Single Pattern entry the callback turns it back on.
			generator.enableSingle = false;
			enable(generator);
			generator.innerMaterial = new Material { name = "Scale Inner" };
			generator.outerMaterial = new Material { name = "Scale Outer" };
			var soft = Kit.Obj("Soft Outline", obj);
			generator.softOutline = soft.AddComponent<PolygonCollider2D>();
			generator.softOutline.points = Square(250f).ToArray();
			soft.AddComponent<PolygonSnapper>();
			generator.hardOutline = Kit.Obj("Hard Outline", obj).AddComponent<PolygonCollider2D>();
			// The hard outline is the 500 by 500 soft square with each corner cut 100 units along
			// both sides, giving eight points in counter-clockwise order.
			generator.hardOutline.points = new[]
			{
				new Vector2(-250f, -150f), new Vector2(-150f, -250f), new Vector2(150f, -250f), new Vector2(250f, -150f),
				new Vector2(250f, 150f), new Vector2(150f, 250f), new Vector2(-150f, 250f), new Vector2(-250f, 150f),
			};
		}

		static void Arm(GameObject root, string name, Vector3 at, bool flip)
		{
			var arm = Kit.Obj(name, root);
			arm.transform.position = at;
			arm.AddComponent<Animator>();
			arm.AddComponent<AnimationSetup>();
			var shoulder = Kit.Obj("Shoulder", arm);
			var elbow = Kit.Obj("Elbow", shoulder);
			// Each bone sits 100 units right of its parent, so the hand rests at x 200 in the
			// arm's space, where the target is placed; the chain starts fully stretched with the
			// target at its reach.
			elbow.transform.localPosition = new Vector3(100f, 0f, 0f);
			var hand = Kit.Obj("Hand", elbow);
			hand.transform.localPosition = new Vector3(100f, 0f, 0f);
			foreach (var bone in new[] { shoulder, elbow, hand })
			{
				bone.AddComponent<AnimationBone>();
			}
			var target = Kit.Obj(name + " Target", arm);
			target.transform.localPosition = new Vector3(200f, 0f, 0f);
			target.AddComponent<AnimationEffector>();
			var ik = Kit.Obj("IK", Kit.Obj("Rig", arm)).AddComponent<TwoBoneIKConstraint2D>();
			ik.data.root = shoulder.transform;
			ik.data.mid = elbow.transform;
			ik.data.tip = hand.transform;
			ik.data.target = target.transform;
			ik.data.flip = flip;
		}

		/// <summary>
		/// Gives the four corners of a square of side 2 × half centred on the origin,
		/// counter-clockwise from bottom left; for half 100 that is (-100,-100), (100,-100),
		/// (100,100), (-100,100).
		/// </summary>
		static List<Vector2> Square(float half)
		{
			return new List<Vector2> { new Vector2(-half, -half), new Vector2(half, -half), new Vector2(half, half), new Vector2(-half, half) };
		}
	}
}
