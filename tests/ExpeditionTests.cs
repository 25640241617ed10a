/*
 * Plays the expedition prototype through Play.Expedition and searches the printed text. Each run
 * gets a seed and either a fixed list of commands or a callback that receives ExpeditionProto and
 * returns the next command. Callbacks choose by checking which zone is active, fall back to
 * Play.ToWin to keep playing, and return null to stop. Counters kept outside the callback track
 * how far a test has got.
 */
using System.Linq;
using System.Text.RegularExpressions;
using BeastBreaker.Prototype;
using Xunit;

namespace Tests
{
	public class ExpeditionTests
	{
		static int Count(string text, string part)
		{
			// Regex.Escape keeps the brackets in parts such as "[Fight " literal, and the matches
			// do not overlap.
			return Regex.Matches(text, Regex.Escape(part)).Count;
		}

		[Fact]
		public void StartShowsStatsStarterEquipmentEmptyPotionsAndTwoBeasts()
		{
			var output = Play.Expedition(1, "show");

			Assert.Contains("Health  12/12", output);
			Assert.Contains("Shards  20", output);
			Assert.Contains("[Rusty Blade | Blade | Damage]", output);
			Assert.Contains("[Padded Vest | Armor | Block | Parry]", output);
			Assert.Contains("Potion Slot 3", output);
			// The third potion slot is listed, but never in the bracketed form that equipment
			// takes.
			Assert.DoesNotContain("[Potion Slot", output);
			Assert.Contains("You spot two beasts in the distance.", output);
			Assert.Equal(2, Count(output, "[Fight "));
		}

		[Fact]
		public void FightLogsTagsSpendsActionsStrikesCyclesAimAndEndsTurnWithAttacks()
		{
			var output = Play.Expedition(1, "click Fight", "click Worn Hilt", "click Change Aim", "click Change Aim", "show", "click Beast Turn");

			Assert.Contains("with the following tags:", output);
			Assert.Contains("Heals: Heals 2 health each turn.", output);
			Assert.Contains("Removed 1 scale!", output);
			Assert.Contains("Hit core!", output);
			// After one Worn Hilt use, 2 of 3 actions are left, and the two Change Aim clicks
			// leave the aim on Money.
			Assert.Contains("Actions  2/3", output);
			Assert.Contains("Speed  2", output);
			Assert.Contains("Aiming for Money", output);
			Assert.Contains("Beast Attack 1!", output);
		}

		[Fact]
		public void RefusedMovesSayWhy()
		{
			var outOfActions = Play.Expedition(1, "click Fight", "click Worn Hilt", "click Rusty Blade", "click Padded Vest", "click Lucky Charm");
			var state = 0;
			// state stays 0 until a reward screen appears, where the Fang Helm is taken (state 1).
			// In the next fight the helm is clicked (state 2), and the run stops at the following
			// wait.
			var notEnough = Play.Expedition(1, p =>
			{
				if (state == 2) return null;
				if (p.rewardZone.isActiveAndEnabled)
				{
					state = 1;
					return "click Fang Helm";
				}
				if (state == 1 && p.beastZone.isActiveAndEnabled)
				{
					state = 2;
					return "click Fang Helm";
				}
				return Play.ToWin(p);
			});

			Assert.Contains("You are out of actions! Click the Beast Turn button.", outOfActions);
			Assert.Contains("You do not have enough Mana to use Fang Helm", notEnough);
		}

		[Fact]
		public void VictoryOffersThreeRewardsOfTheBeastsTypeToEquipOrSkip()
		{
			var rewards = 0;
			string chosen = null;
			var output = Play.Expedition(1, p =>
			{
				if (!p.rewardZone.isActiveAndEnabled) return rewards == 2 ? "show" : Play.ToWin(p);
				// The first reward screen equips its first offer and the second is skipped;
				// rewards counts the screens seen.
				if (rewards++ == 1) return "click Skip Reward";
				var offered = p.rewardZone.view.rewards.Select(v => v.ability).ToList();
				Assert.Equal(3, offered.Count);
				Assert.All(offered, a => Assert.Equal(p.beastZone.beast.type, a.beast));
				chosen = offered[0].name;
				return "click " + chosen;
			});

			Assert.Contains("You defeated the", output);
			Assert.Contains("Equipped " + chosen + "!", output);
			Assert.Contains("Skipped Reward", output);
			// Only the last screen dump is searched, so the chosen ability must still be listed as
			// equipment at the end.
			Assert.Contains("[" + chosen + " | ", output.Substring(output.LastIndexOf("-- screen --")));
		}

		[Fact]
		public void RestHealsHalfOfMaxHealth()
		{
			int before = -1, after = -1;
			Play.Expedition(1, p =>
			{
				if (p.restZone.isActiveAndEnabled)
				{
					before = p.stats["Health"].value;
					return "click Rest";
				}
				// before becomes non-negative only after Rest is clicked, so the next callback
				// reads health and stops the run.
				if (before >= 0)
				{
					after = p.stats["Health"].value;
					return null;
				}
				return Play.ToWin(p);
			});

			Assert.True(before >= 0);
			// Rest adds 6, half of the max of 12, capped at 12.
			Assert.Equal(System.Math.Min(12, before + 6), after);
		}

