/*
 * Defines an ability with no settings of its own. Its only effect is to empty the charge of the
 * avatar passed to the ability-end hook.
 */
using BeastBreaker.Player;
using BeastBreaker.Player.Ability;
using RSG;
using UnityEngine;
using Avatar = BeastBreaker.Player.Avatar;

namespace BeastBreaker.PlayerAbilities {
    public class EndTurnDefinition : PlayerAbilityDefinition {
    }
    public class EndTurn : PlayerAbility {
        public EndTurn(PlayerAbilityDefinition definition, GameObject targetObject) : base(definition, targetObject) {
        }
        public EndTurnDefinition def { get { return definition as EndTurnDefinition; } }
        public override Variable GetVariable(string variableName) {
            return base.GetVariable(variableName);
        }

        // Every ability done, remove charge
        public override void OnAvatarAbilityEnd(Avatar avatar, PlayerAbility ability) {
            // Unlike Adrenaline, this acts immediately rather than through a fight manager
            // reaction.
            avatar.charge.LoseAll();
        }
    }
}
