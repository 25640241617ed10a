/*
 * Inspector-set values for a bow-type spell: the arrow prefab, base damage, the freeze length on a
 * hit, the shake, and the hit effect.
 */
using UnityEngine;
using RSG;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Beasts;
using BeastBreaker.Player;
using BeastBreaker.Player.Ability;
using BeastBreaker.Records;

namespace BeastBreaker.PlayerAbilities
{
    public class SpellbookMiniMissileDefinition : BowAbilityDefinition
    {
        [Header("SpellbookMiniMissile Definition")]
        public Projectile arrowPrefab;
        public int baseDamage = 1;
        
        public float pauseTime = 0.01f;
        
        public ShakeDefinition damageShake;

        public GameObject hitEffect;
    }
}
