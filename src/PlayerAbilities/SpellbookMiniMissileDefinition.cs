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
using static BeastBreaker.Beasts.Actions.ShootCenter;
using static BeastBreaker.Beasts.Actions.ShootRandom;

namespace BeastBreaker.PlayerAbilities
{
    /// <summary>
    /// Settings for the spellbook mini missile.
    /// </summary>
    public class SpellbookMiniMissileDefinition : BowAbilityDefinition
    {
        [Header("SpellbookMiniMissile Definition")]
        public Projectile arrowPrefab;
        public int baseDamage = 1;
        
        /// <summary>
        /// Hit pause in seconds for each hit that deals damage.
        /// </summary>
        public float pauseTime = 0.01f;
        
        public ShakeDefinition damageShake;

        public GameObject hitEffect;
    }
}
