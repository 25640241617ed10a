/*
 * Inspector-set values for the spin hammer: base damage, stepMult turning each combo point into
 * extra steps (10 by default), the freeze per overlap, shake, hit effect, and the area data put on
 * the projectile.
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
    public class HammerSpinMoveDefinition : HammerAbilityDefinition
    {
        [Header("HammerSpinMove Definition")]
        public int baseDamage = 1;
        public int stepMult = 10;
        public float pauseTime = 0.01f;
        
        public ShakeDefinition damageShake;
        public GameObject hitEffect;
        public AOEData aoeData;
    }
}
