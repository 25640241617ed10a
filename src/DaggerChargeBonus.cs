using UnityEngine;
using Vo;

namespace BeastBreaker
{
	/// <summary>
	/// Helper script to add the option for thrown daggers to give
	/// the Avatar's charge skill a flat bonus when picked up.
	/// </summary>
	[RequireComponent(typeof(Dagger))]
	public class DaggerChargeBonus : MonoBehaviour
	{
		public int chargeBonus = 10;
		Dagger dagger;

		void Awake()
		{
			dagger = GetComponent<Dagger>();
		}

		void OnEnable()
		{
			// Subscribes on enable and unsubscribes on disable, so a disabled component gives no
			// bonus.
			dagger.onPickup += OnPickup;
		}

		void OnDisable()
		{
			dagger.onPickup -= OnPickup;
		}

		void OnPickup()
		{
			// This is a flat charge bonus for each pickup. It is added on top of the dagger count
			// regained.
			FightManager.I.avatar.charge.Gain(chargeBonus);
		}
	}
}
