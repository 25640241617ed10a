/*
 * Ability with no hooks of its own beyond reporting "damage" as base damage plus the avatar's
 * bonus damage; any other variable name is resolved by the base class.
 */
using UnityEngine;
using BeastBreaker.Player.Ability;
using BeastBreaker.Records;

namespace BeastBreaker.PlayerAbilities {
	public class SideStepDefinition : PlayerAbilityDefinition {
		[Header("SideStep Definition")]
		public int baseDamage = 1;
	}

	public class SideStep : PlayerAbility {
		public SideStep(PlayerAbilityDefinition definition, GameObject targetObject) : base(definition, targetObject) {}

		public SideStepDefinition def { get { return definition as SideStepDefinition; } }

		public override Variable GetVariable(string variableName) {
			if (variableName == "damage") return new Variable(def.baseDamage + targetAvatar.addDamage, def.baseDamage);
			return base.GetVariable(variableName);
		}
	}
}
