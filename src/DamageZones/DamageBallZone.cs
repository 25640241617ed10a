/*
 * Overrides all five zone hooks with empty bodies. Because the base hooks are empty too, this zone
 * type has no gameplay effect and adds only what its definition fields carry, such as name, icon
 * and pattern.
 */
using BeastBreaker.Beasts;
using UnityEngine;
using Vo;

namespace BeastBreaker.DamageZones
{
    public class DamageBallZone : DamageZoneDefinition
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
