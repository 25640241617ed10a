/*
 * When an entity stops moving in this zone, a fight reaction is queued that damages it by the
 * zone's magnitude.
 */
using System;
using BeastBreaker.Beasts;
using RSG;
using Vo;

namespace BeastBreaker.DamageZones
{
    public class AcidZone : DamageZoneDefinition
    {
        public override void OnEntityStopMove(Entity entity, BeastAttack attack, DamageZoneValue zoneValue)
        {
            // The damage is credited to the attack's first attacking entity, or to null when that
            // list is empty.
            VoSingleton<FightManager>.I.AddReaction(() => entity.Damage((int)zoneValue.magnitude, (attack.attackingEntities.Count > 0) ? attack.attackingEntities[0] : null, null), "Acid Zone: Deal Damage", null);
        }
    }
}
