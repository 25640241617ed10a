/*
 * Base component for a beast's turn logic, sitting beside the Beast it requires. Setup caches that
 * Beast and registers listeners under event names matching the protected virtual hooks, so
 * subclasses react to turn phases by overriding those hooks while implementing the abstract plan,
 * setup and resolve steps. The helpers pick a tile with a live entity, strip a tile's trigger,
 * test the avatar against areas, queue spawns on the FightManager and count its active effects.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BeastBreaker.Arenas;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.SpawnEffects;

using UnityEngine;

using Vo;

namespace BeastBreaker.Beasts.Brains {
    [RequireComponent(typeof(Beast))]
    public abstract class BeastBrain : MonoBehaviour_EventListener {

		public Beast beast { get; private set; }

		/// <summary>
		/// Must run before beast or the hooks are used; OnCustomEvent is registered on its own
		/// because it receives the event name as a string.
		/// </summary>
		public virtual void Setup() {
			beast = GetComponent<Beast>();
			AddListener(beast, new string[] { "OnStartTurn", "OnPreSetup", "OnPostSetup", "OnPreResolve", "OnPostResolve", "OnEndTurn" });
			AddListener<string>(beast, new string[] { "OnCustomEvent" });
		}

		public abstract void PlanTurn();
		public abstract void SetupTurn();
		public abstract void ResolveTurn();

		protected virtual void OnStartTurn() { }
		protected virtual void OnPreSetup() { }
		protected virtual void OnPostSetup() { }
		protected virtual void OnPreResolve() { }
		protected virtual void OnPostResolve() { }
		protected virtual void OnEndTurn() { }

		protected virtual void OnCustomEvent(string eventName) { }

		/// <summary>
		/// Returns the first tile, in shuffled order, whose Entity exists and is alive, giving a
		/// random pick among live tiles; an empty list or no live entity yields null.
		/// </summary>
		public static Tile ChooseValidTile(List<Tile> tiles) {
            foreach (Tile tile in tiles.ShuffleList()) {
				Entity entity = tile.GetComponent<Entity>();
				if (entity != null && entity.isAlive) {
					return tile;
                }
            }
			return null;
        }

		public static void RemoveTrigger(Tile tile) {
			TriggerTile tileTrigger = tile.GetComponent<TriggerTile>();
			if (tileTrigger != null) {
				UnityEngine.Object.Destroy(tileTrigger);
			}
			// The material is reset even when the tile had no TriggerTile.
			tile.ResetMaterial();
		}

		public bool IsAvatarInArea(ArenaArea area) {
			return FightManager.I.arena.IsPointInArea(FightManager.I.avatar.transform.position, area);
		}

		public bool IsAvatarInArea(TriggerArea area) {
			if (area == null) {
				Debug.LogError("BrainHelpers.IsAvatarInArea: No area has been assigned!");
			}
			return area.ContainsPoint(FightManager.I.avatar.transform.position);
		}

		public void Spawn(SpawnEffectDefinition spawnDef, Transform atTransform, int magnitude = 0) {
			// Nothing spawns yet: the lambda is queued as a FightManager reaction labelled for
			// this brain and runs with the captured arguments when processed.
			FightManager.I.AddReaction(() => {
				return spawnDef.Spawn(atTransform, magnitude, null);
			}, "Brain: Spawning", this);
		}
		public void Spawn(SpawnEffectDefinition spawnDef, Spawnable spawnPrefab, Transform atTransform, int magnitude = 0) {
			FightManager.I.AddReaction(() => {
				return spawnDef.SpawnPrefab(spawnPrefab, atTransform, magnitude, null);
			}, "Brain: Spawning", this);
		}

		/// <summary>
		/// Counts every active effect whose definition compares equal to spawnDef, with no position
		/// filter.
		/// </summary>
		public int CountSpawns(SpawnEffectDefinition spawnDef) {
			return FightManager.I.activeEffects.Count(e => e.definition == spawnDef);
		}

		public int CountSpawnsInArea(SpawnEffectDefinition spawnDef, TriggerArea area) {
			if (area == null) {
				Debug.LogError("BrainHelpers.CountSpawnsInArea: No area has been assigned!");
			}
			return FightManager.I.activeEffects.Count(e => e.definition == spawnDef && area.ContainsPoint(e.target.gameObject.transform.position));
		}

	}
}
