/*
 * Assembles the fight scene in code and wires it to the host. Build first names the physics layers
 * and registers the two settings assets. Then it creates the managers, camera, arena, canvas UI
 * and setup component with its avatar, beast, element and weapons, followed by the extras, using
 * the static helpers below for repeated pieces. Templates go under the Prefabs root and live
 * objects under TestSetup. Last it installs the host hooks: a per-frame projectile logger, the
 * world printout for show, and the waiting test that tells the host when the scene needs the next
 * command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BeastBreaker;
using BeastBreaker.Arenas;
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Effects;
using BeastBreaker.Player;
using BeastBreaker.Player.Weapons;
using BeastBreaker.Resources;
using BeastBreaker.UI;
using UnityEngine;
using UnityEngine.UI;
using Avatar = BeastBreaker.Player.Avatar;

namespace Start
{
	/// <summary>
	/// The TestSetup scene (the fight) as its scene and prefab files would lay it out.
	/// </summary>
	public static class FightScene
	{
		public static void Build(Host host)
		{
			// Layer names come from GameLayer before the settings asset is made, because
			// GameSettingsAsset looks its masks up by those names.
			foreach (GameLayer layer in Enum.GetValues(typeof(GameLayer)))
			{
				LayerMask.SetLayerName((int)layer, layer.ToString());
			}
			UnityEngine.Resources.Register("Settings/Game", GameSettingsAsset());
			UnityEngine.Resources.Register("Settings/Visuals", VisualSettingsAsset());

			// Prefabs receives the templates built below (avatar, beast, option and modifier
			// views, weapons), kept apart from the live TestSetup tree.
			var prefabs = Kit.Root("Prefabs");
			var root = Kit.Root("TestSetup");

			var gameManager = Kit.Obj("GameManager", root).AddComponent<GameManager>();
			var reactionTree = Kit.Obj("ReactionTree", root).AddComponent<ReactionTree>();
			Kit.Obj("World", root).AddComponent<World>();
			Kit.Obj("DeviceManager", root).AddComponent<DeviceManager>();

			// The same WorldCamera, placed at z -5000, goes to the game manager here and to the
			// view controller below.
			var worldCamera = WorldCamera(root, "WorldCamera", -5000f);
			gameManager.worldCamera = worldCamera.camera;

			var fightManager = Kit.Obj("FightManager", root).AddComponent<FightManager>();
			var arena = Kit.Obj("Arena", root).AddComponent<Arena>();
			// Each wall is a bare BoxCollider2D on the Wall layer under the arena, named after its
			// side, e.g. TopWall.
			arena.topWall = Wall(arena, "Top");
			arena.bottomWall = Wall(arena, "Bottom");
			arena.leftWall = Wall(arena, "Left");
			arena.rightWall = Wall(arena, "Right");
			fightManager.arena = arena;
			gameManager.fightManager = fightManager;

			// The canvas is created with a RectTransform so its transform can be cast; that 1920
			// by 1080 rect is what the view controller gets as canvasTransform.
			var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
			canvas.transform.SetParent(root.transform, false);
			var canvasRect = (RectTransform)canvas.transform;
			canvasRect.sizeDelta = new Vector2(1920f, 1080f);

			var fightUi = Kit.Obj("FightUI", canvas);
			var view = fightUi.AddComponent<FightView>();
			var playfield = new GameObject("Playfield", typeof(RectTransform));
			playfield.transform.SetParent(canvas.transform, false);
			view.playfield = (RectTransform)playfield.transform;
			view.playfield.sizeDelta = new Vector2(1200f, 960f);
			var fightViewController = fightUi.AddComponent<FightViewController>();
			fightViewController.view = view;
			fightViewController.worldCamera = worldCamera;
			fightViewController.canvasTransform = canvasRect;
			fightViewController.fightManager = fightManager;
			fightViewController.beastView = BeastStats(fightUi, prefabs);
			fightViewController.fleeView = Kit.Label(fightUi, "Turns Until Flee", "{value}");
			fightViewController.damageFlashGroup = Kit.Obj("DamageFlash", fightUi).AddComponent<CanvasGroup>();
			// This panel is one of the two the host's waiting test checks below: while it is
			// active the host stops settling and reads a command.
			var fightOverObj = Kit.Obj("FightOver", fightUi, false);
			var fightOver = fightOverObj.AddComponent<FightOverViewController>();
			fightOver.endText = Kit.Text(fightOverObj, "EndText");
			fightOver.restartButton = Kit.Button(fightOverObj, "Restart", "Restart");
			fightViewController.fightOver = fightOver;

			var choice = Choice(canvas, prefabs);

			var weapons = Kit.Obj("Weapons", canvas);
			var setup = Kit.Obj("Setup", root).AddComponent<TestSetup>();
			setup.avatarPrefab = AvatarPrefab(prefabs);
			setup.possibleBeasts = new[] { BeastPrefabs.Build(host.Option("beast", "RiggedBoar"), prefabs.transform) };
			setup.possibleElements = new[] { Element("Ember", RegionStats.EssenceType.Explosive) };
			setup.choiceController = choice;
			// Any sword option other than 2, 3 or 4, including the default 1, builds the plain
			// sword; 2 builds the same sword with its flag set.
			setup.sword = host.Option("sword", "1") switch
			{
				"2" => Weapons.Sword(weapons, prefabs.transform, true),
				"3" => Weapons.Sword3(weapons, prefabs.transform),
				"4" => Weapons.Sword4(weapons, prefabs.transform),
				_ => Weapons.Sword(weapons, prefabs.transform),
			};
			setup.bow = Weapons.Bow(weapons, prefabs.transform);
			setup.daggers = Weapons.Daggers(weapons, prefabs.transform);
			setup.hammer = Weapons.Hammer(weapons, prefabs.transform);
			setup.spellbook = Weapons.Spellbook(weapons, prefabs.transform);

			FightExtras.Build(root, canvas, prefabs.transform);

			// Holds every projectile already hooked. HashSet.Add returns false for one seen
			// before, so Where(watched.Add) lets each projectile through only on the first frame
			// it appears and its three handlers are attached once.
			var watched = new HashSet<Projectile>();
			host.afterFrame = () =>
			{
				foreach (var projectile in Projectile.allProjectiles.Where(watched.Add).ToList())
				{
					projectile.onTakeStep += (step, path) => Console.WriteLine($"  {projectile.name} step {step} at {Host.Point(projectile.transform.position)}");
					projectile.onAoeOverlap += (entities, path) => Console.WriteLine($"  {projectile.name}'s area catches {Names(entities)}");
					// The impact verb is picked in order: pierce wins over bounce, and anything
					// else reads as a hit.
					projectile.onImpact += (impact, path) => Console.WriteLine($"  {projectile.name} {(impact.isPierce ? "pierces" : impact.isBounce ? "bounces off" : "hits")} {Names(impact.hitEntities)} at {Host.Point(impact.pos)}");
				}
			};
			host.showWorld = () => ShowWorld(fightManager);
			// The host settles frames until this is true: a region choice is up, the fight-over
			// panel is up, or the avatar awaits a shot.
			host.waiting = () => choice.gameObject.activeSelf || fightOver.gameObject.activeSelf || AwaitsShot(fightManager);
			root.SetActive(true);
			// Post-increment: on the first fight build fightsBuilt is 0, so the random state is
			// reseeded from the seed option after construction and draws made while building don't
			// shift the fight. Later builds, such as a restart, find 1 or more and keep the
			// running sequence.
			if (host.fightsBuilt++ == 0) UnityEngine.Random.InitState(int.Parse(host.Option("seed", "1")));
		}

		/// <summary>
		/// An impact or overlap with no entities is reported as hitting a wall; otherwise the
		/// entity names are joined by commas.
		/// </summary>
		static string Names(List<Entity> entities)
		{
			return entities.Count == 0 ? "a wall" : string.Join(", ", entities.Select(e => e.name));
		}

		/// <summary>
		/// Nothing is printed before a beast exists.
		/// </summary>
		static void ShowWorld(FightManager fightManager)
		{
			if (fightManager.beast == null) return;
			Console.WriteLine("  World:");
			var avatar = fightManager.avatar;
			Console.WriteLine($"    Avatar at {Host.Point(avatar.transform.position)}  health {avatar.entity.health.amount}/{avatar.entity.health.max}");
			// Inactive parts are included so they are listed as hidden. A material name is added
			// only when the inner tile's renderer shows a material other than the tile's own.
			foreach (var part in fightManager.beast.GetComponentsInChildren<Entity>(true))
			{
				var tile = part.GetComponent<Tile>()?.innerTile;
				var shown = tile?.meshRenderer.sharedMaterial;
				Console.WriteLine($"    {part.name} at {Host.Point(part.transform.position)}  " + State(part) + (shown != null && shown != tile.material ? "  " + shown.name : ""));
			}
			// Only attacks whose mesh renderer is enabled are listed, with their collider corners
			// turned into world points.
			foreach (var attack in fightManager.beast.GetComponentsInChildren<BeastAttack>().Where(a => a.meshGenerator.meshRenderer.enabled))
			{
				var corners = attack.GetComponent<PolygonCollider2D>().points.Select(p => Host.Point(attack.transform.TransformPoint(p)));
				Console.WriteLine($"    {attack.name} attack over " + string.Join(" ", corners));
			}
			// Takes spawned objects other than the beast's own spawnable that have an active
			// effect, sorted by x, then y, then scale, so the order of the printout follows
			// positions and not spawn order.
			foreach (var spawned in Spawnable.allSpawnables.Where(s => s != fightManager.beast.spawnable && s.activeEffect != null)
				.OrderBy(s => s.transform.position.x).ThenBy(s => s.transform.position.y).ThenBy(s => s.transform.localScale.x).ToList())
			{
				var attack = spawned.GetComponentInChildren<BeastAttack>(true);
				Console.WriteLine($"    {spawned.name} at {Host.Point(spawned.transform.position)}  size {spawned.transform.localScale.x:0.##}"
					+ (spawned.entity != null ? "  " + State(spawned.entity) : "")
					+ (attack == null ? "" : attack.gameObject.activeInHierarchy && attack.meshGenerator.meshRenderer.enabled ? "  attack shown" : "  attack hidden"));
				foreach (var part in spawned.GetComponentsInChildren<Entity>(true).Where(e => e != spawned.entity))
				{
					Console.WriteLine($"      {part.name} at {Host.Point(part.transform.position)}  " + State(part));
				}
			}
		}

		/// <summary>
		/// Inactivity wins over health: a part in an inactive hierarchy reads hidden even if alive,
		/// and an active dead part reads destroyed.
		/// </summary>
		static string State(Entity part)
		{
			return !part.gameObject.activeInHierarchy ? "hidden" : part.isAlive ? $"health {part.health.amount}" : "destroyed";
		}

		/// <summary>
		/// True only while the fight is not over, the avatar is in its input phase with no
		/// projectiles resolving, no reaction tree is resolving and the engine is idle; a finished
		/// fight maps the avatar to null, making it false.
		/// </summary>
		static bool AwaitsShot(FightManager fightManager)
		{
			var avatar = fightManager.isFightOver ? null : fightManager.avatar;
			return avatar != null && avatar.phase == Avatar.Phase.RESOLVING_INPUT && !avatar.projectilesResolving
				&& !fightManager.isResolvingReactionTree && !Engine.busy;
		}

		static GameSettings GameSettingsAsset()
		{
			var settings = ScriptableObject.CreateInstance<GameSettings>();
			settings.name = "Game";
			// The solid layers serve as the base collision that is added and, by name, as the
			// avatar's mask; the damage mask keeps only the three beast body layers, leaving Wall
			// and BeastBarrier out.
			var solid = new List<GameLayer> { GameLayer.Wall, GameLayer.BeastBarrier, GameLayer.BeastCore, GameLayer.BeastScale, GameLayer.BeastOrgan };
			settings.baseCollision = new CollisionModifier { type = CollisionModifier.Type.Add, layers = solid };
			settings.avatarCollisionMask = LayerMask.GetMask(solid.ConvertAll(l => l.ToString()).ToArray());
			settings.damageCollisionMask = LayerMask.GetMask("BeastCore", "BeastScale", "BeastOrgan");
			settings.removeBlockAtEndOfTurn = true;
			settings.defaultBeastEffects = new List<BeastEffectDefinition>();
			return settings;
		}

		static VisualSettings VisualSettingsAsset()
		{
			var settings = ScriptableObject.CreateInstance<VisualSettings>();
			settings.name = "Visuals";
			settings.varPositiveColor = Color.green;
			settings.varNegativeColor = Color.red;
			settings.hoverColor = Color.yellow;
			settings.genericStamp = new StampInfo();
			return settings;
		}

		/// <summary>
		/// Tagged MainCamera so Camera.main finds it; the host's aim and tap commands convert
		/// coordinates through Camera.main.
		/// </summary>
		internal static WorldCamera WorldCamera(GameObject root, string name, float z)
		{
			var cameraObj = Kit.Obj(name, root);
			cameraObj.tag = "MainCamera";
			cameraObj.transform.position = new Vector3(0f, 0f, z);
			var camera = cameraObj.AddComponent<Camera>();
			var worldCamera = cameraObj.AddComponent<WorldCamera>();
			worldCamera.camera = camera;
			worldCamera.shaker = cameraObj.AddComponent<VoShake>();
			return worldCamera;
		}

		/// <summary>
		/// The option view is built once under the prefabs root and handed to a pool inside the
		/// choice panel, which starts from the view the controller is given.
		/// </summary>
		internal static RegionChoiceViewController Choice(GameObject canvas, GameObject prefabs)
		{
			var choiceObj = Kit.Obj("Choice", canvas, false);
			var choiceView = choiceObj.AddComponent<RegionChoiceView>();
			choiceView.headerField = Kit.Text(choiceObj, "Header");
			var option = Kit.Obj("Option", prefabs);
			var optionView = option.AddComponent<RegionChoiceOptionView>();
			optionView.textField = Kit.Text(option, "Text");
			optionView.button = option.AddComponent<Button>();
			choiceView.optionPool = Kit.Pool(choiceObj, "Options", option);
			var choice = choiceObj.AddComponent<RegionChoiceViewController>();
			choice.view = choiceView;
			return choice;
		}

		/// <summary>
		/// Name and display name are the same string, and essenceMatch holds the given essence
		/// type.
		/// </summary>
		internal static BeastElement Element(string name, RegionStats.EssenceType essence)
		{
			var element = ScriptableObject.CreateInstance<BeastElement>();
			element.name = name;
			element.displayName = name;
			element.essenceMatch = essence;
			return element;
		}

		static BoxCollider2D Wall(Arena arena, string name)
		{
			var wall = Kit.Obj(name + "Wall", arena.gameObject);
			wall.layer = (int)GameLayer.Wall;
			return wall.AddComponent<BoxCollider2D>();
		}

		/// <summary>
		/// Level, aggro, strength and defence are labels with a {value} placeholder; the modifier
		/// view is a template under prefabs fed to a pool, and the unknown element carries no
		/// essence.
		/// </summary>
		internal static BeastStatsView BeastStats(GameObject parent, GameObject prefabs)
		{
			var obj = Kit.Obj("BeastStats", parent);
			var stats = obj.AddComponent<BeastStatsView>();
			stats.nameField = Kit.Text(obj, "Name");
			var elementObj = Kit.Obj("Element", obj);
			stats.elementView = elementObj.AddComponent<BeastElementView>();
			stats.elementView.nameField = Kit.Text(elementObj, "Name");
			stats.elementView.icon = Kit.Obj("Icon", elementObj).AddComponent<Image>();
			stats.elementView.banner = Kit.Obj("Banner", elementObj).AddComponent<Image>();
			stats.levelView = Kit.Label(obj, "Level", "{value}");
			stats.aggView = Kit.Label(obj, "Aggro", "{value}");
			stats.strView = Kit.Label(obj, "Strength", "{value}");
			stats.defView = Kit.Label(obj, "Defense", "{value}");
			var modifier = Kit.Obj("Modifier", prefabs);
			modifier.AddComponent<BeastModifierView>().textField = Kit.Text(modifier, "Text");
			stats.modifierPool = Kit.Pool(obj, "Modifiers", modifier);
			stats.unknownElement = Element("Unknown", RegionStats.EssenceType.None);
			return stats;
		}

		/// <summary>
		/// The avatar object carries an Entity on the players' team and a Projectile given the aim
		/// view. Its view bones nest Root1, Root2, then the look and aim bones, with both hand
		/// objects under the aim bone.
		/// </summary>
		static Avatar AvatarPrefab(GameObject prefabs)
		{
			var aimView = Kit.AimView(prefabs.transform, "AimView", "Arrow", true, "AimLine");
			aimView.solidMaterial = new Material { name = "Solid" };
			aimView.dottedMaterial = new Material { name = "Dotted" };

			var step = Kit.Obj("Step", prefabs);
			var stepEffect = step.AddComponent<StepEffect>();
			stepEffect.stepSprite = step.AddComponent<SpriteRenderer>();

			var obj = Kit.Obj("Avatar", prefabs);
			obj.AddComponent<Entity>().team = EntityTeam.PLAYERS;
			obj.AddComponent<Projectile>().aimViewPrefab = aimView;
			var avatar = obj.AddComponent<Avatar>();
			avatar.damageShake = Kit.Shake("Damage Shake");
			avatar.blockedShake = Kit.Shake("Blocked Shake");
			obj.AddComponent<Animator>();
			var avatarView = obj.AddComponent<AvatarView>();
			var root1 = Kit.Obj("Root1", obj);
			avatarView.root1 = root1.transform;
			avatarView.root2 = Kit.Obj("Root2", root1).transform;
			avatarView.lookBone = Kit.Obj("LookBone", avatarView.root2).transform;
			avatarView.aimBone = Kit.Obj("AimBone", avatarView.root2).transform;
			avatarView.emptyHandGameObject = Kit.Obj("EmptyHand", avatarView.aimBone);
			avatarView.fullHandGameObject = Kit.Obj("FullHand", avatarView.aimBone, false);
			avatarView.stepPlacement1 = Kit.Obj("Step1", obj).transform;
			avatarView.stepPlacement2 = Kit.Obj("Step2", obj).transform;
			avatarView.stepEffectPrefab = stepEffect;
			return avatar;
		}
	}
}
