/*
 * Builds beast prefabs in code from a table of kinds keyed by brain name. Build finds the brain
 * class by reflection and lays out a hex-tile body on a main bone. It turns each listed move into
 * an animator clip with timed signal events and an attack zone, then runs the kind's extras to
 * fill the brain's own fields. Every tile goes through Part and Mesh, so all tiles share one
 * shape, collider and mesh pattern. The adjacency matrix is rebuilt from tile distances whenever
 * parts are added. Puddles, bullets and the Beetle's mini beast are built as separate prefabs
 * under the same prefabs root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BeastBreaker;
using BeastBreaker.Arenas;
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Appearance;
using BeastBreaker.Beasts.Brains;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.DamageZones;
using BeastBreaker.Rendering;
using BeastBreaker.SpawnEffects;
using BeastBreaker.StatusEffects;
using TMPro;
using UnityEngine;

namespace Start
{
	/// <summary>
	/// The beast prefabs as their prefab files would lay them out: one body per brain (a core ringed
	/// by scales, an organ and a barrier under one bone, and the parts that brain names), its stats,
	/// attack zones, the data its brain reads (spawn definitions and their prefabs, spawn positions,
	/// trigger tiles and areas, croakers) and the animator clips whose events run its turn.
	/// </summary>
	public static class BeastPrefabs
	{
		/// <summary>
		/// One animator state: the trigger that starts it (null for the default state and the states
		/// it leads to), the attack it raises with the zone as corners given in half-arena units, the
		/// custom events it raises while the turn resolves, the state that follows it and the bool
		/// that must be set for the trigger to start it.
		/// </summary>
		class Move
		{
			public string trigger;
			public string name = "Turn";
			public string attack;
			public Vector2[] zone;
			public string[] events = new string[0];
			public string next;
			public string whenBool;
		}

		/// <summary>
		/// A brain's table entry: the name shown for the beast, its moves in the order Turns
		/// registers them, and an optional callback that runs on the finished body to set
		/// brain-specific fields.
		/// </summary>
		class Kind
		{
			public string displayName;
			public Move[] moves = new Move[0];
			public Action<Body> extras;
		}

		/// <summary>
		/// What a brain's extras build on: the prefab, its main bone and its parts so far.
		/// </summary>
		class Body
		{
			public GameObject go;
			public Beast beast;
			public BeastBone bone;
			public BeastCore core;
			public List<BeastPart> parts;
			public Transform prefabs;
		}

		/// <summary>
		/// Arena width used both for the beast's arenaSize and for Arena.GetArenaDimensions. U is
		/// one twentieth of it (150) and is the unit for tile radii and every placed point.
		/// </summary>
		const float ArenaSize = 3000f;
		const float U = ArenaSize / 20f;
		/// <summary>
		/// Ratio for the centre square: once Turns or Area scales them, the centre corners sit at
		/// ±c of the half arena dimensions.
		/// </summary>
		static readonly float c = Constants.ARENA_CENTER_RATIO;

		/// <summary>
		/// Corner sets in half-arena units, each wound counter-clockwise: south is the lower half,
		/// north the upper, west the left and east the right. Scaling by the half dimensions turns
		/// (-1,-1) into the arena's lower-left corner.
		/// </summary>
		static readonly Vector2[] south = { new Vector2(-1, -1), new Vector2(1, -1), new Vector2(1, 0), new Vector2(-1, 0) };
		static readonly Vector2[] north = { new Vector2(-1, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(-1, 1) };
		static readonly Vector2[] west = { new Vector2(-1, -1), new Vector2(0, -1), new Vector2(0, 1), new Vector2(-1, 1) };
		static readonly Vector2[] east = { new Vector2(0, -1), new Vector2(1, -1), new Vector2(1, 1), new Vector2(0, 1) };
		static readonly Vector2[] center = { new Vector2(-c, -c), new Vector2(c, -c), new Vector2(c, c), new Vector2(-c, c) };

		/// <summary>
		/// Keys are brain names without their Brain suffix, and Build needs both a matching Brain
		/// class and an entry here. A move with a null trigger becomes a default or follow-on
		/// state. Each TurnedAround move shares its trigger with the plain move before it and
		/// differs only by the Turned Around bool and its own attack zone.
		/// </summary>
		static readonly Dictionary<string, Kind> kinds = new Dictionary<string, Kind>
		{
			{
				"RiggedBoar", new Kind
				{
					displayName = "Rigged Boar",
					moves = new[]
					{
						Attack("Impale Center", "Impale Center", center),
						Attack("Swipe Side", "Swipe Side", Vector2.zero, new Vector2(-1, -1), new Vector2(-1, 1)),
						TurnedAround(Attack("Swipe Side", "Swipe Side Turned Around", Vector2.zero, new Vector2(1, 1), new Vector2(1, -1))),
						Attack("Lunge Top", "Lunge Top", Vector2.zero, new Vector2(-1, 1), new Vector2(1, 1)),
						TurnedAround(Attack("Lunge Top", "Lunge Top Turned Around", Vector2.zero, new Vector2(1, -1), new Vector2(-1, -1))),
					},
				}
			},
			{
				"RiggedFrog", new Kind
				{
					displayName = "Rigged Frog",
					moves = new[]
					{
						Attack("Play Back Kick Animation", "Back Kick", new Vector2(-1, 0), new Vector2(1, 0), new Vector2(1, -1), new Vector2(-1, -1)),
					},
				}
			},
			{ "Basic", new Kind { displayName = "Basic Beast", moves = new[] { Attack(null, "Bite", south) } } },
			{ "Beetle", new Kind { displayName = "Beetle", moves = new[] { Attack(null, "Horn Sweep", north) }, extras = Beetle } },
			{ "MiniBeast", new Kind { displayName = "Mini Beast", moves = new[] { Attack(null, "Nip", center) } } },
			{ "RoughDraft", new Kind { displayName = "Rough Draft", moves = new[] { Attack(null, "Scribble", west) }, extras = RoughDraft } },
			{ "Shark", new Kind { displayName = "Shark", moves = new[] { Attack(null, "Chomp", east) }, extras = Shark } },
			{ "GunTurtle", new Kind { displayName = "Gun Turtle", moves = new[] { new Move() }, extras = GunTurtle } },
			{
				"Diamond", new Kind
				{
					displayName = "Diamond",
					moves = new[]
					{
						new Move { name = "Drip", events = new[] { "SpawnPoison2", "SpawnPoison1" }, next = "Ooze" },
						new Move { name = "Ooze", events = new[] { "SpawnPoison0", "SpawnPoison3" }, next = "Drip" },
					},
					extras = Diamond,
				}
			},
			{
				"Frog", new Kind
				{
					displayName = "Frog",
					moves = new[]
					{
						new Move { name = "Spit", attack = "Body Slam", zone = center, events = new[] { "SpawnPoison0", "SpawnAcid0" }, next = "Lick" },
						new Move { name = "Lick", attack = "Body Slam", zone = center, events = new[] { "SpawnSticky", "SpawnPoison3" }, next = "Spit" },
					},
					extras = Frog,
				}
			},
		};

		/// <summary>
		/// Shortcut for a move with an attack zone: a trigger-less move gets the clip name Turn,
		/// otherwise the clip takes the trigger's name. Zone corners are in half-arena units, so
		/// Vector2.zero is the arena centre and (-1,1) its upper-left corner.
		/// </summary>
		static Move Attack(string trigger, string attack, params Vector2[] zone)
		{
			return new Move { trigger = trigger, name = trigger ?? "Turn", attack = attack, zone = zone };
		}

		/// <summary>
		/// Mutates and returns the same Move. Renaming the clip to its attack name keeps it apart
		/// from the plain move with the same trigger, which already uses the trigger as its name.
		/// whenBool makes Turns register it as the variant that plays when the Turned Around bool
		/// is set.
		/// </summary>
		static Move TurnedAround(Move move)
		{
			move.name = move.attack;
			move.whenBool = "Turned Around";
			return move;
		}

		/// <summary>
		/// Builds the prefab for one brain under prefabs. For example, "Shark" resolves
		/// BeastBreaker.Beasts.Brains.SharkBrain, builds a full body with tile radius 150, adds the
		/// Chomp turn and then the fin and tail.
		/// </summary>
		public static Beast Build(string brain, Transform prefabs)
		{
			// The type is looked up only in the assembly that holds BeastBrain, so a brain class
			// from any other assembly counts as missing.
			var brainType = typeof(BeastBrain).Assembly.GetType("BeastBreaker.Beasts.Brains." + brain + "Brain");
			if (brainType == null || !typeof(BeastBrain).IsAssignableFrom(brainType))
			{
				throw new ArgumentException("No beast brain named " + brain);
			}
			// A brain class that exists but has no entry in kinds fails here with the dictionary's
			// KeyNotFoundException rather than the ArgumentException above.
			var kind = kinds[brain];
			// MiniBeast gets half-size tiles (75 instead of 150) and the reduced body that Beast
			// builds when small is true.
			var small = brain == "MiniBeast";
			var body = Beast(brain, brainType, kind, prefabs, small ? U / 2f : U, small);
			Turns(body, kind.moves);
			// Extras run last, so they work on the finished body and clips and may add parts and
			// rebuild adjacency.
			kind.extras?.Invoke(body);
			return body.beast;
		}

		/// <summary>
		/// Builds the part every beast shares: components, avatar spawn points, a Bones holder with
		/// one main bone, a hex core ringed by six scales, and for full-size bodies an organ and a
		/// barrier. r is the hex circumradius. The ring radius, sqrt(3)·r, is the distance between
		/// centres of neighbouring hexes, so for r=150 the scales sit about 259.8 from the core.
		/// </summary>
		static Body Beast(string name, Type brainType, Kind kind, Transform prefabs, float r, bool small = false)
		{
			var go = Kit.Obj(name, prefabs);
			// Idle placeholder clip, which Turns replaces when the kind has a trigger-less move.
			go.AddComponent<Animator>().defaultClip = new AnimationClipData { name = "Idle", length = 1f };
			go.AddComponent<Spawnable>();
			var appearance = go.AddComponent<BeastAppearance>();
			appearance.scaleMaterials = new BeastTileMaterials { innerMaterial = new Material { name = "Scale" } };
			appearance.barrierMaterials = new BeastTileMaterials();
			appearance.coreMaterials = new BeastTileMaterials();
			appearance.goldScaleMaterial = new Material { name = "Gold Scale" };
			go.AddComponent<TileAdjacencyMatrix>();
			var beast = go.AddComponent<Beast>();
			beast.displayName = kind.displayName;
			beast.baseStr = 0;
			beast.baseDef = 0;
			beast.baseAgg = 7;
			go.AddComponent(brainType);
			var spawns = go.AddComponent<AvatarSpawnPoints>();

			beast.arenaSize = ArenaSize;
			// Eight avatar spawn points in U units; for example (0,4)·U gives (0,600).
			spawns.points = new List<Vector2>
			{
				new Vector2(0, 4) * U, new Vector2(0, -4) * U, new Vector2(-6, 0) * U, new Vector2(6, 0) * U,
				new Vector2(-5, 5) * U, new Vector2(5, 5) * U, new Vector2(-8, -5) * U, new Vector2(8, -5) * U,
			};

			var bones = Kit.Obj("Bones", go);
			bones.AddComponent<BeastBoneSetup>();
			var bone = Bone("Body", bones.transform);

			var ring = Mathf.Sqrt(3f) * r;
			var core = Organ<BeastCore>("Core", bone.transform, Vector2.zero, r, GameLayer.BeastCore, small ? 1 : 3);
			var parts = new List<BeastPart> { core };
			for (var i = 0; i < 6; i++)
			{
				// Angles run 30°, 90° … 330°. Scale 1 sits at 30°, Scale 2 at 90° straight above
				// the core (Diamond attaches its trigger tile to this one) and Scale 6 at 330°.
				var angle = (30f + 60f * i) * Mathf.Deg2Rad;
				parts.Add(Part<BeastScale>("Scale " + (i + 1), bone.transform, new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * ring, r, GameLayer.BeastScale));
			}
			if (!small)
			{
				// Organ and barrier sit on the x axis at ±3r, which is ±450 for r=150. That places
				// each within 1.9r of the two ring scales on its side (about 259.8 away) but not
				// of the core.
				parts.Add(Organ<BeastOrgan>("Organ", bone.transform, new Vector2(3f * r, 0f), r, GameLayer.BeastOrgan, 2));
				parts.Add(Part<BeastBarrier>("Barrier", bone.transform, new Vector2(-3f * r, 0f), r, GameLayer.BeastBarrier));
			}
			// Only the main core is listed as vital; limb cores and organs added later are not.
			beast.vitals = new List<Entity> { core.GetComponent<Entity>() };
			// Empty container that Turns finds by this name to hold the attack zones, so it must
			// exist before Turns runs.
			Kit.Obj("Attacks", go);
			var body = new Body { go = go, beast = beast, bone = bone, core = core, parts = parts, prefabs = prefabs };
			Adjacent(body);
			return body;
		}

		/// <summary>
		/// Starts with an empty link list, so Limb can add linked bones straight away.
		/// </summary>
		static BeastBone Bone(string name, Transform parent)
		{
			var bone = Kit.Obj(name, parent).AddComponent<BeastBone>();
			bone.linkedBones = new List<BeastBone>();
			return bone;
		}

		/// <summary>
		/// Rebuilds tile adjacency from scratch. Any two parts whose world positions lie closer
		/// than 1.9 times the main core's radius are joined. With r=150 the limit is 285: the core
		/// joins all six scales (259.8), and each scale joins its two ring neighbours (also 259.8,
		/// as the ring forms equilateral triangles) but not scales two apart (450). Clearing first
		/// lets Shark call this again after adding limbs without duplicating pairs.
		/// </summary>
		static void Adjacent(Body body)
		{
			var adjacency = body.go.GetComponent<TileAdjacencyMatrix>();
			adjacency.Clear();
			var r = body.core.GetComponent<TileShape_Polygon>().radius;
			for (var i = 0; i < body.parts.Count; i++)
			{
				// Starting j past i tests each unordered pair once.
				for (var j = i + 1; j < body.parts.Count; j++)
				{
					if (Vector2.Distance(body.parts[i].transform.position, body.parts[j].transform.position) < 1.9f * r)
					{
						adjacency.AddAdjacency(body.parts[i].GetComponent<Tile>(), body.parts[j].GetComponent<Tile>());
					}
				}
			}
		}

		/// <summary>
		/// The animator states: each sets the turn up, then (once the animator runs again) raises its
		/// attack and custom events and resolves the turn. A trigger state returns to the idle
		/// default; the first other state is the default and leads to the next.
		/// </summary>
		static void Turns(Body body, Move[] moves)
		{
			var animator = body.go.GetComponent<Animator>();
			var attacks = body.go.transform.Find("Attacks");
			// One shake definition is shared by every zone this beast builds.
			var shake = Kit.Shake("Beast Attack Shake");
			// Half the arena dimensions convert the half-arena corner units of Move.zone into
			// positions.
			var half = Arena.GetArenaDimensions(ArenaSize) / 2f;
			// Tracks whether a trigger-less move has taken the default slot yet; trigger moves
			// never change it.
			var first = true;
			foreach (var move in moves)
			{
				// Every clip lasts 0.6 and shows its attack's zone object by its path under the
				// beast; a move without an attack shows nothing.
				var clip = new AnimationClipData { name = move.name, length = 0.6f, next = move.next, shows = move.attack == null ? new string[0] : new[] { "Attacks/" + move.attack } };
				// Event timing within a clip: set-up at 0.2, attack at 0.35, custom events from
				// 0.4, resolution at 0.5.
				clip.events.Add((0.2f, "Signal_TurnSetUp", null));
				if (move.attack != null)
				{
					clip.events.Add((0.35f, "Signal_TriggerAttack", move.attack));
					// Zones are keyed by attack name, so a later move that names an attack already
					// built reuses that zone and its own corners go unused.
					if (attacks.Find(move.attack) == null)
					{
						Zone(attacks, move.attack, move.zone.Select(p => Vector2.Scale(p, half)).ToList(), body.core.GetComponent<Entity>(), shake);
					}
				}
				for (var i = 0; i < move.events.Length; i++)
				{
					// Custom events are spaced 0.02 apart in list order. For example, Frog's Spit
					// raises SpawnPoison0 at 0.40 and SpawnAcid0 at 0.42, both before the
					// resolution at 0.5.
					clip.events.Add((0.4f + 0.02f * i, "Signal_CustomEvent", move.events[i]));
				}
				clip.events.Add((0.5f, "Signal_TurnResolved", null));
				// Each clip is registered one of four ways: a bool-gated trigger clip, a plain
				// trigger clip, the first trigger-less move as the default state replacing Idle,
				// or a later trigger-less move as an extra clip reached through another clip's
				// next. For Diamond, Drip becomes the default and Ooze is added, and their next
				// fields make them alternate.
				if (move.whenBool != null) animator.SetTriggerClip(move.trigger, move.whenBool, clip);
				else if (move.trigger != null) animator.SetTriggerClip(move.trigger, clip);
				else if (first) animator.defaultClip = clip;
				else animator.AddClip(clip);
				if (move.trigger == null) first = false;
			}
		}

		/// <summary>
		/// Builds a separate Mini Beast prefab beside the Beetle, wraps it in a spawn definition
		/// with no magnitude, and makes the brain spawn it at (-5,-4)·U = (-750,-600).
		/// </summary>
		static void Beetle(Body body)
		{
			var brain = body.go.GetComponent<BeetleBrain>();
			var mini = Beast("Mini Beast", typeof(MiniBeastBrain), kinds["MiniBeast"], body.prefabs, U / 2f, true);
			var spawn = Spawn<MiniBeastDefinition>("Mini Beast", SpawnMagnitudeType.None);
			spawn.prefab = mini.go.GetComponent<Spawnable>();
			brain.doSpawnBeast = true;
			brain.spawnEffect = spawn;
			// spawnBeast and spawnEffect.prefab point at the same Spawnable.
			brain.spawnBeast = spawn.prefab;
			brain.spawnAt = Point(body.go, "Spawn At", new Vector2(-5f, -4f) * U, 0f);
		}

		/// <summary>
		/// Gives the brain five trigger areas in arena coordinates: the four halves and the centre
		/// square. Neighbouring halves overlap by a quarter of the arena, and the centre square
		/// straddles all four, so one point can lie in several areas at once.
		/// </summary>
		static void RoughDraft(Body body)
		{
			var brain = body.go.GetComponent<RoughDraftBrain>();
			var half = Arena.GetArenaDimensions(ArenaSize) / 2f;
			var areas = Kit.Obj("Areas", body.go).transform;
			brain.leftArea = Area(areas, "Left", west, half);
			brain.rightArea = Area(areas, "Right", east, half);
			brain.topArea = Area(areas, "Top", north, half);
			brain.bottomArea = Area(areas, "Bottom", south, half);
			brain.centerArea = Area(areas, "Center", center, half);
		}

		/// <summary>
		/// A fin and a tail, each its own bone with a core and two scales; the body's bone takes
		/// both with it when it dies.
		/// </summary>
		static void Shark(Body body)
		{
			var brain = body.go.GetComponent<SharkBrain>();
			brain.finCore = Limb(body, "Fin", new Vector2(3f, 3f) * U, 30f, 90f).GetComponent<Entity>();
			brain.tailCore = Limb(body, "Tail", new Vector2(-3f, -3f) * U, 210f, 270f).GetComponent<Entity>();
			Adjacent(body);
		}

		/// <summary>
		/// Adds a limb on its own bone: a core of health 1 and radius U at the position at, plus
		/// one scale per angle at sqrt(3)·U from that core, all appended to body.parts. Fin scales
		/// at 30° and 90° around a core at (450,450) land at about (675,580) and (450,710).
		/// </summary>
		static BeastCore Limb(Body body, string name, Vector2 at, params float[] scaleAngles)
		{
			// The limb bone is a sibling of the body bone under Bones, not its child, and is tied
			// to it only through linkedBones.
			var bone = Bone(name, body.bone.transform.parent);
			body.bone.linkedBones.Add(bone);
			var core = Organ<BeastCore>(name + " Core", bone.transform, at, U, GameLayer.BeastCore, 1);
			body.parts.Add(core);
			for (var i = 0; i < scaleAngles.Length; i++)
			{
				var rad = scaleAngles[i] * Mathf.Deg2Rad;
				body.parts.Add(Part<BeastScale>(name + " Scale " + (i + 1), bone.transform, at + new Vector2(Mathf.Cos(rad), Mathf.Sin(rad)) * Mathf.Sqrt(3f) * U, U, GameLayer.BeastScale));
			}
			return core;
		}

		/// <summary>
		/// Gives the brain a bullet definition whose magnitude comes from strength, its damage ball
		/// prefab, and a spawn point at (0,-450) turned 180° about z.
		/// </summary>
		static void GunTurtle(Body body)
		{
			var brain = body.go.GetComponent<GunTurtleBrain>();
			brain.bulletDef = Spawn<DamageBallDefinition>("Damage Ball", SpawnMagnitudeType.StrengthMagnitude);
			brain.bulletDef.prefab = Ball(body.prefabs);
			brain.singleBulletSpawn = Point(body.go, "Bullet Spawn", new Vector2(0f, -3f) * U, 180f);
		}

		/// <summary>
		/// Puddles at the four corners of the arena's centre; a scale that raises a custom event when
		/// it is popped.
		/// </summary>
		static void Diamond(Body body)
		{
			var brain = body.go.GetComponent<DiamondBrain>();
			var puddles = Puddles(body.prefabs);
			brain.poisonSpawner = puddles.poison;
			brain.stickySpawner = puddles.sticky;
			brain.acidSpawner = puddles.acid;
			// Four points in U units; for example, Puddle 2 sits at (900,-450).
			brain.poisonSpawnPositions = new[]
			{
				Point(body.go, "Puddle 0", new Vector2(-6f, 4f) * U, 0f),
				Point(body.go, "Puddle 1", new Vector2(-6f, -4f) * U, 0f),
				Point(body.go, "Puddle 2", new Vector2(6f, -3f) * U, 0f),
				Point(body.go, "Puddle 3", new Vector2(6f, 4f) * U, 0f),
			};
			// Scale 2 is the ring scale at 90°, which Beast always creates, so First finds it.
			// When this tile dies it raises SpawnPoison2, the same event name the Drip clip
			// raises.
			var trigger = body.parts.First(p => p.name == "Scale 2").gameObject.AddComponent<TriggerTile>();
			trigger.triggerCondition = TriggerCondition.OnDeath;
			trigger.triggerEvent = TriggerEventType.CustomEvent;
			trigger.customEventName = "SpawnPoison2";
		}

		/// <summary>
		/// Five poison, one sticky and four acid puddle places, two croakers beside the core and a
		/// tongue of two scales.
		/// </summary>
		static void Frog(Body body)
		{
			var brain = body.go.GetComponent<FrogBrain>();
			var puddles = Puddles(body.prefabs);
			brain.poisonSpawner = puddles.poison;
			brain.stickySpawner = puddles.sticky;
			brain.acidSpawner = puddles.acid;
			// Five poison points along y=-750 at x = -900, -450, 0, 450 and 900, from (-6+3i)·150.
			brain.poisonSpawnPositions = Enumerable.Range(0, 5).Select(i => Point(body.go, "Poison " + i, new Vector2(-6f + 3f * i, -5f) * U, 0f)).ToArray();
			brain.stickySpawnPositions = new[] { Point(body.go, "Sticky 0", new Vector2(0f, 5f) * U, 0f) };
			// Acid points go left (x=-1050) for i<2 and right (1050) otherwise, at y=450 for even
			// i and y=-300 for odd i. This gives (-1050,450), (-1050,-300), (1050,450) and
			// (1050,-300).
			brain.acidSpawnPositions = Enumerable.Range(0, 4).Select(i => Point(body.go, "Acid " + i, new Vector2(i < 2 ? -7f : 7f, i % 2 == 0 ? 3f : -2f) * U, 0f)).ToArray();
			brain.mainCore = body.core.GetComponent<Entity>();
			// Croakers are organs of radius 75 and health 1 on the body bone, at (∓1.5, 2.6)·U·1.5
			// = (∓337.5, 585). They are not added to body.parts, so Adjacent does not include
			// them.
			brain.croakers = new List<Entity>
			{
				Organ<BeastOrgan>("Croaker Left", body.bone.transform, new Vector2(-1.5f, 2.6f) * U * 1.5f, U / 2f, GameLayer.BeastOrgan, 1).GetComponent<Entity>(),
				Organ<BeastOrgan>("Croaker Right", body.bone.transform, new Vector2(1.5f, 2.6f) * U * 1.5f, U / 2f, GameLayer.BeastOrgan, 1).GetComponent<Entity>(),
			};
			brain.limbs = new List<Entity>();
			brain.tongueTiles = new List<Tile>();
		}

		/// <summary>
		/// Builds one set of poison, sticky and acid puddle prefabs with their definitions, all
		/// spawned with strength magnitude. Diamond and Frog each call it, so each gets its own
		/// copies under prefabs. Poison puddles carry a poison zone starting at magnitude 2 that
		/// applies the poison status effect, acid puddles an acid zone at magnitude 1, and sticky
		/// puddles no damage zone.
		/// </summary>
		static (SpawnEffectDefinition poison, SpawnEffectDefinition sticky, SpawnEffectDefinition acid) Puddles(Transform prefabs)
		{
			var poisonEffect = ScriptableObject.CreateInstance<PoisonDefinition>();
			poisonEffect.name = "Poison";
			poisonEffect.displayName = "Poison";
			poisonEffect.type = StatusEffectType.Negative;
			poisonEffect.displayDesc = "Take [magnitude] damage at the start of your turn, then lose 1.";
			poisonEffect.hasMagnitude = true;
			var poisonZone = ScriptableObject.CreateInstance<PoisonZone>();
			poisonZone.name = "Poison Zone";
			poisonZone.displayName = "Poison";
			poisonZone.poisonEffect = poisonEffect;
			var acidZone = ScriptableObject.CreateInstance<AcidZone>();
			acidZone.name = "Acid Zone";
			acidZone.displayName = "Acid";

			var poison = Spawn<PoisonPuddleDefinition>("Poison Puddle", SpawnMagnitudeType.StrengthMagnitude);
			poison.prefab = Puddle(prefabs, "Poison Puddle", new DamageZoneValue { def = poisonZone, startingMagnitude = 2 });
			var sticky = Spawn<StickyPuddleDefinition>("Sticky Puddle", SpawnMagnitudeType.StrengthMagnitude);
			sticky.prefab = Puddle(prefabs, "Sticky Puddle", null);
			var acid = Spawn<AcidPuddleDefinition>("Acid Puddle", SpawnMagnitudeType.StrengthMagnitude);
			acid.prefab = Puddle(prefabs, "Acid Puddle", new DamageZoneValue { def = acidZone, startingMagnitude = 1 });
			return (poison, sticky, acid);
		}

		/// <summary>
		/// Creates a spawn definition asset whose object name and display name both equal name.
		/// </summary>
		static T Spawn<T>(string name, SpawnMagnitudeType magnitude) where T : SpawnEffectDefinition
		{
			var def = ScriptableObject.CreateInstance<T>();
			def.name = name;
			def.displayName = name;
			def.magnitudeType = magnitude;
			return def;
		}

		/// <summary>
		/// Child transform at a local offset, rotated angle degrees about z; the brains receive
		/// these as spawn and bullet positions.
		/// </summary>
		static Transform Point(GameObject parent, string name, Vector2 at, float angle)
		{
			var point = Kit.Obj(name, parent).transform;
			point.localPosition = at;
			point.localRotation = Quaternion.Euler(0f, 0f, angle);
			return point;
		}

		/// <summary>
		/// Builds a trigger area whose path is the corners scaled by the half arena dimensions; for
		/// example, west's (-1,1) becomes the arena's upper-left corner.
		/// </summary>
		static TriggerArea Area(Transform parent, string name, Vector2[] corners, Vector2 half)
		{
			var go = Kit.Obj(name, parent);
			var shape = go.AddComponent<TileShape_Path>();
			shape.pathPoints = corners.Select(p => (Vector3)Vector2.Scale(p, half)).ToList();
			return go.AddComponent<TriggerArea>();
		}

		/// <summary>
		/// A puddle: the spawnable root (its scale is the puddle's size) and a round attack zone of
		/// radius 50 under it.
		/// </summary>
		static Spawnable Puddle(Transform prefabs, string name, DamageZoneValue zone)
		{
			var go = Kit.Obj(name, prefabs);
			var spawnable = go.AddComponent<Spawnable>();
			var attackObj = Kit.Obj("Attack", go);
			attackObj.layer = (int)GameLayer.DamageZone;
			var shape = attackObj.AddComponent<TileShape_Circle>();
			shape.radius = 50f;
			shape.mortarSize = 0f;
			// The collider copies the shape's radius of 50, so the hit area matches the drawn
			// circle.
			attackObj.AddComponent<CircleCollider2D>().radius = shape.radius;
			Mesh(attackObj, shape.GetLocalPath());
			var attack = attackObj.AddComponent<BeastAttack>();
			attack.attackingEntities = new List<Entity>();
			attack.damageTarget = DamageZoneTarget.AvatarsOnly;
			// With no zone, as for the sticky puddle, damageZone keeps whatever value BeastAttack
			// starts with.
			if (zone != null) attack.damageZone = zone;
			return spawnable;
		}

		/// <summary>
		/// The gun turtle's bullet: a damage ball that the avatar's shots collide with, its circle and
		/// graphic, and the line of its next move as a warning zone.
		/// </summary>
		static Spawnable Ball(Transform prefabs)
		{
			var go = Kit.Obj("Damage Ball", prefabs);
			go.layer = (int)GameLayer.BeastOrgan;
			var spawnable = go.AddComponent<Spawnable>();
			go.AddComponent<Entity>();
			var ball = go.AddComponent<DamageBallInstance>();
			ball.circleCollider = go.AddComponent<CircleCollider2D>();
			ball.circleCollider.radius = 60f;
			ball.graphicObject = Kit.Obj("Graphic", go);
			var warning = Kit.Obj("Warning", go);
			warning.layer = (int)GameLayer.DamageZone;
			var line = warning.AddComponent<TileShape_Line>();
			// The warning line uses the ball's collider radius of 60. Its collider and mesh both
			// come from the line's path, which is read only after radius and mortarSize are set.
			line.radius = ball.circleCollider.radius;
			line.mortarSize = 0f;
			warning.AddComponent<PolygonCollider2D>().points = line.GetLocalPath().ToArray();
			Mesh(warning, line.GetLocalPath());
			ball.warningZone = warning.AddComponent<BeastAttack>();
			ball.warningZone.attackingEntities = new List<Entity>();
			ball.warningZone.damageTarget = DamageZoneTarget.AvatarsOnly;
			return spawnable;
		}

		/// <summary>
		/// Common hex tile: the object is on the given layer with a tag of the same name. It gets a
		/// six-sided polygon of circumradius radius with mortar 4% of it (6 for r=150), an inner
		/// mesh from the inner outline, a collider from the outer path, a flash component, and last
		/// the part component T, which is returned.
		/// </summary>
		static T Part<T>(string name, Transform parent, Vector2 at, float radius, GameLayer layer) where T : BeastPart
		{
			var go = Kit.Obj(name, parent);
			go.layer = (int)layer;
			go.tag = layer.ToString();
			go.transform.localPosition = at;
			go.AddComponent<Entity>();
			var shape = go.AddComponent<TileShape_Polygon>();
			shape.sides = 6;
			shape.radius = radius;
			shape.mortarSize = radius * 0.04f;
			var tile = go.AddComponent<Tile>();
			tile.innerTile = Mesh(Kit.Obj("Inner", go), shape.GetInnerOutline());
			go.AddComponent<PolygonCollider2D>().points = shape.GetLocalPath().ToArray();
			go.AddComponent<EntityTileFlash>();
			return go.AddComponent<T>();
		}

		/// <summary>
		/// A Part with a base health and a child Health object holding a TextMeshPro display.
		/// </summary>
		static T Organ<T>(string name, Transform parent, Vector2 at, float radius, GameLayer layer, int health) where T : BeastOrgan
		{
			var organ = Part<T>(name, parent, at, radius, layer);
			organ.baseHealth = health;
			var display = Kit.Obj("Health", organ.gameObject);
			organ.healthDisplay = display.AddComponent<BeastHealthDisplay>();
			organ.healthDisplay.text = display.AddComponent<TextMeshPro>();
			return organ;
		}

		/// <summary>
		/// Builds one attack zone under Attacks: a path and a collider from the same corners, and a
		/// mesh whose renderer starts disabled. Its BeastAttack needs only the core as attacker and
		/// hits avatars only. The clip's shows list names this object by its path.
		/// </summary>
		static void Zone(Transform parent, string name, List<Vector2> corners, Entity attacker, ShakeDefinition shake)
		{
			var go = Kit.Obj(name, parent);
			go.layer = (int)GameLayer.DamageZone;
			var shape = go.AddComponent<TileShape_Path>();
			shape.mortarSize = 0f;
			shape.pathPoints = corners.Select(p => (Vector3)p).ToList();
			go.AddComponent<PolygonCollider2D>().points = corners.ToArray();
			Mesh(go, corners).meshRenderer.enabled = false;
			var attack = go.AddComponent<BeastAttack>();
			attack.attackingEntities = new List<Entity> { attacker };
			attack.numAttackingEntitiesNecessary = 1;
			attack.damageTarget = DamageZoneTarget.AvatarsOnly;
			attack.attackShake = shake;
		}

		/// <summary>
		/// Adds a mesh filter and renderer, then generates the mesh from outline at once, so the
		/// outline must already be final. It is internal rather than private, so code elsewhere in
		/// the assembly can call it.
		/// </summary>
		internal static MeshGenerator Mesh(GameObject go, List<Vector2> outline)
		{
			go.AddComponent<MeshFilter>();
			go.AddComponent<MeshRenderer>();
			var mesh = go.AddComponent<MeshGenerator>();
			mesh.outline = outline;
			mesh.Generate();
			return mesh;
		}
	}
}
