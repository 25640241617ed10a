/*
 * Runs a prototype expedition. Awake builds runtime stats from inspector definitions, reads
 * ability and potion tables from CSV text assets, equips every "Starter" ability, wires the potion
 * slots and fills an event deck. GotoNextEvent draws from that deck and switches to the matching
 * zone through ShowZone, which leaves only the chosen zone active. Equipment, stats and potions
 * live here and are read by the views.
 */
using UnityEngine;
using System.Collections.Generic;
using CsvHelper;
using System.IO;
using System.Linq;
using System;
using Vo;

namespace BeastBreaker.Prototype
{
	[Serializable]
	public class BeastData
	{
		public string name;

		public BeastType type;
	}

	/// <summary>
	/// Awake turns each entry into a Stat keyed by name, so a repeated name replaces the earlier
	/// entry.
	/// </summary>
	[Serializable]
	public class StatDefinition
	{
		public string name;

		public Color color;

		public int startingValue;

		public bool hasMax;

		[ShowIfBool(nameof(hasMax))]
		public int startingMax;

		[ShowIfBool(nameof(hasMax))]
		public bool canGoPastMax;

		public bool isPersistent;

		public bool alwaysShow;

		public StatView statView;
	}

	/// <summary>
	/// value is the live figure changed during play; baseValue is a separate Resource built from
	/// the same numbers and is what ResetFightStats restores from.
	/// </summary>
	public class Stat
	{
		public StatDefinition def;

		public Resources.Resource value;

		public Resources.Resource baseValue;
	}

	/// <summary>
	/// One row of the ability CSV, filled by CsvHelper through these properties. type is a
	/// comma-separated list of which only the first two entries are used; it and combo and cost all
	/// name keys in ExpeditionProto.stats.
	/// </summary>
	public class AbilityDefinition
	{
		public string name {get; set;}
		public string beast {get; set;}
		public AbilityComponent component {get; set;}
		public string type {get; set;}
		public string combo {get; set;}
		public string cost {get; set;}
		public int priceMod {get; set;}
		public Rarity rarity {get; set;}

		public string[] types
		{
			get
			{
				// For "Fire, Ice" this gives "Fire" and " Ice", leaving type1 and type2 to strip
				// the space; the split is redone on every read.
				return type.Split(new char[]{','});
			}
		}

		public bool hasType1
		{
			get
			{
				// Split always returns at least one element, so this is true for any non-null
				// type, even an empty string.
				return types != null && types.Length > 0;
			}
		}

		public bool hasType2
		{
			get
			{
				return types != null && types.Length > 1;
			}
		}

		public bool hasCombo
		{
			get
			{
				return !String.IsNullOrEmpty(combo);
			}
		}

		public bool hasCost
		{
			get
			{
				return !String.IsNullOrEmpty(cost);
			}
		}

		public string type1
		{
			get
			{
				if(!hasType1)
				{
					return "";
				}
				return types[0].RemoveWhitespace();
			}
		}

		public string type2
		{
			get
			{
				if(!hasType2)
				{
					return "";
				}
				return types[1].RemoveWhitespace();
			}
		}

		public override string ToString()
        {
            const string template = "Ability( {0}/{1}/{2} )";
            return String.Format(template, this.name, this.component, this.hasType1 ? this.type1 : "NO TYPE");
        }
	}

	/// <summary>
	/// One row of the potion CSV. stat names the Stat to change, and doesModMax chooses between
	/// raising its max and its current amount.
	/// </summary>
	public class PotionDefinition
	{
		public string name {get; set;}
		public string stat {get; set;}
		public int modAmnt {get; set;}
		public bool doesModMax {get; set;}
		public int priceMod {get; set;}
		public Rarity rarity {get; set;}
	}

	public class ExpeditionProto : VoSingleton<ExpeditionProto>
	{
		public List<BeastData> beasts;

		public List<StatDefinition> statDefs;

		public TextAsset abilityCsv;

		public TextAsset potionCsv;

		[Header("Event Zones")]

		public ProtoRestViewController restZone;

		public ProtoShopViewController shopZone;

		public ProtoBranchViewController branchZone;

		public ProtoBeastViewController beastZone;
		
		public ProtoRewardViewController rewardZone;

		public ProtoGameOverViewController gameOverZone;

		public ProtoGameWinViewController gameWinZone;

		[Header("Ability Slots")]

		public AbilityView slotBlade;

