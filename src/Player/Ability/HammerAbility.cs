/*
 * Hammer abilities add no definition fields. Their view binds the ability's combo resource to a
 * display after the base view is set up, and unbinds it before the base view is cleared, so the
 * display never outlives the ability.
 */
using BeastBreaker.Player.Ability;
using BeastBreaker.Resources;
using UnityEngine;

namespace BeastBreaker.Player.Ability
{
	public class HammerAbilityDefinition : PlayerAbilityDefinition
	{
	}
    
    public class HammerAbilityView : PlayerAbilityView
    {
        public ResourceView comboView;

		public PlayerHammerAbility hammerAbility
		{
			get
			{
				return ability as PlayerHammerAbility;
			}
		}

		public HammerAbilityDefinition hammerDef
		{
			get
			{
				return hammerAbility.def as HammerAbilityDefinition;
			}
		}

		public override void SetAbility(PlayerAbility ability)
		{
			base.SetAbility(ability);
			
			comboView.SetResource(hammerAbility.combo);
		}
		
		public override void ClearAbility()
		{
			comboView.ClearResource();
			
			base.ClearAbility();
		}
    }
}
