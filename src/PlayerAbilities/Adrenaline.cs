/*
 * Whenever the ability-end hook fires, the avatar passed in receives the status effect configured
 * on the definition. The status is not applied on the spot: it is queued as a fight manager
 * reaction, so it resolves in reaction order.
 */
using BeastBreaker.Player;
using BeastBreaker.Player.Ability;
using BeastBreaker.StatusEffects;
using RSG;
using UnityEngine;
using Avatar = BeastBreaker.Player.Avatar;

namespace BeastBreaker.PlayerAbilities {

    public class AdrenalineDefinition : PlayerAbilityDefinition {
        [Header("Adrenaline Definition")]
        public StatusEffectValue statusEffect;
    }
    public class Adrenaline : PlayerAbility {
        public Adrenaline(PlayerAbilityDefinition definition, GameObject targetObject) : base(definition, targetObject) {
        }
        /// <summary>
        /// This uses an as cast, so it yields null when the definition is some other type.
        /// </summary>
        public AdrenalineDefinition def { get { return definition as AdrenalineDefinition; } }
        public override Variable GetVariable(string variableName) {
            return base.GetVariable(variableName);
        }

        // Every ability done, apply status to self
        public override void OnAvatarAbilityEnd(Avatar avatar, PlayerAbility ability) {
            FightManager.I.AddReaction(() => {
                // The reaction's promise is the one ApplyStatusEffect returns, so later reactions
                // can wait on it.
                return avatar.entity.ApplyStatusEffect(def.statusEffect);
            }, "Adrenaline Ability: Apply Status");
        }
    }
}
