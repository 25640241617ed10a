/*
 * Dagger abilities can carry a count. The definition adds a base count, and the view shows the
 * ability's count resource only when that base count is above zero, hiding its container
 * otherwise. The count is bound after the base view is set and unbound before the base view
 * clears.
 */
using BeastBreaker.Player.Ability;
using BeastBreaker.Resources;
using UnityEngine;

namespace BeastBreaker.Player.Ability
{
	public class DaggerAbilityDefinition : PlayerAbilityDefinition
	{
		[Header("Dagger")]
		public int baseCount;

		public bool hasCount
		{
			get
			{
				// A base count of zero or less means the ability has no count.
				return baseCount > 0;
			}
		}
    }

    public class DaggerAbilityView : PlayerAbilityView
    {
        public GameObject countContainer;
		public ResourceView countView;

		public PlayerDaggerAbility daggerAbility
		{
			get
			{
				return ability as PlayerDaggerAbility;
			}
		}

		public DaggerAbilityDefinition daggerDef
		{
			get
			{
				return daggerAbility.def as DaggerAbilityDefinition;
			}
		}

		public override void SetAbility(PlayerAbility ability)
		{
			base.SetAbility(ability);

			countContainer.SetActive(daggerDef.hasCount);
			if (daggerDef.hasCount)
			{
				countView.SetResource(daggerAbility.count);
			}
		}

		public override void ClearAbility()
		{
			countView.ClearResource();
			
			base.ClearAbility();
		}
    }
}
