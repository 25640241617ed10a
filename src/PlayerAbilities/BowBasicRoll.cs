/*
 * Bow ability that adds no firing behaviour of its own: it only reports a "damage" variable, equal
 * to the definition's base damage plus the avatar's bonus damage, and passes every other variable
 * name to the base class.
 */
using BeastBreaker.Player.Ability;
using UnityEngine;
using BeastBreaker.Records;

namespace BeastBreaker.PlayerAbilities {
	public class BowBasicRollDefinition : BowAbilityDefinition {
		[Header("BowBasicRoll Definition")]
		public int baseDamage = 1;
	}

	public class BowBasicRoll : PlayerBowAbility {
		public BowBasicRoll(PlayerAbilityDefinition definition, GameObject targetObject) : base(definition, targetObject) {}

		public BowBasicRollDefinition def { get { return definition as BowBasicRollDefinition; } }

		public override Variable GetVariable(string variableName) {
			if (variableName == "damage") return new Variable(def.baseDamage + targetAvatar.addDamage, def.baseDamage);
			return base.GetVariable(variableName);
		}
	}
}
