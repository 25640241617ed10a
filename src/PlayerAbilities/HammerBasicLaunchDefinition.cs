/*
 * Inspector-set values for the launch hammer: base damage, the pause queued after each tile's
 * damage, the shake scaled by hit count, and a hit effect.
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
    public class HammerBasicLaunchDefinition : HammerAbilityDefinition
    {
        [Header("HammerBasicLaunch Definition")]
        public int baseDamage = 1;
        public float pauseTime = 0.01f;
        public ShakeDefinition damageShake;

        public GameObject hitEffect;
    }
}
