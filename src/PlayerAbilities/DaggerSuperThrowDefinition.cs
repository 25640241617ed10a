/*
 * Inspector-set data for the single dagger throw: the dagger prefab to instantiate, its base
 * damage, and the freeze, shake and particle settings used on a damaging hit.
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
    public class DaggerSuperThrowDefinition : DaggerAbilityDefinition
    {
        [Header("DaggerSuperThrow Definition")]
        public Projectile daggerPrefab;
        public int baseDamage = 1;
        public float pauseTime = 0.01f;
        
        public ShakeDefinition damageShake;

        public GameObject hitEffect;
    }
}
