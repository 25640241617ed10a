using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
		const int FrameCap = 3600;

		static readonly Dictionary<string, string> sceneNames = new Dictionary<string, string>
		{
			{ "expedition", "ExpeditionProto" },
		};

		public TMP_Text logText;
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
				Console.WriteLine("usage: start <" + string.Join("|", sceneNames.Keys) + "> [--seed N]");
				return;
			}
			var host = new Host();
			for (var i = 1; i + 1 < args.Length; i += 2)
			{
				host.options[args[i].TrimStart('-')] = args[i + 1];
			}
			Engine.Reset();
			UnityEngine.Random.InitState(int.Parse(host.Option("seed", "1")));
			SceneManager.firstScene = sceneNames[args[0]];
			SceneManager.builder = host.Build;
			host.Build(SceneManager.firstScene);
			host.Settle();
			string line;
			while ((line = input.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0) continue;
				if (Console.IsInputRedirected) Console.WriteLine("> " + line);
				if (line == "quit") break;
				try
				{
					host.Command(line);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
				host.Settle();
			}
		}

		void Build(string scene)
		{
			logText = null;
			logPrinted = 0;
			switch (scene)
			{
				case "ExpeditionProto":
					ExpeditionScene.Build(this);
					break;
				default:
					Console.WriteLine("No scene named " + scene);
					break;
			}
		}

		void Command(string line)
		{
			var space = line.IndexOf(' ');
			var verb = space < 0 ? line : line.Substring(0, space);
			var rest = space < 0 ? "" : line.Substring(space + 1).Trim();
			switch (verb)
			{
				case "show":
					Show();
					break;
				case "click":
					Click(rest);
					break;
				case "wait":
					var frames = Mathf.RoundToInt(float.Parse(rest == "" ? "1" : rest) / Time.unscaledDeltaTime);
					for (var i = 0; i < frames; i++)
					{
						Engine.Frame();
						FlushLog();
					}
					break;
				default:
					Console.WriteLine("Verbs: show | click <label> [#n] | wait <seconds> | quit");
					break;
			}
		}

		void Settle()
		{
			FlushLog();
			var frames = 0;
			do
			{
				Engine.Frame();
				FlushLog();
			}
			while (Engine.busy && ++frames < FrameCap);
		}

		void FlushLog()
		{
			if (logText == null || logText.text.Length < logPrinted) return;
			foreach (var line in logText.text.Substring(logPrinted).Split('\n').Skip(1))
			{
				Console.WriteLine("| " + Plain(line));
			}
			logPrinted = logText.text.Length;
		}

		public static string Plain(string text)
		{
			return Regex.Replace(text ?? "", "<[^>]*>", "").Replace("\n", " ").Trim();
		}

		static string Label(Button button)
		{
			return string.Join(" | ", button.GetComponentsInChildren<TMP_Text>().Select(t => Plain(t.text)).Where(t => t != ""));
		}

		static IEnumerable<GameObject> Screen()
		{
			return Engine.SceneObjects(false);
		}

		void Show()
		{
			Console.WriteLine("-- screen --");
			foreach (var root in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null))
			{
				ShowObject(root.gameObject, 0);
			}
		}

		void ShowObject(GameObject go, int depth)
		{
			if (!go.activeInHierarchy) return;
			var indent = new string(' ', depth * 2);
			var button = go.GetComponent<Button>();
			if (button != null)
			{
				Console.WriteLine(indent + "[" + Label(button) + "]" + (button.IsInteractable() ? "" : " (disabled)"));
				return;
			}
			var leaves = Children(go)
				.Where(c => c.activeInHierarchy && c.transform.childCount == 0 && c.GetComponent<TMP_Text>() != null).ToList();
			var texts = new[] { go.GetComponent<TMP_Text>() }.Concat(leaves.Select(l => l.GetComponent<TMP_Text>()))
				.Where(t => t != null && t != logText).Select(t => Plain(t.text)).Where(t => t != "").ToList();
			if (depth == 1 && texts.Count == 0 && Children(go).Except(leaves).Any(c => c.activeInHierarchy)) texts.Add(go.name + ":");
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

		void Click(string rest)
		{
			var index = 1;
			var hash = Regex.Match(rest, @"\s#(\d+)$");
			if (hash.Success)
			{
				index = int.Parse(hash.Groups[1].Value);
				rest = rest.Substring(0, hash.Index);
			}
			var buttons = Screen().Select(go => go.GetComponent<Button>()).Where(b => b != null && b.enabled).ToList();
			var matches = buttons.Where(b => Label(b).Equals(rest, StringComparison.OrdinalIgnoreCase)).ToList();
			if (matches.Count == 0) matches = buttons.Where(b => Label(b).Split(" | ").Any(s => s.Equals(rest, StringComparison.OrdinalIgnoreCase))).ToList();
			if (matches.Count == 0) matches = buttons.Where(b => Label(b).IndexOf(rest, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
			if (matches.Count < index)
			{
				Console.WriteLine("No button labelled \"" + rest + "\" on screen.");
				return;
			}
			var button = matches[index - 1];
			if (!button.IsInteractable())
			{
				Console.WriteLine("[" + Label(button) + "] is not interactable.");
				return;
			}
			button.onClick.Invoke();
		}
	}
}
