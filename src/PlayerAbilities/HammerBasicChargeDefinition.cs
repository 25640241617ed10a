/*
 * Inspector-set numbers for the charging hammer: base damage, the charge gained per projectile
 * step (2 by default), and the freeze length, shake and hit effect used on a damaging impact.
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
    public class HammerBasicChargeDefinition : HammerAbilityDefinition
    {
        [Header("HammerBasicCharge Definition")]
        public int baseDamage = 1;
        public int baseCharge = 2;
        
        public float pauseTime = 0.01f;
        
        public ShakeDefinition damageShake;

        public GameObject hitEffect;
    }
}
