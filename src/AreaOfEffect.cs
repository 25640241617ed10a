/*
 * Tracks which entities a 2D collider overlaps each frame and reports changes through
 * onRemoveEntities and onAddEntities. A preview instance skips all of this tracking.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace BeastBreaker
{
	public class AreaOfEffect : MonoBehaviour
	{
		public const int ATTACK_LAYER = (int)GameLayer.AvatarAttack;

		public Action<List<Entity>> onAddEntities;
		public Action<List<Entity>> onRemoveEntities;
		public LayerMask layerMask;
		public new Collider2D collider;
		public float flashTime = 0.1f;

		public List<Entity> entities { get; private set; }
		bool isPreview;

		void Awake()
		{
			entities = new List<Entity>();
		}

		/// <summary>
		/// Set up aliases that make it clear that entities inside of the AOE will be attacked.
		/// </summary>
		void Reset()
		{
			gameObject.layer = ATTACK_LAYER;
		}

		void OnEnable()
		{
		}

		/// <summary>
		/// On disable, any entities still inside are reported as removed, and then both callbacks
		/// are cleared. Subscribers must attach again after the object is re-enabled.
		/// </summary>
		void OnDisable()
		{
			if (isPreview)
			{
				return;
			}
			if (entities.Count > 0)
			{
				onRemoveEntities?.Invoke(entities);
			}
			entities.Clear();
			onAddEntities = null;
			onRemoveEntities = null;
		}

		void Update()
		{
			if (isPreview)
			{
				return;
			}

			UpdateOverlap();
		}

		void UpdateOverlap()
		{
			// Syncs transforms first so a collider moved this frame is queried at its new
			// position.
			Physics2D.SyncTransforms();
			var filter = new ContactFilter2D { layerMask = layerMask, useLayerMask = true };
			// At most 32 colliders are read per query; overlaps beyond that are not seen this
			// frame.
			var results = new Collider2D[32];
			var overlappedEntities = new HashSet<Entity>();
			int overlapCount = Physics2D.OverlapCollider(collider, filter, results);
			for (int i = 0; i < overlapCount; ++i)
			{
				var entity = results[i].gameObject.GetComponent<Entity>();
				if (entity == null)
				{
					continue;
				}
				// Hits are reduced to their base entity and deduplicated by the set, so several
				// colliders of one entity count once.
				overlappedEntities.Add(entity.GetBaseEntity());
			}

			var addedEntities = new List<Entity>();
			var removedEntities = new List<Entity>();
			foreach (var entity in overlappedEntities)
			{
				if (!entities.Contains(entity))
				{
					addedEntities.Add(entity);
				}
			}
			foreach (var entity in entities)
			{
				if (!overlappedEntities.Contains(entity))
				{
					removedEntities.Add(entity);
				}
			}

			// Removals are applied and reported before additions.
			if (removedEntities.Count > 0)
			{
				foreach (var entity in removedEntities)
				{
					entities.Remove(entity);
				}
				onRemoveEntities?.Invoke(removedEntities);
			}

			if (addedEntities.Count > 0)
			{
				entities.AddRange(addedEntities);
				onAddEntities?.Invoke(addedEntities);
			}
		}

		public void ShowAsPreview()
		{
			isPreview = true;
			gameObject.SetActive(true);
		}

		public void FlashAndDie()
		{
			StartCoroutine(FlashAndDieCo());
		}

		IEnumerator FlashAndDieCo()
		{
			yield return new WaitForSeconds(flashTime);
			Destroy(gameObject);
		}
	}
}
