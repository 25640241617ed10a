/*
 * Extends the player ability definition with a base ammo cost for bows.
 */
using BeastBreaker.Player.Ability;
using UnityEngine;

namespace BeastBreaker.Player.Ability
{
	public class BowAbilityDefinition : PlayerAbilityDefinition
	{
		[UnityEngine.Header("Bow")]
		public int baseAmmoCost;
	}
}
