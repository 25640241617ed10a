/*
 * Turns a thrown dagger into a pickup once its projectile stops: it joins the FightManager pickup
 * list and starts glowing. HandlePickup then removes it from that list, returns one dagger to the
 * ability's count, raises onPickup and destroys it.
 */
using System;
using System.Collections.Generic;
using BeastBreaker.Player.Ability;
using Vo;
using Object = UnityEngine.Object;

namespace BeastBreaker
{
	/// <summary>
	/// A script to control a player's thrown dagger projectiles.
	/// </summary>
	[UnityEngine.RequireComponent(typeof(Projectile))]
	public class Dagger : UnityEngine.MonoBehaviour
	{
		// accessors
		public PlayerDaggerAbility ability { get; set; }
		public Projectile projectile { get; private set; }

		// events
		public Action onPickup;

		public DaggerGlowEffect glowEffect;

		void Awake()
		{
			projectile = GetComponent<Projectile>();
			projectile.onEndMove += OnEndMove;
		}

		void OnEndMove(MovePath path)
		{
			FightManager.I.pickups.Add(this);
			glowEffect.enabled = true;
		}

		public void HandlePickup()
		{
			FightManager.I.pickups.Remove(this);
			// ability must be assigned before the dagger is picked up.
			ability.count.Gain(1);
			glowEffect.enabled = false;
			onPickup?.Invoke();
			Destroy(gameObject);
		}
	}
}
