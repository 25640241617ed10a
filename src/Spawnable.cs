/*
 * Keeps every enabled instance in a static set and runs spawning and unspawning through a
 * SpawnEffect. PromiseSpawn builds the effect from a definition, sets its magnitude and starts it
 * through FightManager. It then raises onSpawn and resolves the reaction tree. PromiseUnspawn
 * raises onUnspawn and resolves the tree, then stops the effect and destroys the object. Unspawn
 * is the version that does not return the promise and logs any rejection.
 */
using System;
using System.Collections.Generic;

using RSG;

using UnityEngine;

using BeastBreaker.Beasts.Tiles;
using BeastBreaker.SpawnEffects;

namespace BeastBreaker
{
	[DisallowMultipleComponent]
	public class Spawnable : MonoBehaviour
	{
		/// <summary>
		/// Membership follows the enabled state, so a disabled spawnable is not in the set even
		/// though it still exists.
		/// </summary>
		public static HashSet<Spawnable> allSpawnables = new HashSet<Spawnable>();

		public Entity entity { get; private set; }
		public Beasts.Beast beast { get; private set; }
		public Tile tile { get; private set; }

		public Entity creator { get; private set; }
		public SpawnEffect activeEffect { get; private set; }

		public Action onSpawn;

		public Action onUnspawn;

		private void Awake()
		{
			entity = GetComponent<Entity>();
			beast = GetComponent<Beasts.Beast>();
			tile = GetComponent<Tile>();
		}

		private void OnEnable()
		{
			allSpawnables.Add( this );
		}

		private void OnDisable()
		{
			allSpawnables.Remove( this );
		}

		public Promise PromiseSpawn( SpawnEffectDefinition effectDef, Entity creator, int magnitude )
		{
			if ( activeEffect != null )
			{
				Debug.LogError( "Trying to spawn " + name + ", but we already have an active SpawnEffect", this );
			}

			this.creator = creator;

			activeEffect = effectDef.GetNewInstance( gameObject );
			// If the effect has no magnitude, the amount is not set.
			activeEffect.magnitude?.SetAmount( magnitude );

			FightManager.I.StartActiveEffect( activeEffect );

			onSpawn?.Invoke();

			return FightManager.I.ResolveReactionTree();
		}

		public Promise PromiseUnspawn()
		{
			if ( activeEffect == null )
			{
				Debug.LogError( "Trying to unspawn " + name + ", but it has no active SpawnEffect", this );
			}

			onUnspawn?.Invoke();

			// The effect is stopped and the object destroyed only after the tree resolves. That
			// way any reactions queued by onUnspawn listeners run while the object still exists.
			return FightManager.I.ResolveReactionTree()
				.Then(() =>
				{
					FightManager.I.StopActiveEffect( activeEffect );
					activeEffect = null;

					Destroy( gameObject );
					return Promise.Resolved();
				}) as Promise;
		}

		public void Unspawn()
		{
			PromiseUnspawn().Catch(e => Debug.LogError(e));
		}
	}
}
