/*
 * Assembles the region map in code and hands it to the host. Build registers the game settings
 * asset, creates the inactive Prefabs and Region roots, and builds the canvas panels, the cell
 * view and the region generator. It then wires them, together with the object definitions, beasts,
 * elements and companions, into one RegionViewController. Last it installs the host's showWorld
 * and waiting callbacks and activates the Region root. ShowMap later reads the pooled cell views
 * back to print the map as text, matching each icon to its definition by color.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BeastBreaker;
using BeastBreaker.BeastEffects;
using BeastBreaker.Beasts;
using BeastBreaker.Companions;
using BeastBreaker.RegionObjects;
using BeastBreaker.Resources;
using BeastBreaker.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using BeastDefinition = BeastBreaker.RegionObjects.BeastDefinition;

namespace Start
{
	/// <summary>
	/// The region map scene (RegionViewController) as its scene, prefab and asset files would lay it
	/// out.
	/// </summary>
	public static class RegionScene
	{
		/// <summary>
		/// Spacing of cells in world units; ShowMap uses half of it, 25, as its column step.
		/// </summary>
		const float CellWidth = 50f;

		public static void Build(Host host)
		{
			// Done first, well before the Region root is activated at the end of Build.
			UnityEngine.Resources.Register("Settings/Game", GameSettingsAsset());

			// Prefabs is never activated here, so the templates built under it stay dormant and
			// only feed pools and the beast list.
			var prefabs = Kit.Root("Prefabs");
			var root = Kit.Root("Region");

			Kit.Obj("ReactionTree", root).AddComponent<ReactionTree>();

			var camera = FightScene.WorldCamera(root, "RegionCamera", -1000f).camera;

			// Built with a RectTransform directly, since Kit.Obj gives a plain Transform; the
			// canvas is sized to 1920 by 1080.
			var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
			canvas.transform.SetParent(root.transform, false);
			((RectTransform)canvas.transform).sizeDelta = new Vector2(1920f, 1080f);

			var statsView = Stats(canvas);
			var beastStatsView = FightScene.BeastStats(canvas, prefabs);
			var bonusObj = Kit.Obj("CrystalBonuses", canvas);
			Kit.Text(bonusObj, "Header", "Crystal bonuses:");
			var bonusView = bonusObj.AddComponent<CrystalBonusView>();
			// The bonus text template lives under prefabs; the pool that instantiates it sits
			// under the bonus panel.
			var bonusText = Kit.Obj("Bonus", prefabs).AddComponent<TextMeshProUGUI>();
			bonusView.textPool = Kit.Pool(bonusObj, "Bonuses", bonusText.gameObject);

			var choice = FightScene.Choice(canvas, prefabs);

			var companionObj = Kit.Obj("Companions", canvas);
			var companionView = companionObj.AddComponent<CompanionView>();
			var listHeader = Kit.Text(companionObj, "Header", "Companions:").gameObject;
			// Companion button template: a text, a button and a strikethrough child that starts
			// hidden.
			var companionButton = Kit.Obj("Companion", prefabs);
			var buttonView = companionButton.AddComponent<CompanionButtonView>();
			buttonView.textField = Kit.Text(companionButton, "Text");
			buttonView.button = companionButton.AddComponent<Button>();
			buttonView.strikethrough = Kit.Obj("Strikethrough", companionButton, false);
			companionView.buttonPool = Kit.Pool(companionObj, "Buttons", companionButton);
			companionView.promptHeader = Kit.Text(companionObj, "PromptHeader");
			companionView.promptField = Kit.Text(companionObj, "PromptText");
			companionView.cancelButton = Kit.Button(companionObj, "Cancel", "Cancel");
			// Splits the panel into two groups: the header and button pool in one, the prompt
			// header, prompt text and cancel button in the other.
			companionView.choiceObjects = new[] { listHeader, companionView.buttonPool.gameObject };
			companionView.promptObjects = new[] { companionView.promptHeader.gameObject, companionView.promptField.gameObject, companionView.cancelButton.gameObject };
			var companions = companionObj.AddComponent<CompanionViewController>();
			companions.view = companionView;

			// Starts hidden; only its end text and restart button are wired.
			var gameOverObj = Kit.Obj("RegionOver", canvas, false);
			var gameOver = gameOverObj.AddComponent<FightOverViewController>();
			gameOver.endText = Kit.Text(gameOverObj, "EndText");
			gameOver.restartButton = Kit.Button(gameOverObj, "Restart", "Restart");

			var viewObj = Kit.Obj("RegionView", root);
			var view = viewObj.AddComponent<RegionView>();
			view.cellWidth = CellWidth;
			view.stampInfo = new StampInfo();
			// Cell template: the fog child starts visible and the object child hidden, with a
			// SpriteRenderer as the object's icon.
			var cell = Kit.Obj("Cell", prefabs);
			var cellView = cell.AddComponent<RegionCellView>();
			cellView.fogOfWar = Kit.Obj("FogOfWar", cell);
			var objectObj = Kit.Obj("Object", cell, false);
			cellView.objectView = objectObj.AddComponent<RegionObjectView>();
			cellView.objectView.icon = objectObj.AddComponent<SpriteRenderer>();
			view.cellPool = Kit.Pool(viewObj, "Cells", cell);
			var avatar = Kit.Obj("TravelAvatar", viewObj);
			avatar.AddComponent<TravelAvatar>();

			// Keyed by asset name, so every lookup below must use the exact names given in
			// Definitions.
			var defs = Definitions();
			var generator = Kit.Obj("RegionGenerator", root).AddComponent<RegionGenerator>();
			generator.gridSize = 5;
			generator.settlementDef = defs["Settlement"];
			// Each entry gives a min and max count: exactly one settlement and one beast, three to
			// six crystals, and possibly no lure at all.
			generator.objects = new List<RegionGenerator.GenerateObject>
			{
				Entry(defs["Settlement"], 1, 1),
				Entry(defs["Beast"], 1, 1),
				Entry(defs["Crystal"], 3, 6),
				Entry(defs["One Food"], 4, 7),
				Entry(defs["Two Food"], 2, 4),
				Entry(defs["Three Food"], 1, 3),
				Entry(defs["Lure"], 0, 2),
				Entry(defs["Obstacle"], 6, 10),
				Entry(defs["Tower"], 1, 3),
			};

			var controller = Kit.Obj("RegionViewController", root).AddComponent<RegionViewController>();
			controller.view = view;
			controller.statsView = statsView;
			controller.generator = generator;
			controller.beastStatsView = beastStatsView;
			controller.bonusView = bonusView;
			controller.choice = choice;
			controller.companions = companions;
			controller.gameOver = gameOver;
			controller.regionCamera = camera;
			controller.avatar = avatar.transform;
			controller.settlementDef = defs["Settlement"];
			controller.beastDef = defs["Beast"];
			controller.crystalDef = defs["Crystal"];
			// Both beast prefabs are built under the inactive prefabs root.
			controller.possibleBeasts = new List<BeastBreaker.Beasts.Beast>
			{
				BeastPrefabs.Build("RiggedBoar", prefabs.transform),
				BeastPrefabs.Build("RiggedFrog", prefabs.transform),
			};
			controller.possibleElements = new List<BeastElement>
			{
				FightScene.Element("Ember", RegionStats.EssenceType.Explosive),
				FightScene.Element("Venom", RegionStats.EssenceType.Poison),
				FightScene.Element("Corrosion", RegionStats.EssenceType.Acid),
			};
			controller.availableCompanions = Companions(defs);
			controller.beastLevel = 3;
			// The companion controller gets a back reference to the region controller it was just
			// handed to.
			companions.region = controller;

			// showWorld prints the map over all ten definitions; waiting is true while the choice
			// panel is active or the ReactionTree singleton is not resolving.
			host.showWorld = () => ShowMap(controller, defs.Values);
			host.waiting = () => choice.gameObject.activeSelf || !VoSingleton<ReactionTree>.I.isResolving;
			// Activated last, so components under the root start with every field above already
			// set.
			root.SetActive(true);
		}

		static GameSettings GameSettingsAsset()
		{
			var settings = ScriptableObject.CreateInstance<GameSettings>();
			settings.name = "Game";
			// Six default beast effects, each tied to the equipment type of the same name.
			settings.defaultBeastEffects = new List<BeastEffectDefinition>
			{
				Effect<BE_StunDefinition>("BE_Stun", "Stun", RegionStats.EquipmentType.Stun),
				Effect<BE_SlowDefinition>("BE_Slow", "Slow", RegionStats.EquipmentType.Slow),
				Effect<BE_BurnDefinition>("BE_Burn", "Burn", RegionStats.EquipmentType.Burn),
				Effect<BE_ScarDefinition>("BE_Scar", "Scar", RegionStats.EquipmentType.Scar),
				Effect<BE_WeakenDefinition>("BE_Weaken", "Weaken", RegionStats.EquipmentType.Weaken),
				Effect<BE_AngerDefinition>("BE_Anger", "Anger", RegionStats.EquipmentType.Anger),
			};
			return settings;
		}

		static T Effect<T>(string name, string displayName, RegionStats.EquipmentType match) where T : BeastEffectDefinition
		{
			// Generic so each effect is created as its concrete definition type while sharing the
			// naming and equipment match setup.
			var effect = ScriptableObject.CreateInstance<T>();
			effect.name = name;
			effect.displayName = displayName;
			effect.equipmentMatch = match;
			return effect;
		}

		/// <summary>
		/// The region object assets, each named after its class, with the symbol the map shows for it.
		/// </summary>
		static Dictionary<string, RegionObjectDefinition> Definitions()
		{
			// Ten definitions: Obstacle is shown as Mountain, only Settlement, Tower and Obstacle
			// are always visible, and only Obstacle blocks paths.
			var settlement = Def<SettlementDefinition>("Settlement", "Settlement", new Color(0.2f, 0.5f, 1f), alwaysVisible: true);
			var beast = Def<BeastDefinition>("Beast", "Beast", new Color(0.9f, 0.1f, 0.1f));
			var crystal = Def<CrystalDefinition>("Crystal", "Crystal", new Color(0.7f, 0.2f, 0.9f));
			var lure = Def<LureDefinition>("Lure", "Lure", new Color(1f, 0.6f, 0.8f));
			var tower = Def<TowerDefinition>("Tower", "Tower", new Color(0.8f, 0.7f, 0.4f), alwaysVisible: true);
			var obstacle = Def<ObstacleDefinition>("Obstacle", "Mountain", new Color(0.5f, 0.5f, 0.5f), blocksPath: true, alwaysVisible: true);
			var tracks = Def<TracksDefinition>("Tracks", "Tracks", new Color(0.5f, 0.3f, 0.1f));
			// Food definitions reuse the name as display name and carry food values 1, 2 and 3.
			var oneFood = Food<OneFoodDefinition>("One Food", 1, new Color(0.6f, 0.9f, 0.3f));
			var twoFood = Food<TwoFoodDefinition>("Two Food", 2, new Color(0.4f, 0.8f, 0.2f));
			var threeFood = Food<ThreeFoodDefinition>("Three Food", 3, new Color(0.2f, 0.7f, 0.1f));
			beast.crystalDef = crystal;
			beast.lureDef = lure;
			beast.settlementDef = settlement;
			beast.tracksDef = tracks;
			beast.crystalShake = Kit.Shake("Crystal Shake");
			beast.stepShake = Kit.Shake("Beast Step Shake");
			// Near records a minDist on the first definition toward the second; for example, beast
			// gets minDist 5 toward settlement, and crystal also gets one toward other crystals.
			Near(beast, settlement, 5);
			Near(crystal, settlement, 2);
			Near(crystal, beast, 2);
			Near(crystal, crystal, 3);
			Near(lure, settlement, 3);
			Near(obstacle, settlement, 2);
			Near(tower, settlement, 3);
			Near(tower, tower, 4);
			// ToDictionary throws on duplicate names, so all ten names must stay distinct; colors
			// must stay distinct too, because ShowMap finds a definition by its icon color.
			return new RegionObjectDefinition[] { settlement, beast, crystal, oneFood, twoFood, threeFood, lure, obstacle, tower, tracks }
				.ToDictionary(d => d.name);
		}

		static T Def<T>(string name, string displayName, Color color, bool blocksPath = false, bool alwaysVisible = false) where T : RegionObjectDefinition
		{
			var def = ScriptableObject.CreateInstance<T>();
			def.name = name;
			def.displayName = displayName;
			def.color = color;
			def.blocksPath = blocksPath;
			def.alwaysVisible = alwaysVisible;
			// A fresh list per definition, so Near can add relationships without two definitions
			// sharing one list.
			def.relationships = new List<RegionObjectDefinition.SpawnRelationship>();
			return def;
		}

		static T Food<T>(string name, int value, Color color) where T : FoodDefinition
		{
			var def = Def<T>(name, name, color);
			def.foodValue = value;
			return def;
		}

		static void Near(RegionObjectDefinition def, RegionObjectDefinition other, int minDist)
		{
			def.relationships.Add(new RegionObjectDefinition.SpawnRelationship { otherObject = other, minDist = minDist });
		}

		static RegionGenerator.GenerateObject Entry(RegionObjectDefinition def, int min, int max)
		{
			return new RegionGenerator.GenerateObject { objectDef = def, minCount = min, maxCount = max };
		}

		static List<CompanionDefinition> Companions(Dictionary<string, RegionObjectDefinition> defs)
		{
			// Some companions need definitions from the map; the perfumer also gets the five
			// definitions listed as indestructible.
			var courier = Companion<CourierDefinition>("Courier", "Send the courier to the settlement to craft from afar.");
			courier.settlementDef = defs["Settlement"];
			var miner = Companion<MinerDefinition>("Miner", "Send the miner to a known crystal to destroy it.");
			miner.crystalDef = defs["Crystal"];
			var perfumer = Companion<PerfumerDefinition>("Perfumer", "Send the perfumer to a visible cell to lay a lure.");
			perfumer.lureDef = defs["Lure"];
			perfumer.indestructableDefs = new[] { defs["Settlement"], defs["Beast"], defs["Crystal"], defs["Obstacle"], defs["Tower"] };
			var researcher = Companion<ResearcherDefinition>("Researcher", "Send the researcher to tracks or a crystal you have seen.");
			researcher.tracksDef = defs["Tracks"];
			researcher.crystalDef = defs["Crystal"];
			return new List<CompanionDefinition>
			{
				Companion<ClimberDefinition>("Climber", "Send the climber up a mountain to see far."),
				courier,
				Companion<ForagerDefinition>("Forager", "Send the forager to gather food on a cell and around it."),
				Companion<MailCarrierDefinition>("Mail Carrier", "Replace your base equipment."),
				miner,
				perfumer,
				researcher,
				Companion<ScoutDefinition>("Scout", "Send the scout to look around a cell."),
			};
		}

		static T Companion<T>(string name, string hint) where T : CompanionDefinition
		{
			var def = ScriptableObject.CreateInstance<T>();
			def.name = name;
			def.displayName = name;
			def.placementHint = hint;
			return def;
		}

		static RegionStatsView Stats(GameObject parent)
		{
			// Turns, Materials and Gear show a bare value, while Recon and Crystals Eaten show
			// value over max; Kit.Label appends the colon to each name.
			var obj = Kit.Obj("RegionStats", parent);
			var stats = obj.AddComponent<RegionStatsView>();
			stats.turnsView = Kit.Label(obj, "Turns", "{value}");
			stats.foodView = Kit.Label(obj, "Materials", "{value}");
			stats.gearView = Kit.Label(obj, "Gear", "{value}");
			stats.reconView = Kit.Label(obj, "Recon", "{value}/{max}");
			stats.crystalView = Kit.Label(obj, "Crystals Eaten", "{value}/{max}");
			stats.baseGearField = Kit.Text(obj, "BaseGear");
			stats.essenceField = Kit.Text(obj, "Essence");
			stats.item1Field = Kit.Text(obj, "Item1");
			stats.item2Field = Kit.Text(obj, "Item2");
			stats.item3Field = Kit.Text(obj, "Item3");
			return stats;
		}

		/// <summary>
		/// Keys must match definition names: the legend in ShowMap calls First for each key and
		/// throws if none matches, and a missing key throws when a cell's icon is looked up.
		/// </summary>
		static readonly Dictionary<string, char> symbols = new Dictionary<string, char>
		{
			{ "Settlement", 'S' }, { "Beast", 'B' }, { "Crystal", 'C' }, { "One Food", '1' }, { "Two Food", '2' }, { "Three Food", '3' },
			{ "Lure", 'L' }, { "Obstacle", '#' }, { "Tower", 'T' }, { "Tracks", ':' },
		};

		/// <summary>
		/// Prints the map as the cell views draw it: a row of cells per line, each at its world point
		/// (tap x y), marked ~ under fog, @ where the avatar stands, then the icon it shows.
		/// </summary>
		static void ShowMap(RegionViewController controller, IEnumerable<RegionObjectDefinition> defs)
		{
			// Reads the cells from the view's pool; with no cells it returns before cells[0] is
			// touched.
			var cells = controller.view.cellPool.GetAll<RegionCellView>();
			if (cells.Count == 0) return;
			var step = CellWidth / 2f;
			var size = cells[0].cell.region.size;
			// Columns are half cells: with size 5, width is 21, giving columns 0 to 20, and column
			// 10 is x 0.
			var width = 4 * size + 1;
			Console.WriteLine("  Map (tap x y: x above, halfway between two labels on offset rows, y at the left; @ you, ~ fog, " + string.Join(", ", symbols.Select(s => s.Value + " " + defs.First(d => d.name == s.Key).displayName)) + "):");
			// Every column takes four characters plus five spare, so the last column's icon index,
			// width*4, still fits.
			var header = new char[width * 4 + 5];
			Array.Fill(header, ' ');
			// Labels go on every other column: with size 5 and step 25, column 0 reads -250,
			// column 10 reads 0 and column 20 reads 250, each right-aligned so it ends under its
			// column's icon character.
			for (var c = 0; c < width; c += 2)
			{
				var label = ((c - 2 * size) * step).ToString("0");
				label.CopyTo(0, header, c * 4 + 5 - label.Length, label.Length);
			}
			// The eight-character prefix matches the row prefix of two spaces, a four-wide y and
			// two spaces, keeping the columns aligned.
			Console.WriteLine("    x:  " + new string(header).TrimEnd());
			// Rows group cells by rounded local y, highest first, so the top printed line is the
			// highest row.
			var rows = cells.GroupBy(v => Mathf.RoundToInt(v.transform.localPosition.y)).OrderByDescending(g => g.Key);
			foreach (var row in rows)
			{
				var line = new char[width * 4 + 5];
				Array.Fill(line, ' ');
				foreach (var view in row)
				{
					// Maps x back to a column: x -250 with step 25 and size 5 gives -10 + 10 = 0.
					// x must stay within 2*size steps of 0, or the index leaves the array.
					var c = Mathf.RoundToInt(view.transform.localPosition.x / step) + 2 * size;
					// Fog wins over the avatar: a fogged cell shows ~ even where the avatar
					// stands.
					var mark = view.fogOfWar.activeSelf ? '~' : controller.avatar.localPosition == view.transform.localPosition ? '@' : ' ';
					// An inactive object view shows '.', otherwise the symbol of the first
					// definition whose color equals the icon's color.
					var icon = view.objectView.gameObject.activeSelf ? symbols[defs.First(d => d.color == view.objectView.icon.color).name] : '.';
					// Mark and icon fill the last two of the column's four characters.
					line[c * 4 + 3] = mark;
					line[c * 4 + 4] = icon;
				}
				Console.WriteLine("  " + row.Key.ToString().PadLeft(4) + "  " + new string(line).TrimEnd());
			}
		}
	}
}