		public AbilityView slotHilt;

		public AbilityView slotOffHand;

		public AbilityView slotHelmet;

		public AbilityView slotArmor;

		public AbilityView slotTailCharm;

		[Header("Potion Slots")]

		public PotionView[] potionViews;

		public Dictionary<string, Stat> stats {get; private set;}

		public Dictionary<AbilityComponent, AbilityDefinition> equipment {get; private set;}

		public List<PotionDefinition> potions {get; private set;}

		public AimGoal aimGoal {get; set;}

		public List<AbilityDefinition> abilityDefs {get; private set;}

		public List<PotionDefinition> potionDefs {get; private set;}

		private VoDeck<string> events;

		public override void Awake()
		{
			base.Awake();
			stats = new Dictionary<string, Stat>();
			foreach(var def in statDefs)
			{
				var stat = new Stat();
				stat.def = def;
				// A stat without a max gets -1 as its max argument. The two Resources are built
				// separately so play can change value while baseValue keeps the starting numbers.
				stat.baseValue = new Resources.Resource(def.startingValue, def.hasMax ? def.startingMax : -1, def.canGoPastMax);
				stat.value = new Resources.Resource(def.startingValue, def.hasMax ? def.startingMax : -1, def.canGoPastMax);
				stats[def.name] = stat;

				def.statView.SetStat(stat, def.alwaysShow);
			}

			// GetRecords yields rows lazily, so each table is copied into a list while its reader
			// is still open.
			using (var input = new StringReader(abilityCsv.text))
			using (var reader = new CsvReader(input))
            {
                abilityDefs = new List<AbilityDefinition>(reader.GetRecords<AbilityDefinition>());
            }

			using (var input = new StringReader(potionCsv.text))
			using (var reader = new CsvReader(input))
            {
                potionDefs = new List<PotionDefinition>(reader.GetRecords<PotionDefinition>());
            }

			// All six slots are first set to null so every key exists and every view shows empty.
			// Each "Starter" ability then overwrites its component's slot, and if two starters
			// share a component the later CSV row wins.
			equipment = new Dictionary<AbilityComponent, AbilityDefinition>();
			Equip(AbilityComponent.Blade, null);
			Equip(AbilityComponent.Hilt, null);
			Equip(AbilityComponent.OffHand, null);
			Equip(AbilityComponent.Helmet, null);
			Equip(AbilityComponent.Armor, null);
			Equip(AbilityComponent.TailCharm, null);
			foreach(var abilityDef in abilityDefs)
			{
				if(abilityDef.beast == "Starter")
				{
					Equip(abilityDef.component, abilityDef);
				}
			}

			potions = new List<PotionDefinition>();
			// Adds one null entry per view, so potions and potionViews share indices, which
			// OnClickPotion relies on.
			for(var index = 0 ; index < potionViews.Length ; index++)
			{
				potions.Add(null);
				var uiView = potionViews[index];
				uiView.SetPotion(null);
				var indexX = index;//makes a copy of index for the lambda belo since the int incrememnts immeaditately
				uiView.onClick += (potion)=>
				{
					OnClickPotion(indexX, potion);
				};
			}

			SetupEvents();
			// The first encounter is always a beast choice shown directly, not drawn from the
			// deck.
			ChooseBeast();
		}

		private void ShowZone(GameObject zone)
		{
			// All seven zones are switched off before the requested one is switched on.
			restZone.gameObject.SetActive(false);
			shopZone.gameObject.SetActive(false);
			branchZone.gameObject.SetActive(false);
			beastZone.gameObject.SetActive(false);
			rewardZone.gameObject.SetActive(false);

			gameOverZone.gameObject.SetActive(false);
			gameWinZone.gameObject.SetActive(false);

			zone.SetActive(true);
		}

		public void SetupEvents()
		{
			events = new VoDeck<string>();
			events.Add("Beast");
			events.Add("Beast");
			events.Add("Calm");
			events.Add("Beast");
			// Shuffle runs after only the first four entries, so Beast, Beast, Calm, Beast are
			// mixed. Beast, Calm, Boss and Win are added afterwards in fixed order.
			events.Shuffle();
			events.Add("Beast");
			events.Add("Calm");
			events.Add("Boss");
			events.Add("Win");
		}

