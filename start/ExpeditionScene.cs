/*
 * Builds the expedition prototype scene in code: an event log, a beast generator with its stat
 * ranges and tags, player stat rows, equipment and potion slots, and one panel per phase (branch,
 * beast fight, reward, shop, rest, game over and win). Reusable pieces such as branch buttons,
 * tags, rewards and shop items are built as templates under a separate Prefabs root and handed to
 * pools. Everything is wired into a single ExpeditionProto component, and the scene root is
 * activated only after every reference is assigned.
 */
using System.Collections.Generic;
using BeastBreaker.Prototype;
using BeastBreaker.Resources;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
	/// <summary>
	/// The ExpeditionProto scene as its scene and prefab files would lay it out.
	/// </summary>
	public static class ExpeditionScene
	{
		public static void Build(Host host)
		{
			var prefabs = Kit.Root("Prefabs");
			var root = Kit.Root("ExpeditionProto");

			var logObj = Kit.Obj("EventLog", root);
			var log = logObj.AddComponent<EventLog>();
			log.logField = Kit.Text(logObj, "Log");
			log.scrollRect = logObj.AddComponent<ScrollRect>();
			// The host gets the same text field that the event log writes to.
			host.logText = log.logField;

			// Each generated beast stat is set as a min, max and add triple; for example, health
			// runs 10 to 16 with add 2, and flee 4 to 6 with add 0.
			var generator = Kit.Obj("BeastGenerator", root).AddComponent<ProtoBeastGenerator>();
			generator.healthMin = 10;
			generator.healthMax = 16;
			generator.healthAdd = 2;
			generator.scalesMin = 2;
			generator.scalesMax = 6;
			generator.scalesAdd = 1;
			generator.fleeMin = 4;
			generator.fleeMax = 6;
			generator.fleeAdd = 0;
			generator.attackCountMin = 1;
			generator.attackCountMax = 3;
			generator.attackCountAdd = 0;
			generator.attackDamageMin = 1;
			generator.attackDamageMax = 3;
			generator.attackDamageAdd = 0;
			// Each tag pairs a BeastTag id with the name and hint shown for it.
			generator.tags = new List<BeastTagData>
			{
				Tag("Hard to Avoid", BeastTag.HardToAvoid, "Its attacks are harder to avoid."),
				Tag("High Damage", BeastTag.HighDamage, "Its attacks deal at least 2 damage."),
				Tag("High Scales", BeastTag.HighScales, "It has 5 more scales."),
				Tag("Swarm", BeastTag.Swarm, "One attack zone for each point of health."),
				Tag("Many Attacks", BeastTag.ManyAttacks, "Two more attack zones, each weaker."),
				Tag("Lowers Speed", BeastTag.LowersSpeed, "You lose 1 speed when the fight starts."),
				Tag("Small Core", BeastTag.SmallCore, "Its core is harder to hit."),
				Tag("Strong Core", BeastTag.StrongCore, "It has 5 more health."),
				Tag("Lowers Mana", BeastTag.LowersMana, "Drains 1 mana each turn."),
				Tag("Covered in Circles", BeastTag.CoveredInCircles, "Scales cover more of the core."),
				Tag("Covered in Chambers", BeastTag.CoveredInChambers, "Each strike bounces twice."),
				Tag("Extra Money", BeastTag.ExtraMoney, "Broken scales drop twice the shards."),
				Tag("Heals", BeastTag.Heals, "Heals 2 health each turn."),
				Tag("Increases Damage", BeastTag.IncreasesDamage, "Its attacks grow stronger each turn."),
			};

			// Only Health and Actions pass a max, so only they get hasMax. Health and Shards
			// persist, and the first five are always shown. The list order is also the order in
			// which the stat rows are created below.
			var statDefs = new List<StatDefinition>
			{
				Stat("Health", 12, 12, persistent: true, alwaysShow: true),
				Stat("Shards", 20, persistent: true, alwaysShow: true),
				Stat("Actions", 3, 3, alwaysShow: true),
				Stat("Damage", 1, alwaysShow: true),
				Stat("Speed", 1, alwaysShow: true),
				Stat("Block", 0),
				Stat("AOE", 0),
				Stat("Stun", 0),
				Stat("Parry", 0),
				Stat("Pierce", 0),
				Stat("Pickup", 1),
				Stat("Precision", 0),
				Stat("Mana", 0),
			};
			var statsObj = Kit.Obj("Stats", root);
			// Each stat gets a row object named after it, holding a Name text and a StatView whose
			// value text the definition keeps.
			foreach (var def in statDefs)
			{
				var statObj = Kit.Obj(def.name, statsObj);
				Kit.Text(statObj, "Name", def.name);
				def.statView = statObj.AddComponent<StatView>();
				def.statView.valueText = Kit.Text(statObj, "Value");
			}

			var equipment = Kit.Obj("Equipment", root);
			var slots = new List<AbilityView>();
			// Slot order matters: the proto's slot fields below are taken from this list by index,
			// 0 for Blade through 5 for Tail Charm.
			foreach (var slot in new[] { "Blade", "Hilt", "Off-Hand", "Helmet", "Armor", "Tail Charm" })
			{
				slots.Add(AbilityViewObj(equipment, slot, false));
			}

			var potionsObj = Kit.Obj("Potions", root);
			// Three fixed, unpriced potion slots, each captioned with its own name.
			var potionViews = new PotionView[3];
			for (var i = 0; i < potionViews.Length; i++)
			{
				potionViews[i] = PotionViewObj(potionsObj, "Potion Slot " + (i + 1), false);
			}

			var branchObj = Kit.Obj("Branch", root, false);
			var branchView = branchObj.AddComponent<ProtoBranchView>();
			// The branch button is built once under Prefabs and given to the pool as its template.
			var branchButton = Kit.Obj("BranchButton", prefabs);
			var branchButtonView = branchButton.AddComponent<BranchButtonView>();
			branchButtonView.textField = Kit.Text(branchButton, "Text");
			branchButtonView.button = branchButton.AddComponent<Button>();
			branchView.branchPool = Kit.Pool(branchObj, "Choices", branchButton);
			var branchZone = branchObj.AddComponent<ProtoBranchViewController>();

			var beastObj = Kit.Obj("Beast", root, false);
			var beastView = beastObj.AddComponent<ProtoBeastView>();
			beastView.nameField = Kit.Text(beastObj, "Name");
			// Labels take a format string in which {value} and, where given, {max} are filled in.
			beastView.healthView = Kit.Label(beastObj, "Health", "{value}/{max}");
			beastView.scalesView = Kit.Label(beastObj, "Scales", "{value}/{max}");
			beastView.fleeView = Kit.Label(beastObj, "Turns Until Flee", "{value}/{max}");
			beastView.attackCountView = Kit.Label(beastObj, "Attack Zones", "{value}/{max}");
			beastView.attackCountView2 = Kit.Label(beastObj, "Attacks Threatening", "{value}");
			beastView.attackDamageView = Kit.Label(beastObj, "Attack Damage", "{value}");
			beastView.moneyView = Kit.Label(beastObj, "Shards on Ground", "{value}");
			beastView.stunAttackCount = Kit.Label(beastObj, "Stunned Attacks", "{value}");
			// Each Row returns the value text beside its "name:" caption for one of the chance
			// read-outs.
			beastView.coreChanceField = Row(beastObj, "Core Hit Chance");
			beastView.attackChanceField = Row(beastObj, "Avoid Attack Chance");
			beastView.moneyChanceField = Row(beastObj, "Pickup Chance");
			beastView.aimGoalField = Kit.Text(beastObj, "Aim Goal");
			var tagPrefab = Kit.Obj("Tag", prefabs);
			tagPrefab.AddComponent<ProtoBeastTagView>().textField = Kit.Text(tagPrefab, "Text");
			beastView.tagPool = Kit.Pool(beastObj, "Tags", tagPrefab);
			var beastZone = beastObj.AddComponent<ProtoBeastViewController>();
			// The beast controller shares the same generator and uses the six equipment slot views
			// as its ability buttons.
			beastZone.beastGenerator = generator;
			beastZone.abilityButtons = slots;
			beastZone.aimButton = Kit.Button(beastObj, "Aim", "Change Aim");
			beastZone.endTurnButton = Kit.Button(beastObj, "EndTurn", "Beast Turn");

			var rewardObj = Kit.Obj("Reward", root, false);
			Kit.Text(rewardObj, "Header", "Choose a reward");
			var rewardView = rewardObj.AddComponent<ProtoRewardView>();
			// The reward template is an unpriced ability view built under Prefabs.
			rewardView.rewardPool = Kit.Pool(rewardObj, "Rewards", AbilityViewObj(prefabs, "Reward", false).gameObject);
			rewardView.skipRewardButton = Kit.Button(rewardObj, "Skip", "Skip Reward");
			var rewardZone = rewardObj.AddComponent<ProtoRewardViewController>();

			var shopObj = Kit.Obj("Shop", root, false);
			Kit.Text(shopObj, "Header", "Shop");
			var shopView = shopObj.AddComponent<ProtoShopView>();
			// Shop templates are the priced variants, which add a Price text and put their button
			// on the root.
			shopView.potionPool = Kit.Pool(shopObj, "Potions", PotionViewObj(prefabs, "ShopPotion", true).gameObject);
			shopView.abilityPool = Kit.Pool(shopObj, "Abilities", AbilityViewObj(prefabs, "ShopAbility", true).gameObject);
			shopView.finishButton = Kit.Button(shopObj, "Finish", "Leave Shop");
			var shopZone = shopObj.AddComponent<ProtoShopViewController>();

			var restObj = Kit.Obj("Rest", root, false);
			var restZone = restObj.AddComponent<ProtoRestViewController>();
			restZone.button = Kit.Button(restObj, "Rest", "Rest");

			var gameOverObj = Kit.Obj("GameOver", root, false);
			Kit.Text(gameOverObj, "Header", "Expedition Over");
			var gameOverZone = gameOverObj.AddComponent<ProtoGameOverViewController>();
			gameOverZone.button = Kit.Button(gameOverObj, "Restart", "Restart");

			var gameWinObj = Kit.Obj("GameWin", root, false);
			Kit.Text(gameWinObj, "Header", "Expedition Complete");
			var gameWinZone = gameWinObj.AddComponent<ProtoGameWinViewController>();
			gameWinZone.button = Kit.Button(gameWinObj, "Restart", "Restart");

			var proto = Kit.Obj("Expedition", root).AddComponent<ExpeditionProto>();
			// Six beasts, one for each BeastType used here, each with a display name.
			proto.beasts = new List<BeastData>
			{
				Beast("Gloomfang", BeastType.Damage),
				Beast("Skitterling", BeastType.Speed),
				Beast("Ironhide", BeastType.Block),
				Beast("Stormwing", BeastType.Mana),
				Beast("Bramblejaw", BeastType.Pierce),
				Beast("Hexmoth", BeastType.Stun),
			};
			proto.statDefs = statDefs;
			// Ability and potion tables are read from CSV data files.
			proto.abilityCsv = Kit.Data("abilities.csv");
			proto.potionCsv = Kit.Data("potions.csv");
			proto.restZone = restZone;
			proto.shopZone = shopZone;
			proto.branchZone = branchZone;
			proto.beastZone = beastZone;
			proto.rewardZone = rewardZone;
			proto.gameOverZone = gameOverZone;
			proto.gameWinZone = gameWinZone;
			proto.slotBlade = slots[0];
			proto.slotHilt = slots[1];
			proto.slotOffHand = slots[2];
			proto.slotHelmet = slots[3];
			proto.slotArmor = slots[4];
			proto.slotTailCharm = slots[5];
			proto.potionViews = potionViews;

			// Activated only after every field above is set.
			root.SetActive(true);
		}

		static BeastTagData Tag(string displayName, BeastTag id, string hint)
		{
			return new BeastTagData { displayName = displayName, id = id, displayHint = hint };
		}

		static BeastData Beast(string name, BeastType type)
		{
			return new BeastData { name = name, type = type };
		}

		/// <summary>
		/// A max below zero means no maximum: the default -1 leaves hasMax false and startingMax at
		/// -1. The colour comes from the low 8 bits of the name's hash; a low byte of 0x40 gives
		/// hue 64/255 ≈ 0.25 and the colour (0.25, 0.75, 0.5).
		/// </summary>
		static StatDefinition Stat(string name, int start, int max = -1, bool persistent = false, bool alwaysShow = false)
		{
			var hue = (name.GetHashCode() & 0xff) / 255f;
			return new StatDefinition
			{
				name = name,
				color = new Color(hue, 1f - hue, 0.5f),
				startingValue = start,
				hasMax = max >= 0,
				startingMax = max,
				isPersistent = persistent,
				alwaysShow = alwaysShow,
			};
		}

		/// <summary>
		/// Builds a caption reading the name followed by a colon and returns the separate value
		/// text beside it.
		/// </summary>
		static TMP_Text Row(GameObject parent, string name)
		{
			var row = Kit.Obj(name, parent);
			Kit.Text(row, "Name", name + ":");
			return Kit.Text(row, "Value");
		}

		/// <summary>
		/// A small view with an Image background and a name text; each ability card uses four of
		/// them.
		/// </summary>
		static StatDefView StatDef(GameObject parent, string name)
		{
			var obj = Kit.Obj(name, parent);
			var view = obj.AddComponent<StatDefView>();
			view.bg = obj.AddComponent<Image>();
			view.nameField = Kit.Text(obj, "Name");
			return view;
		}

		/// <summary>
		/// Ability card with Full and Empty children, where Empty is captioned "Empty" plus the
		/// object name (for example "Empty Blade"). Priced cards add a Price text, and the button
		/// always sits on the root.
		/// </summary>
		static AbilityView AbilityViewObj(GameObject parent, string name, bool priced)
		{
			var obj = Kit.Obj(name, parent);
			var view = obj.AddComponent<AbilityView>();
			var full = Kit.Obj("Full", obj);
			view.fullObject = full;
			view.nameField = Kit.Text(full, "Name");
			view.slotField = Kit.Text(full, "Slot");
			view.type1View = StatDef(full, "Type1");
			view.type2View = StatDef(full, "Type2");
			view.comboView = StatDef(full, "Combo");
			view.costView = StatDef(full, "Cost");
			var empty = Kit.Obj("Empty", obj);
			Kit.Text(empty, "Text", "Empty " + name);
			view.emptyObject = empty;
			if (priced) view.priceField = Kit.Text(obj, "Price");
			view.button = obj.AddComponent<Button>();
			return view;
		}

		/// <summary>
		/// Unpriced potion slots show their own name as a Slot caption and put the button on the
		/// Full child. Priced shop potions have no caption, add a Price text and put the button on
		/// the root.
		/// </summary>
		static PotionView PotionViewObj(GameObject parent, string name, bool priced)
		{
			var obj = Kit.Obj(name, parent);
			var view = obj.AddComponent<PotionView>();
			if (!priced) Kit.Text(obj, "Slot", name);
			var full = Kit.Obj("Full", obj);
			view.fullObject = full;
			view.nameField = Kit.Text(full, "Name");
			view.detailField = Kit.Text(full, "Detail");
			if (priced) view.priceField = Kit.Text(obj, "Price");
			view.button = (priced ? obj : full).AddComponent<Button>();
			return view;
		}
	}
}
