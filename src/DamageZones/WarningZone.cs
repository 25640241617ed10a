/*
 * Overrides all five zone hooks with empty bodies. Since the base hooks are also empty, this zone
 * does nothing during play and contributes only its definition's display and pattern data.
 */
using BeastBreaker.Beasts;
using UnityEngine;
using Vo;

namespace BeastBreaker.DamageZones
{
    public class WarningZone : DamageZoneDefinition
    {
        public override void OnTriggerAttack(BeastAttack attack, DamageZoneValue zoneValue)
        {
        }

        public override void OnEntityEnter(Entity entity, BeastAttack attack, DamageZoneValue zoneValue)
        {
        }

        public override void OnEntityExit(Entity entity, BeastAttack attack, DamageZoneValue zoneValue)
        {
        }

        public override void OnEntityStartMove(Entity entity, BeastAttack attack, DamageZoneValue zoneValue)
        {
        }

        public override void OnEntityStopMove(Entity entity, BeastAttack attack, DamageZoneValue zoneValue)
        {
        }
    }
}
