/*
 * Holds settings for a Scalestorm ability: a radius defaulting to 5, a layer mask for scales, and
 * a status effect per scale.
 */
using BeastBreaker.Player;
using BeastBreaker.Player.Ability;
using BeastBreaker.StatusEffects;
using RSG;
using UnityEngine;

namespace BeastBreaker.PlayerAbilities {

    public class ScalestormDefinition : PlayerAbilityDefinition {
        public int radius = 5;
        [Header("Scalestorm Definition")]
        public LayerMask scaleMask;
        public StatusEffectValue effectPerScale;
    }
}
