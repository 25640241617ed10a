/*
 * Checks the expedition prototype's rules one at a time. Resource arithmetic and its events are
 * tested on their own. Then, after Play.Expedition sets up ExpeditionProto.I for a seed, the tests
 * check the event deck order, the ability and potion data against the stats they name, and the
 * beast chance values.
 */
using System.Collections.Generic;
using System.Linq;
using BeastBreaker.Prototype;
using BeastBreaker.Resources;
using Xunit;

namespace Tests
{
	public class ExpeditionRulesTests
	{
		[Fact]
		public void ResourceClampsAtMaxAndZeroAndFollowsMaxBehaviours()
		{
			var r = new Resource(3, 5);
			var events = new List<string>();
			r.onPushedMax += _ => events.Add("pushedMax");
			r.onBecomeZero += _ => events.Add("zero");
			r.onPushedZero += _ => events.Add("pushedZero");

			// Gaining past max clamps the amount to 5 and returns true. At max, Gain(1) returns
			// false yet still raises onPushedMax, so the list holds it twice.
			Assert.True(r.Gain(4));
			Assert.Equal(5, r.amount);
			Assert.False(r.Gain(1));
			Assert.False(r.Lose(0));
			// Losing 9 from 5 clamps at 0 and raises onBecomeZero before onPushedZero.
			Assert.True(r.Lose(9));
			Assert.Equal(0, r.amount);
			Assert.Equal(new[] { "pushedMax", "pushedMax", "zero", "pushedZero" }, events);

			r.SetMax(8, ResourceMaxBehaviour.FillToMax);
			Assert.Equal(8, r.amount);
			r.SetAmount(6);
			// GainDifference adds the rise in max: 6 + (10 - 8) = 8. LoseMax(20) then stops max at
			// 0 and pulls the amount down with it.
			r.SetMax(10, ResourceMaxBehaviour.GainDifference);
			Assert.Equal(8, r.amount);
			r.LoseMax(20);
			Assert.Equal(0, r.max);
			Assert.Equal(0, r.amount);

			// With the third argument true, the amount may pass max: 2 + 3 = 5, and FillToMax does
			// not lower it back to 2.
			var flee = new Resource(2, 2, true);
			flee.Gain(3);
			Assert.Equal(5, flee.amount);
			flee.FillToMax();
			Assert.Equal(5, flee.amount);
		}

		[Fact]
		public void EventDeckShufflesTheFirstFourAndEndsWithBeastCalmBossWin()
		{
			Play.Expedition(3);
			var log = EventLog.I.logField;
			var seen = new List<string>();
			for (var i = 0; i < 8; i++)
			{
				var before = log.text.Length;
				ExpeditionProto.I.GotoNextEvent();
				var added = log.text.Substring(before);
				seen.Add(added.Contains("ONE FINAL BEAST") ? "Boss" : added.Contains("YOU WIN") ? "Win" : added.Contains("moment of calm") ? "Calm" : "Beast");
			}

			// The first four events come in any order, so they are sorted before comparing; the
			// last four are fixed.
			Assert.Equal(new[] { "Beast", "Beast", "Beast", "Calm" }, seen.Take(4).OrderBy(e => e));
			Assert.Equal(new[] { "Beast", "Calm", "Boss", "Win" }, seen.Skip(4));
		}

		[Fact]
		public void CsvRowsNameKnownStatsSplitTypesAndGiveEachBeastTypeThreeRewards()
		{
			Play.Expedition(1);
			var proto = ExpeditionProto.I;
			var vest = proto.abilityDefs.Single(a => a.name == "Padded Vest");

			Assert.Equal("Block", vest.type1);
			Assert.Equal("Parry", vest.type2);
			Assert.False(vest.hasCombo);
			Assert.True(proto.abilityDefs.Single(a => a.name == "Fang Helm").hasCost);
			foreach (var a in proto.abilityDefs)
			{
				Assert.All(new[] { a.type1, a.type2, a.combo, a.cost }.Where(s => !string.IsNullOrEmpty(s)), s => Assert.Contains(s, proto.stats.Keys));
			}
			Assert.All(proto.potionDefs, p => Assert.Contains(p.stat, proto.stats.Keys));
			Assert.All(proto.beasts, b => Assert.True(proto.GetAbilitiesFromBeast(b.type.ToString()).Count >= 3));
			Assert.Equal(6, proto.equipment.Values.Count(a => a != null && a.beast == "Starter"));
		}

		[Fact]
		public void BeastChancesFollowScalesTagsPrecisionAndAimGoal()
		{
			Play.Expedition(1);
			var proto = ExpeditionProto.I;
			var beast = new ProtoBeast { scaleCount = new Resource(6, 6) };
			proto.stats["Precision"].value.SetAmount(2);
			proto.stats["Speed"].value.SetAmount(0);

			// Six scales with Precision 2 and Speed 0 give 0.48, and the CoveredInCircles tag cuts
			// that to a quarter, 0.12.
			Assert.Equal(0.48f, beast.hitCoreChance, 3);
			beast.tags.Add(new BeastTagData { id = BeastTag.CoveredInCircles });
			Assert.Equal(0.12f, beast.hitCoreChance, 3);

			// With the stats held fixed, the avoid chance changes with the aim goal only: Safety
			// 0.8, Money 0.5, Danger 0.2.
			proto.aimGoal = AimGoal.Safety;
			Assert.Equal(0.8f, beast.avoidAttackChance, 3);
			proto.aimGoal = AimGoal.Money;
			Assert.Equal(0.5f, beast.avoidAttackChance, 3);
			proto.aimGoal = AimGoal.Danger;
			Assert.Equal(0.2f, beast.avoidAttackChance, 3);
		}
	}
}
