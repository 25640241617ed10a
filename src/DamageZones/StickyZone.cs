/*
 * When an entity stops moving in this zone, a reaction is queued that takes the zone's magnitude
 * from its avatar's actions.
 */
using System;
using BeastBreaker.Beasts;
using RSG;
using Vo;

namespace BeastBreaker.DamageZones
{
    public class StickyZone : DamageZoneDefinition
    {
        public override void OnEntityStopMove(Entity entity, BeastAttack attack, DamageZoneValue zoneValue)
        {
            VoSingleton<FightManager>.I.AddReaction(() =>
            {
                // The magnitude is read when the reaction runs, and the entity must have an
                // avatar.
                entity.avatar.actions.Lose((int)zoneValue.magnitude);
                return Promise.Resolved();
            }, "StickyZone: Remove Action", null);
        }
    }
}
