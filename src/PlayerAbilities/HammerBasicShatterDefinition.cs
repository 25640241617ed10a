using ModifierExtensions;
using UnityEngine;
using RSG;
using ModifierEffects;
using DescriptionBuilder;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Actions;
using BeastBreaker.Player;
using BeastBreaker.Records;
using static BeastBreaker.Beasts.Actions.Shoot;
using static BeastBreaker.Beasts.Actions.ShootLine;

namespace BeastBreaker.PlayerAbilities
{
    /// <summary>
    /// Settings for the hammer shatter, which spreads damage to neighbouring tiles.
    /// </summary>
    public class HammerBasicShatterDefinition : HammerAbilityDefinition
    {
        [Header("HammerBasicShatter Definition")]
        public int baseDamage = 1;
        /// <summary>
        /// Pause in seconds between each queued tile hit.
        /// </summary>
        public float pauseTime = 0.01f;
        public ShakeDefinition damageShake;

        public GameObject hitEffect;
    }
}
