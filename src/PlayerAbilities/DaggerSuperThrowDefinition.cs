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
    /// Settings for the single fast dagger throw.
    /// </summary>
    public class DaggerSuperThrowDefinition : DaggerAbilityDefinition
    {
        [Header("DaggerSuperThrow Definition")]
        public Projectile daggerPrefab;
        public int baseDamage = 1;
        /// <summary>
        /// Hit pause in seconds, sent to FreezeFrame when a hit deals damage.
        /// </summary>
        public float pauseTime = 0.01f;
        
        public ShakeDefinition damageShake;

        public GameObject hitEffect;
    }
}