		[Fact]
		public void ShopSellsPotionsAndAbilitiesRefusesWhatCannotBePaidAndPotionsAreUsed()
		{
			var step = 0;
			var output = Play.Expedition(1, p =>
			{
				// The shop is entered only from a branch screen whose first button reads Rest, and
				// only once.
				if (p.branchZone.isActiveAndEnabled && step == 0 && p.branchZone.view.branchPool.GetAll<BranchButtonView>()[0].textField.text == "Rest")
				{
					step = 1;
					return "click Shop";
				}
				// Outside the shop, the run keeps winning until the shop has been visited and
				// stops once it is left.
				if (!p.shopZone.isActiveAndEnabled) return step > 0 ? null : Play.ToWin(p);
				// Each shop wait sends the next click. Thorn Spear is clicked twice, where the
				// refusal is expected, and the second Mana Vial click is where the +3 Mana gain is
				// expected.
				switch (step++)
				{
					case 1: return "click Mana Vial";
					case 2: return "click Feather Grip";
					case 3: return "click Stunning Maul";
					case 4: return "click Thorn Spear";
					case 5: return "click Thorn Spear";
					case 6: return "click Mana Vial";
					default: return null;
				}
			});

			Assert.Contains("Purchased Mana Vial!", output);
			Assert.Contains("Purchased Feather Grip!", output);
			Assert.Contains("You cannot afford Thorn Spear", output);
			Assert.Contains("Gained +3 Mana!", output);
		}

		[Fact]
		public void GrabbedShardsLeaveTheGround()
		{
			var output = Play.Expedition(1, "click Fight", "click Worn Hilt", "click Change Aim", "click Change Aim", "click Worn Hilt", "click Worn Hilt", "show");

			// Two scales are removed and one shard is grabbed, so 20 shards become 21 and one
			// stays on the ground.
			Play.InOrder(output, "Removed 1 scale!", "Removed 1 scale!", "Grabbed 1 shards!", "> show", "Shards  21", "Shards on Ground:  1");
		}

		[Fact]
		public void WithFewAbilitiesRewardsOfferWhatThereIsAndTheShopNoneOwned()
		{
			int rewards = -1, abilities = -1;
			Play.Expedition(1, p =>
			{
				var helm = p.abilityDefs.Single(a => a.name == "Fang Helm");
				// Every call drops the abilities whose rarity is not None, except the Fang Helm.
				// RemoveAll returns how many it removed, so the helm is equipped only on a call
				// that removed something.
				if (p.abilityDefs.RemoveAll(a => a.rarity != Rarity.None && a != helm) > 0) p.Equip(helm.component, helm);
				if (p.rewardZone.isActiveAndEnabled && rewards < 0) rewards = p.rewardZone.view.rewards.Count;
				if (p.shopZone.isActiveAndEnabled)
				{
					abilities = p.shopZone.view.abilityPool.GetAll<AbilityView>().Count;
					return null;
				}
				return p.branchZone.isActiveAndEnabled && p.branchZone.view.branchPool.GetAll<BranchButtonView>()[0].textField.text == "Rest" ? "click Shop" : Play.ToWin(p);
			});

			// With only the helm left, the reward screen offers just that one, and the shop offers
			// no ability.
			Assert.Equal(1, rewards);
			Assert.Equal(0, abilities);
		}

		[Fact]
		public void FaintingEndsTheExpeditionAndRestartLoadsTheSceneAnew()
		{
			var restarted = false;
			var output = Play.Expedition(2, p =>
			{
				if (p.gameOverZone.isActiveAndEnabled)
				{
					restarted = true;
					return "click Restart";
				}
				if (restarted) return null;
				// Leaving every turn to the beast lets the avatar faint at seed 2. Restart is
				// clicked once, and the run stops at the next wait.
				return p.beastZone.isActiveAndEnabled ? "click Beast Turn" : Play.ToWin(p);
			});

			Assert.Contains("You have fainted! Expedition Over.", output);
			Assert.Equal(2, Count(output, "You spot two beasts in the distance."));
			// The intro appears twice and health is back to 12 after the restart.
			Assert.Equal(12, (int)ExpeditionProto.I.stats["Health"].value);
		}

		[Fact]
		public void PlayingOnReachesTheBossAndTheWinScreen()
		{
			var output = Play.Expedition(1, Play.ToWin);

			// The intro line appears five times before the boss.
			Assert.Equal(5, Count(output, "You spot two beasts in the distance."));
			Assert.Contains("There is ONE FINAL BEAST standing in your way.", output);
			Assert.Contains("YOU WIN!!", output);
		}
	}
}
