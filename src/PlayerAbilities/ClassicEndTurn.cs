/*
 * Removes all of the avatar's remaining actions once it finishes using this ability, and defines
 * no variables of its own.
 */
using UnityEngine;
using BeastBreaker.Player.Ability;
using BeastBreaker.Records;
using Avatar = BeastBreaker.Player.Avatar;

namespace BeastBreaker.PlayerAbilities {
	public class ClassicEndTurnDefinition : PlayerAbilityDefinition {

	}

	public class ClassicEndTurn : PlayerAbility {
		public ClassicEndTurn(PlayerAbilityDefinition definition, GameObject targetObject) : base(definition, targetObject) {}

		public EndTurnDefinition def { get { return definition as EndTurnDefinition; } }

		public override Variable GetVariable(string variableName) {
			return base.GetVariable(variableName);
		}
		
		/// <summary>
		/// This runs at the ability's end hook, so the actions are lost only after the ability has
		/// been used.
		/// </summary>
		public override void OnAvatarAbilityEnd(Avatar avatar, PlayerAbility ability) {
			avatar.actions.LoseAll();
		}
	}
}
