/*
 * Inspector-set values for the fireball: the arrow prefab to instantiate, base damage, a recoil
 * step count, freeze length, shake, hit effect, and the area data attached to the arrow.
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
    public class SpellbookFireballDefinition : PlayerAbilityDefinition
    {
        [Header("SpellbookFireball Definition")]
        public Projectile arrowPrefab;
        public int baseDamage = 1;

        public int recoilSteps = 5;
        
        public float pauseTime = 0.01f;
        
        public ShakeDefinition damageShake;

        public GameObject hitEffect;
        public AOEData aoeData;
    }
}
