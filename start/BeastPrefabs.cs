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
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
	/// <summary>
	/// The beast prefabs as their prefab files would lay them out: one shared body (a core ringed by
	/// scales, an organ and a barrier under one bone) and, per brain, its stats, attack zones and the
	/// animator clips whose events run its turn.
	/// </summary>
	public static class BeastPrefabs
	{
		/// <summary>
		/// One animator state: the trigger that starts it (null for the default state) and the attack
		/// it raises, with the zone as corners given in half-arena units.
		/// </summary>
		class Move
		{
			public string trigger;
			public string attack;
			public Vector2[] zone;
		}

		class Kind
		{
			public string displayName;
			public int baseStr;
			public int baseDef;
			public int baseAgg = 7;
			public Move[] moves = new Move[0];
		}

		const float ArenaSize = 3000f;
		static readonly float c = Constants.ARENA_CENTER_RATIO;

		static readonly Dictionary<string, Kind> kinds = new Dictionary<string, Kind>
		{
			{
				"RiggedBoar", new Kind
				{
					displayName = "Rigged Boar",
					moves = new[]
					{
						Attack("Impale Center", "Impale Center", new Vector2(-c, -c), new Vector2(c, -c), new Vector2(c, c), new Vector2(-c, c)),
						Attack("Swipe Side", "Swipe Side", Vector2.zero, new Vector2(1, 1), new Vector2(1, -1), Vector2.zero, new Vector2(-1, -1), new Vector2(-1, 1)),
						Attack("Lunge Top", "Lunge Top", Vector2.zero, new Vector2(-1, 1), new Vector2(1, 1), Vector2.zero, new Vector2(1, -1), new Vector2(-1, -1)),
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
		};

		static Move Attack(string trigger, string attack, params Vector2[] zone)
		{
			return new Move { trigger = trigger, attack = attack, zone = zone };
		}

		public static Beast Build(string brain, Transform prefabs)
		{
			var brainType = typeof(BeastBrain).Assembly.GetType("BeastBreaker.Beasts.Brains." + brain + "Brain");
			if (brainType == null || !typeof(BeastBrain).IsAssignableFrom(brainType))
			{
				throw new ArgumentException("No beast brain named " + brain);
			}
			if (!kinds.TryGetValue(brain, out var kind))
			{
				kind = new Kind { displayName = brain, moves = new[] { new Move() } };
			}

			var go = Kit.Obj(brain, prefabs);
			var animator = go.AddComponent<Animator>();
			go.AddComponent<Spawnable>();
			var appearance = go.AddComponent<BeastAppearance>();
			appearance.scaleMaterials = new BeastTileMaterials();
			appearance.barrierMaterials = new BeastTileMaterials();
			appearance.coreMaterials = new BeastTileMaterials();
			appearance.goldScaleMaterial = new Material { name = "Gold Scale" };
			var adjacency = go.AddComponent<TileAdjacencyMatrix>();
			var beast = go.AddComponent<Beast>();
			beast.displayName = kind.displayName;
			beast.baseStr = kind.baseStr;
			beast.baseDef = kind.baseDef;
			beast.baseAgg = kind.baseAgg;
			go.AddComponent(brainType);
			var spawns = go.AddComponent<AvatarSpawnPoints>();

			beast.arenaSize = ArenaSize;
			var u = ArenaSize / 20f;
			var half = Arena.GetArenaDimensions(ArenaSize) / 2f;
			spawns.points = new List<Vector2>
			{
				new Vector2(0, 4) * u, new Vector2(0, -4) * u, new Vector2(-6, 0) * u, new Vector2(6, 0) * u,
				new Vector2(-5, 5) * u, new Vector2(5, 5) * u, new Vector2(-8, -5) * u, new Vector2(8, -5) * u,
			};

			var bones = Kit.Obj("Bones", go);
			bones.AddComponent<BeastBoneSetup>();
			var bone = Kit.Obj("Body", bones).AddComponent<BeastBone>();
			bone.linkedBones = new List<BeastBone>();

			var r = u;
			var ring = Mathf.Sqrt(3f) * r;
			var core = Organ<BeastCore>("Core", bone.transform, Vector2.zero, r, GameLayer.BeastCore, 3);
			var parts = new List<BeastPart> { core };
			for (var i = 0; i < 6; i++)
			{
				var angle = (30f + 60f * i) * Mathf.Deg2Rad;
				parts.Add(Part<BeastScale>("Scale " + (i + 1), bone.transform, new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * ring, r, GameLayer.BeastScale));
			}
			parts.Add(Organ<BeastOrgan>("Organ", bone.transform, new Vector2(3f * r, 0f), r, GameLayer.BeastOrgan, 2));
			parts.Add(Part<BeastBarrier>("Barrier", bone.transform, new Vector2(-3f * r, 0f), r, GameLayer.BeastBarrier));
			for (var i = 0; i < parts.Count; i++)
			{
				for (var j = i + 1; j < parts.Count; j++)
				{
					if (Vector2.Distance(parts[i].transform.position, parts[j].transform.position) < 1.9f * r)
					{
						adjacency.AddAdjacency(parts[i].GetComponent<Tile>(), parts[j].GetComponent<Tile>());
					}
				}
			}
			beast.vitals = new List<Entity> { core.GetComponent<Entity>() };

			var attacks = Kit.Obj("Attacks", go);
			var shake = ScriptableObject.CreateInstance<ShakeDefinition>();
			shake.name = "Beast Attack Shake";
			animator.defaultClip = new AnimationClipData { name = "Idle", length = 1f };
			foreach (var move in kind.moves)
			{
				var clip = new AnimationClipData { name = move.trigger ?? "Turn", length = 0.6f };
				clip.events.Add((0.2f, "Signal_TurnSetUp", null));
				if (move.attack != null)
				{
					clip.events.Add((0.35f, "Signal_TriggerAttack", move.attack));
					Zone(attacks.transform, move.attack, move.zone.Select(p => Vector2.Scale(p, half)).ToList(), core.GetComponent<Entity>(), shake);
				}
				clip.events.Add((0.5f, "Signal_TurnResolved", null));
				if (move.trigger == null) animator.defaultClip = clip;
				else animator.SetTriggerClip(move.trigger, clip);
			}
			return beast;
		}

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

		static T Organ<T>(string name, Transform parent, Vector2 at, float radius, GameLayer layer, int health) where T : BeastOrgan
		{
			var organ = Part<T>(name, parent, at, radius, layer);
			organ.baseHealth = health;
			var display = Kit.Obj("Health", organ.gameObject);
			organ.healthDisplay = display.AddComponent<BeastHealthDisplay>();
			organ.healthDisplay.text = display.AddComponent<TextMeshPro>();
			return organ;
		}

		static void Zone(Transform parent, string name, List<Vector2> corners, Entity attacker, ShakeDefinition shake)
		{
			var go = Kit.Obj(name, parent);
			go.layer = (int)GameLayer.DamageZone;
			var shape = go.AddComponent<TileShape_Path>();
			shape.mortarSize = 0f;
			shape.pathPoints = corners.Select(p => (Vector3)p).ToList();
			go.AddComponent<PolygonCollider2D>().points = corners.ToArray();
			Mesh(go, corners);
			var attack = go.AddComponent<BeastAttack>();
			attack.attackingEntities = new List<Entity> { attacker };
			attack.numAttackingEntitiesNecessary = 1;
			attack.damageTarget = DamageZoneTarget.AvatarsOnly;
			attack.attackShake = shake;
		}

		static MeshGenerator Mesh(GameObject go, List<Vector2> outline)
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
