/*
 * Runs a scene from the command line with no screen and drives it with text commands. Run parses
 * options and wraps the console in a filter. Play seeds the random state, routes scene loads to
 * Build, then alternates reading one command with Settle, which steps frames until the scene's
 * waiting hook asks for input or the engine goes idle. Build clears the per-scene hooks before a
 * scene builder sets them again, and FlushLog prints what the log text gained since the last
 * flush. The other methods find objects by name or visible text and print the screen or one
 * object's tree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Start
{
	/// <summary>
	/// The host's part: builds the scene a start names, runs frames, reads one command a line and
	/// prints what the game logs and shows.
	/// </summary>
	public class Host
	{
		/// <summary>
		/// Most frames a single Settle runs, so a scene that never reports waiting still hands
		/// control back.
		/// </summary>
		const int FrameCap = 3600;

		/// <summary>
		/// Maps the name given on the command line to the scene name Build switches on.
		/// </summary>
		static readonly Dictionary<string, string> sceneNames = new Dictionary<string, string>
		{
			{ "expedition", "ExpeditionProto" },
			{ "fight", "TestSetup" },
			{ "region", "Region" },
		};

		public TMP_Text logText;
		public Func<bool> waiting;
		public Action afterFrame;
		public Action showWorld;
		/// <summary>
		/// Counts fight builds across scene reloads; Build never resets it, and FightScene reseeds
		/// only on the first.
		/// </summary>
		public int fightsBuilt;
		/// <summary>
		/// Length of the log text already printed; Build resets it to 0.
		/// </summary>
		int logPrinted;
		readonly Dictionary<string, string> options = new Dictionary<string, string>();

		public string Option(string name, string fallback)
		{
			return options.TryGetValue(name, out var value) ? value : fallback;
		}

		public static void Run(string[] args, TextReader input)
		{
			if (args.Length == 0 || !sceneNames.ContainsKey(args[0]))
			{
				Console.WriteLine("usage: start <" + string.Join("|", sceneNames.Keys) + "> [--seed N] [--beast NAME] [--sword N]");
				return;
			}
			var host = new Host();
			// Options come in pairs after the scene name, with leading dashes stripped and a
			// repeated name keeping its last value; a trailing name without a value is ignored, so
			// fight --seed 7 --beast yields only seed = 7.
			for (var i = 1; i + 1 < args.Length; i += 2)
			{
				host.options[args[i].TrimStart('-')] = args[i + 1];
			}
			var console = Console.Out;
			// All console output passes through the filter until Play returns or throws, when the
			// original writer is put back.
			Console.SetOut(new ConsoleFilter(console));
			try
			{
				host.Play(args[0], input);
			}
			finally
			{
				Console.SetOut(console);
			}
		}

		void Play(string scene, TextReader input)
		{
			Engine.Reset();
			UnityEngine.Random.InitState(int.Parse(Option("seed", "1")));
			SceneManager.firstScene = sceneNames[scene];
			// Scene loads come back through Build, so a reload clears and reinstalls the hooks
			// just as the first build does.
			SceneManager.builder = Build;
			Build(SceneManager.firstScene);
			Settle();
			string line;
			while ((line = input.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0) continue;
				// Commands are echoed unless typed at an interactive console, so a piped
				// transcript shows each command before its output.
				if (input != Console.In || Console.IsInputRedirected) Console.WriteLine("> " + line);
				if (line == "quit") break;
				try
				{
					// A failing command is logged like a game exception, and the loop still
					// settles and reads on.
					Command(line);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
				Settle();
			}
		}

		void Build(string scene)
		{
			// The hooks belong to the previous scene; clearing them first keeps its closures from
			// running against the new one.
			logText = null;
			logPrinted = 0;
			waiting = null;
			afterFrame = null;
			showWorld = null;
			switch (scene)
			{
				case "ExpeditionProto":
					ExpeditionScene.Build(this);
					break;
				case "TestSetup":
					FightScene.Build(this);
					break;
				case "Region":
					RegionScene.Build(this);
					break;
				default:
					Console.WriteLine("No scene named " + scene);
					break;
			}
		}

		void Command(string line)
		{
			// The verb ends at the first space; the rest, trimmed, is its argument, empty when
			// there is no space.
			var space = line.IndexOf(' ');
			var verb = space < 0 ? line : line.Substring(0, space);
			var rest = space < 0 ? "" : line.Substring(space + 1).Trim();
			switch (verb)
			{
				case "show":
					if (rest == "") Show();
					else ShowObject(rest);
					break;
				case "click":
					Click(rest);
					break;
				case "aim":
					UnityEngine.EventSystems.EventSystem.Hover(null);
					UnityEngine.Input.SetMousePosition(ScreenPoint(rest));
					break;
				case "fire":
					UnityEngine.Input.PressMouse(0);
					break;
				case "tap":
					Vo.VoInput.Tap(ScreenPoint(rest));
					break;
				case "key":
					UnityEngine.Input.PressKey(Enum.Parse<KeyCode>(rest, true));
					break;
				case "action":
					var action = rest.Split(' ', 2);
					Rewired.ReInput.Press(int.Parse(action[0]), action.Length > 1 ? action[1] : null);
					break;
				case "hover":
					var target = Find(rest, go => go.GetComponentInParent<UnityEngine.EventSystems.IPointerEnterHandler>() != null);
					if (target != null) UnityEngine.EventSystems.EventSystem.Hover(target);
					break;
				case "unhover":
					UnityEngine.EventSystems.EventSystem.Hover(null);
					break;
				case "link":
					TMPro.TMP_TextUtilities.hoveredLink = rest == "" ? null : rest;
					break;
				case "menu":
					Menu(rest);
					break;
				case "move":
					Move(rest);
					break;
				case "connect":
					Rewired.ReInput.Connect(rest);
					break;
				case "disconnect":
					Rewired.ReInput.Disconnect(rest);
					break;
				case "wait":
					// Seconds are turned into frames by the unscaled frame time and rounded, e.g.
					// wait 0.5 at 1/60 s runs 30 frames; these frames ignore the waiting hook.
					var frames = Mathf.RoundToInt(float.Parse(rest == "" ? "1" : rest) / Time.unscaledDeltaTime);
					for (var i = 0; i < frames; i++)
					{
						Frame();
					}
					break;
				default:
					Console.WriteLine("Verbs: show [object] | click <label> [#n] | aim <x> <y> | fire | tap <x> <y> | key <KeyCode> | action <id> [controller] | hover <label> | unhover | link <id> | menu <object> / <item> | move <object> <x> <y> | connect <controller> | disconnect <controller> | wait <seconds> | quit");
					break;
			}
		}

		/// <summary>
		/// Reads world x and y separated by spaces and converts them through the main camera; extra
		/// numbers are ignored, and fewer than two throw, which Play logs.
		/// </summary>
		static Vector3 ScreenPoint(string worldPoint)
		{
			var p = worldPoint.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(float.Parse).ToArray();
			return Camera.main.WorldToScreenPoint(new Vector3(p[0], p[1], 0f));
		}

		/// <summary>
		/// Always at least one frame. Without a waiting hook frames run while the engine is busy;
		/// with one, at least two run, then until it returns true, capped at 3600. With a hook true
		/// from the start, frame 1 continues on frames &lt; 2 and frame 2 stops.
		/// </summary>
		void Settle()
		{
			FlushLog();
			var frames = 0;
			do
			{
				Frame();
			}
			while (++frames < FrameCap && (waiting == null ? Engine.busy : frames < 2 || !waiting()));
		}

		void Frame()
		{
			Engine.Frame();
			afterFrame?.Invoke();
			FlushLog();
		}

		void FlushLog()
		{
			// A log text shorter than what was already printed is left alone.
			if (logText == null || logText.text.Length < logPrinted) return;
			// Skip(1) drops the piece before the first new newline, which belongs to the line
			// already printed; e.g. printed up to ...a with new part \nb\nc gives pieces empty, b,
			// c, and b and c are printed.
			foreach (var line in logText.text.Substring(logPrinted).Split('\n').Skip(1))
			{
				Console.WriteLine("| " + Plain(line));
			}
			logPrinted = logText.text.Length;
		}

		public static string Plain(string text)
		{
			// Removes rich-text tags, folds newlines into spaces and trims; null becomes an empty
			// string.
			return Regex.Replace(text ?? "", "<[^>]*>", "").Replace("\n", " ").Trim();
		}

		void Show()
		{
			Console.WriteLine("-- screen --");
			foreach (var root in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null))
			{
				ShowObject(root.gameObject, 0);
			}
			showWorld?.Invoke();
		}

		void ShowObject(GameObject go, int depth)
		{
			// An inactive object hides its whole subtree.
			if (!go.activeInHierarchy) return;
			var indent = new string(' ', depth * 2);
			var button = go.GetComponent<Button>();
			// A button prints as one bracketed line of all texts under it, and its children are
			// not walked.
			if (button != null)
			{
				Console.WriteLine(indent + "[" + Texts(button.gameObject) + "]" + (button.IsInteractable() ? "" : " (disabled)"));
				return;
			}
			// Active childless children holding text are folded into this object's line and not
			// visited again; the log text is never printed here.
			var leaves = Children(go)
				.Where(c => c.activeInHierarchy && c.transform.childCount == 0 && c.GetComponent<TMP_Text>() != null).ToList();
			var texts = new[] { go.GetComponent<TMP_Text>() }.Concat(leaves.Select(l => l.GetComponent<TMP_Text>()))
				.Where(t => t != null && t != logText).Select(t => Plain(t.text)).Where(t => t != "").ToList();
			// A top-level child with no text of its own but text or a button further down is
			// headed by its name and a colon.
			if (depth == 1 && texts.Count == 0 && (go.GetComponentsInChildren<TMP_Text>().Any(t => t != logText) || go.GetComponentInChildren<Button>() != null)) texts.Add(go.name + ":");
			if (texts.Count > 0) Console.WriteLine(indent + string.Join("  ", texts));
			foreach (var child in Children(go).Except(leaves).ToList())
			{
				ShowObject(child, depth + 1);
			}
		}

		static IEnumerable<GameObject> Children(GameObject go)
		{
			for (var i = 0; i < go.transform.childCount; i++)
			{
				yield return go.transform.GetChild(i).gameObject;
			}
		}

		static string Texts(GameObject go)
		{
			return string.Join(" | ", go.GetComponentsInChildren<TMP_Text>().Select(t => Plain(t.text)).Where(t => t != ""));
		}

		static GameObject Find(string label, Func<GameObject, bool> accepts)
		{
			// Accepted active objects are tried in three rounds: exact name taking the first
			// match, a text piece equal to the label taking the last, then a text containing the
			// label taking the last; case is ignored throughout.
			var candidates = Engine.SceneObjects(false).Where(accepts).ToList();
			var found = candidates.FirstOrDefault(go => go.name.Equals(label, StringComparison.OrdinalIgnoreCase))
				?? candidates.LastOrDefault(go => Texts(go).Split(" | ").Any(t => t.Equals(label, StringComparison.OrdinalIgnoreCase)))
				?? candidates.LastOrDefault(go => Texts(go).IndexOf(label, StringComparison.OrdinalIgnoreCase) >= 0);
			if (found == null) Console.WriteLine("Nothing called \"" + label + "\" on screen.");
			return found;
		}

		void Menu(string rest)
		{
			// Splits at the first slash only, so the item may itself contain slashes.
			var parts = rest.Split('/', 2);
			var name = parts[0].Trim();
			var item = parts.Length > 1 ? parts[1].Trim() : "";
			var target = Named(name);
			// Searches each component's public and non-public instance methods for a ContextMenu
			// attribute whose item equals the given item, first in component order; with no match
			// FirstOrDefault yields a default pair whose method is null.
			var method = target?.GetComponents<Component>().SelectMany(c => c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.Where(m => m.GetCustomAttribute<ContextMenu>()?.menuItem == item).Select(m => (c, m))).FirstOrDefault();
			if (method?.m == null)
			{
				Console.WriteLine("No menu item \"" + item + "\" on an object called \"" + name + "\".");
				return;
			}
			try
			{
				method.Value.m.Invoke(method.Value.c, null);
			}
			catch (TargetInvocationException e)
			{
				// Reflection wraps the method's exception, so the inner one is logged as the game
				// would log it.
				Debug.LogException(e.InnerException);
			}
		}

		static GameObject Named(string name)
		{
			// Also matches the (Clone) suffix Unity gives instantiated copies; active objects are
			// searched before inactive ones.
			bool Is(GameObject go) => go.name.Equals(name, StringComparison.OrdinalIgnoreCase) || go.name.Equals(name + "(Clone)", StringComparison.OrdinalIgnoreCase);
			return Engine.SceneObjects(false).FirstOrDefault(Is) ?? Engine.SceneObjects(true).FirstOrDefault(Is);
		}

		void Move(string rest)
		{
			// The name is matched lazily up to the last two numbers, so it may contain spaces: Big
			// Rock 10 -5 gives name Big Rock, x 10, y -5.
			var match = Regex.Match(rest, @"^(.+?)\s+(-?[\d.]+)\s+(-?[\d.]+)$");
			var target = match.Success ? Named(match.Groups[1].Value) : null;
			if (target == null)
			{
				Console.WriteLine("No object called \"" + (match.Success ? match.Groups[1].Value : rest) + "\" to move to x y.");
				return;
			}
			// Sets the local position and keeps the current z.
			target.transform.localPosition = new Vector3(float.Parse(match.Groups[2].Value), float.Parse(match.Groups[3].Value), target.transform.localPosition.z);
		}

		void ShowObject(string name)
		{
			var target = Named(name);
			if (target == null)
			{
				Console.WriteLine("No object called \"" + name + "\".");
				return;
			}
			Console.WriteLine("-- " + target.name + " --");
			Detail(target, target.transform, 0);
		}

		/// <summary>
		/// One line an object: its place (in the world for the shown object, else in the shown object's
		/// space when it is not its parent's), its turn, its polygon colliders' points, its mesh, its
		/// vertex colours and its property block; then its children.
		/// </summary>
		static void Detail(GameObject go, Transform frame, int depth)
		{
			// Maps a world point into frame's space; for the shown object frame is its own
			// transform, so both branches give the same result.
			Vector2 Local(Vector3 p) => go.transform == frame ? go.transform.InverseTransformPoint(p) : frame.InverseTransformPoint(p);
			// The shown object gives its world position; a descendant gives its position in the
			// shown object's space, and only when its world x, y differ from its parent's.
			var at = go.transform == frame ? " at " + Point(go.transform.position)
				: (Vector2)go.transform.position != (Vector2)go.transform.parent.position ? " at " + Point(frame.InverseTransformPoint(go.transform.position)) : "";
			var parts = new List<string> { go.name + at };
			// DeltaAngle folds the z angle into -180..180, so 350 reads as turned -10°; turns
			// under half a degree are left out.
			var angle = Mathf.DeltaAngle(0f, go.transform.eulerAngles.z);
			if (Mathf.Abs(angle) >= 0.5f) parts.Add($"turned {Mathf.Round(angle) + 0f:0}°");
			if (!go.activeSelf) parts.Add("inactive");
			foreach (var collider in go.GetComponents<PolygonCollider2D>())
			{
				// Points go to world space and then into frame's space, and only their bounding
				// box is printed.
				var points = collider.points.Select(p => Local(go.transform.TransformPoint(p))).ToList();
				var min = new Vector2(points.Min(p => p.x), points.Min(p => p.y));
				var max = new Vector2(points.Max(p => p.x), points.Max(p => p.y));
				parts.Add($"collider {points.Count} points {Point(min)} to {Point(max)}");
			}
			var mesh = go.GetComponent<MeshFilter>()?.sharedMesh;
			if (mesh != null) parts.Add($"mesh {mesh.vertices.Length} vertices");
			var renderer = go.GetComponent<Renderer>();
			if (renderer != null)
			{
				var streams = (renderer as MeshRenderer)?.additionalVertexStreams;
				if (streams != null && streams.colors.Length > 0)
				{
					// Pairs each vertex of the additional stream with its colour.
					parts.Add("colours " + string.Join(" ", streams.vertices.Zip(streams.colors, (v, c) => Point(v) + " " + Hex(c))));
				}
				var block = new MaterialPropertyBlock();
				renderer.GetPropertyBlock(block);
				if (!block.isEmpty) parts.Add("block " + block);
			}
			Console.WriteLine(new string(' ', depth * 2) + string.Join("  ", parts));
			foreach (var child in Children(go).ToList())
			{
				Detail(child, frame, depth + 1);
			}
		}

		public static string Point(Vector2 p)
		{
			// Rounds to whole units; adding 0f turns a rounded -0 into 0, so -0.3 prints as 0 and
			// not -0.
			return $"({Mathf.Round(p.x) + 0f:0}, {Mathf.Round(p.y) + 0f:0})";
		}

		static string Hex(Color c)
		{
			// Clamps each channel to 0..1, scales to 255 and writes two hex digits, dropping
			// alpha; pure red gives #FF0000.
			return "#" + string.Concat(new[] { c.r, c.g, c.b }.Select(v => Mathf.RoundToInt(Mathf.Clamp01(v) * 255f).ToString("X2")));
		}

		void Click(string rest)
		{
			// A trailing #n picks the nth match, counting from 1: click Buy #2 looks for Buy and
			// takes the second.
			var index = 1;
			var hash = Regex.Match(rest, @"\s#(\d+)$");
			if (hash.Success)
			{
				index = int.Parse(hash.Groups[1].Value);
				rest = rest.Substring(0, hash.Index);
			}
			// Enabled buttons on active objects are matched in three rounds, each used only when
			// the one before found none: whole label, one text piece, then substring, all ignoring
			// case.
			var buttons = Engine.SceneObjects(false).Select(go => go.GetComponent<Button>()).Where(b => b != null && b.enabled).ToList();
			var matches = buttons.Where(b => Texts(b.gameObject).Equals(rest, StringComparison.OrdinalIgnoreCase)).ToList();
			if (matches.Count == 0) matches = buttons.Where(b => Texts(b.gameObject).Split(" | ").Any(s => s.Equals(rest, StringComparison.OrdinalIgnoreCase))).ToList();
			if (matches.Count == 0) matches = buttons.Where(b => Texts(b.gameObject).IndexOf(rest, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
			if (matches.Count < index)
			{
				Console.WriteLine("No button labelled \"" + rest + "\" on screen.");
				return;
			}
			var button = matches[index - 1];
			// A button that is not interactable is reported and not clicked.
			if (!button.IsInteractable())
			{
				Console.WriteLine("[" + Texts(button.gameObject) + "] is not interactable.");
				return;
			}
			button.onClick.Invoke();
		}
	}

	/// <summary>
	/// Drops the console-filter lines that the game appends to its log messages, as the console
	/// that reads them would.
	/// </summary>
	class ConsoleFilter : TextWriter
	{
		/// <summary>
		/// The writer that receives every line once the filter has run.
		/// </summary>
		readonly TextWriter output;

		public ConsoleFilter(TextWriter output)
		{
			this.output = output;
		}

		public override System.Text.Encoding Encoding => output.Encoding;

		public override void WriteLine(string value)
		{
			// Removes a newline followed by CPAPI: and a braced part; the dot does not cross
			// newlines, so removal stops at the last closing brace on that line.
			output.WriteLine(Regex.Replace(value ?? "", @"\nCPAPI:\{.*\}", ""));
		}

		/// <summary>
		/// Single characters pass straight through; only text arriving through WriteLine(string) is
		/// filtered.
		/// </summary>
		public override void Write(char value)
		{
			output.Write(value);
		}
	}
}
