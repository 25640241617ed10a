/*
 * Inspector-set values for the triangle spell: the arrow prefab, base damage, freeze length, the
 * angle between neighbouring arrows (15 by default), shake, hit effect, and the area data given to
 * the second arrow.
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
    public class SpellbookDeathTriDefinition : BowAbilityDefinition
    {
        [Header("BowBasicShot Definition")]
        public Projectile arrowPrefab;
        public int baseDamage = 1;
        
        public float pauseTime = 0.01f;

        public float spreadPerArrow = 15f;
        
        public ShakeDefinition damageShake;

        public GameObject hitEffect;
        public AOEData aoeData;
    }
}