		public void GotoNextEvent()
		{
			// A string matching no case changes nothing.
			switch(events.Draw())
			{
				case "Beast":
				{
					ChooseBeast();
					break;
				}

				case "Boss":
				{
					ChooseBoss();
					break;
				}

				case "Calm":
				{
					ChooseCalm();
					break;
				}

				case "Win":
				{
					ShowGameWin();
					break;
				}
			}
		}

		public void ShowRewards(ProtoBeast beast)
		{
			ShowZone(rewardZone.gameObject);
			rewardZone.ShowRewards(beast);
		}

		public void ChooseCalm()
		{
			ShowZone(branchZone.gameObject);
			branchZone.ShowCalm();
		}

		public void ChooseBeast()
		{
			ShowZone(branchZone.gameObject);
			branchZone.ShowBeasts();
		}

		public void ChooseBoss()
		{
			ShowZone(branchZone.gameObject);
			branchZone.ShowBoss();
		}

		public void FightBeast(BeastData beastData, int difficulty)
		{
			ShowZone(beastZone.gameObject);
			beastZone.LoadBeast(beastData, difficulty);
		}

		public void GoShopping()
		{
			ShowZone(shopZone.gameObject);
			shopZone.ShowChoices();
		}

		public void GoResting()
		{
			ShowZone(restZone.gameObject);
			restZone.ShowChoices();
		}

		public void ShowGameWin()
		{
			ShowZone(gameWinZone.gameObject);
			gameWinZone.ShowWin();
		}

		public void ShowGameOver()
		{
			ShowZone(gameOverZone.gameObject);
		}

		public void Equip(AbilityComponent slot, AbilityDefinition ability)
		{
			equipment[slot] = ability;
			switch(slot)
			{
				case AbilityComponent.Blade:
				{
					slotBlade.SetAbility(ability);
					break;
				}

				case AbilityComponent.Hilt:
				{
					slotHilt.SetAbility(ability);
					break;
				}

				case AbilityComponent.OffHand:
				{
					slotOffHand.SetAbility(ability);
					break;
				}

				case AbilityComponent.Helmet:
				{
					slotHelmet.SetAbility(ability);
					break;
				}

				case AbilityComponent.Armor:
				{
					slotArmor.SetAbility(ability);
					break;
				}

				case AbilityComponent.TailCharm:
				{
					slotTailCharm.SetAbility(ability);
					break;
				}
			}
		}

		public void StartFight()
		{
			ResetFightStats();
		}

		public void ResetFightStats()
		{
			// Persistent stats are left alone. For the others, the base max (if any) and then the
			// base amount are copied into value, which also undoes max gains from potions.
			foreach(var statInfo in stats)
            {
                if(!statInfo.Value.def.isPersistent)
                {
                    var stat = statInfo.Value;
                    if(stat.baseValue.hasMax)
                    {
                        stat.value.SetMax(stat.baseValue.max);
                    }
                    stat.value.SetAmount(stat.baseValue.amount);
                }
            }
		}

		public BeastData GetBeastFromType(string type)
		{
			var validBeasts = new List<BeastData>();
			foreach(var beast in beasts)
			{
				// Compares the enum's name to the given string, so the string must match the
				// BeastType name exactly, including case.
				if(beast.type.ToString() == type)
				{
					validBeasts.Add(beast);
				}
			}

			return validBeasts.PickRandom();
		}

		public List<AbilityDefinition> GetAbilitiesFromBeast(string beastType)
		{
			return abilityDefs.Where(a=>a.beast == beastType).ToList();
		}

		public bool HasAbility(AbilityDefinition ability)
		{
			// Reference equality: only the same AbilityDefinition object counts.
			return equipment.Values.Any(a=>a == ability);
		}

		private void OnClickPotion(int index, PotionDefinition potion)
		{
			// The potion's stat name must be a key in stats, or the indexer throws
			// KeyNotFoundException. Afterwards both the view and the matching potions entry are
			// cleared, so each potion is used once.
			var stat = stats[potion.stat];
			if(potion.doesModMax)
			{
				stat.value.GainMax(potion.modAmnt);
				EventLog.I.Log($"<color=green>Gained <b>+{potion.modAmnt} max {stat.def.name}</b>!</color>");
			}
			else
			{
				stat.value.Gain(potion.modAmnt);
				EventLog.I.Log($"<color=green>Gained <b>+{potion.modAmnt} {stat.def.name}</b>!</color>");
			}
			potionViews[index].SetPotion(null);
			potions[index] = null;
		}
	}
}
