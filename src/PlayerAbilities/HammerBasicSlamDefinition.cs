/*
 * Inspector-set values for the slam hammer: base damage, a short freeze on a damaging overlap, the
 * longer slamPauseTime queued around each repeated flash, the shake, and the area data put on the
 * projectile.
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
    public class HammerBasicSlamDefinition : HammerAbilityDefinition
    {
        [Header("HammerBasicSlam Definition")]
        public int baseDamage = 1;
        
        public float pauseTime = 0.01f;
        public float slamPauseTime = 0.3f;
        
        public ShakeDefinition damageShake;

        public GameObject hitEffect;
        public AOEData aoeData;
    }
}
