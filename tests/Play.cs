using System;
using System.IO;
using BeastBreaker.Prototype;
using Start;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// Runs a start of the host with typed input and returns what it printed.
	/// </summary>
	public static class Play
	{
		public static string Run(string[] args, TextReader input)
		{
			var output = new StringWriter();
			var console = Console.Out;
			Console.SetOut(output);
			BeastBreaker.World.timeScale = 1f;
			try
			{
				Host.Run(args, input);
			}
			finally
			{
				Console.SetOut(console);
			}
			return output.ToString();
		}

		/// <summary>
		/// Asserts that the parts stand in the output in this order.
		/// </summary>
		public static void InOrder(string output, params string[] parts)
		{
			var at = 0;
			foreach (var part in parts)
			{
				var found = output.IndexOf(part, at);
				Assert.True(found >= 0, $"\"{part}\" missing after position {at}");
				at = found + part.Length;
			}
		}

		/// <summary>
		/// The output from the first place of one part up to the next place of another.
		/// </summary>
		public static string Between(string output, string from, string to)
		{
			var start = output.IndexOf(from);
			return output.Substring(start, output.IndexOf(to, start) - start);
		}

		public static string Expedition(int seed, params string[] lines)
		{
			return Run(new[] { "expedition", "--seed", seed.ToString() }, new StringReader(string.Join("\n", lines)));
		}

		public static string Expedition(int seed, Func<ExpeditionProto, string> policy)
		{
			return Run("expedition --seed " + seed, () => ExpeditionProto.I == null ? null : policy(ExpeditionProto.I));
		}

		public static string Fight(string options, params string[] lines)
		{
			return Run(("fight " + options).Split(' ', StringSplitOptions.RemoveEmptyEntries), new StringReader(string.Join("\n", lines)));
		}

		public static string Region(int seed, params string[] lines)
		{
			return Run(new[] { "region", "--seed", seed.ToString() }, new StringReader(string.Join("\n", lines)));
		}

		/// <summary>
		/// Runs a scene from its arguments, e.g. "fight --seed 2"; each command is asked for when the
		/// previous one has settled.
		/// </summary>
		public static string Run(string command, Func<string> next)
		{
			return Run(command.Split(' ', StringSplitOptions.RemoveEmptyEntries), new Policy(next));
		}

		/// <summary>
		/// The next command a player who wants to win would type on the screen the expedition shows.
		/// </summary>
		public static string ToWin(ExpeditionProto p)
		{
			if (p.branchZone.isActiveAndEnabled) return p.branchZone.view.branchPool.GetAll<BranchButtonView>()[0].textField.text.Replace("\n", " ") switch
			{
				var label when label.StartsWith("Fight") => "click Fight",
				_ => "click Rest",
			};
			if (p.restZone.isActiveAndEnabled) return "click Rest";
			if (p.shopZone.isActiveAndEnabled) return "click Leave Shop";
			if (p.rewardZone.isActiveAndEnabled) return "click Skip Reward";
			if (p.beastZone.isActiveAndEnabled)
			{
				var actions = (int)p.stats["Actions"].value;
				var slots = new[] { AbilityComponent.Hilt, AbilityComponent.Blade, AbilityComponent.Armor };
				return actions > 0 ? "click " + p.equipment[slots[3 - actions]].name : "click Beast Turn";
			}
			return null;
		}

		class Policy : TextReader
		{
			readonly Func<string> next;
			int steps;

			public Policy(Func<string> next)
			{
				this.next = next;
			}

			public override string ReadLine()
			{
				return ++steps > 500 ? null : next();
			}
		}
	}
}
