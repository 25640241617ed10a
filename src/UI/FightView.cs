/*
 * Holds the playfield rect that FightViewController maps onto the world camera.
 */
using BeastBreaker.Beasts;
using BeastBreaker.Resources;
using TMPro;
using UnityEngine;

namespace BeastBreaker.UI
{
	public class FightView : MonoBehaviour {

		[Header("Pointers")]
		public RectTransform playfield;

	}
}
