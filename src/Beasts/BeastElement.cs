/*
 * Asset for a beast element, holding the name and sprites that BeastElementView shows, plus an
 * essence type.
 */
using UnityEngine;

namespace BeastBreaker.Beasts
{
	[CreateAssetMenu(menuName = "Beast Breaker/Beast Element", order = -20)]
	public class BeastElement : ScriptableObject
	{
		[Header("Display")]
		public string displayName = "Element";
		public Sprite icon;
		public Sprite banner;

		[Header("Temporary")]
		public RegionStats.EssenceType essenceMatch;
	}
}
