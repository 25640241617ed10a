/*
 * Inspector-set numbers for the bounce hammer: base damage, the charge value its ability reports,
 * and the freeze length, shake and hit effect used when an impact deals damage.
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
    public class HammerBasicBounceDefinition : HammerAbilityDefinition
    {
        [Header("HammerBasicBounce Definition")]
        public int baseDamage = 1;
        public int baseCharge = 2;
        
        public float pauseTime = 0.01f;
        
        public ShakeDefinition damageShake;

        public GameObject hitEffect;
    }
}
