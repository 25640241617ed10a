/*
 * When an entity stops moving in this zone, a poison status built from the zone's magnitude is
 * queued as a fight reaction, and the attack's object stays active until that reaction runs.
 */
using System;
using BeastBreaker.Beasts;
using BeastBreaker.StatusEffects;
using RSG;
using UnityEngine;
using Vo;

namespace BeastBreaker.DamageZones
{
    public class PoisonZone : DamageZoneDefinition
    {
        public override void OnEntityStopMove(Entity entity, BeastAttack attack, DamageZoneValue zoneValue)
        {
            attack.gameObject.SetActive(true);
            StatusEffectValue statusValue = new StatusEffectValue();
            statusValue.effectDef = poisonEffect;
            // The magnitude is read now, when the entity stops, not later when the queued reaction
            // applies it.
            statusValue.magnitude = (int)zoneValue.magnitude;
            VoSingleton<FightManager>.I.AddReaction(() =>
            {
                entity.ApplyStatusEffect(statusValue);
                // The object is switched off inside the reaction, so it stays on between queueing
                // and resolution.
                attack.gameObject.SetActive(false);
                return Promise.Resolved();
            }, "PoisonZone: Apply Poison", null);
        }

        [Header("PoisonZone Definition")]
        public StatusEffectDefinition poisonEffect;
    }
}
