/*
 * On attack trigger, the attack's object is switched on, one damage reaction is queued per
 * overlapping entity, the camera shakes if a shake is set, and the object is switched off again.
 */
using System;
using BeastBreaker.Beasts;
using RSG;
using UnityEngine;
using Vo;

namespace BeastBreaker.DamageZones
{
    public class BeastAttackZone : DamageZoneDefinition
    {
        public override void OnTriggerAttack(BeastAttack attack, DamageZoneValue zoneValue)
        {
            attack.gameObject.SetActive(true);
            foreach (Entity entity in attack.overlappingEntities)
            {
                // Each closure captures its own loop entity, so every overlapping entity gets its
                // own hit of the zone magnitude.
                VoSingleton<FightManager>.I.AddReaction(() => entity.Damage((int)zoneValue.magnitude, (attack.attackingEntities.Count > 0) ? attack.attackingEntities[0] : null, null), "BeastAttackZone: Dealing Damage", null);
            }
            if (attack.attackShake != null)
            {
                VoSingleton<WorldCamera>.I.shaker.Shake(attack.attackShake, 1f);
            }
            attack.gameObject.SetActive(false);
        }
    }
}
