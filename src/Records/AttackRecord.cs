/*
 * Holds one attack's details: the dealer, the target entity, the damage Resource and the impact
 * that caused it. attackingEntity is the dealer cast to Entity, or null when the dealer is some
 * other IDamageDealer.
 */
using BeastBreaker.Resources;

namespace BeastBreaker.Records
{
    public class AttackRecord
    {
        public IDamageDealer attacker;
        public Entity targetEntity;

        public Resource damage;

        public ImpactRecord ImpactRecord;

        public AttackRecord(IDamageDealer damageDealer, Entity target, Resource damageResource,
            ImpactRecord impact)
        {
            attacker = damageDealer;
            targetEntity = target;
            damage = damageResource;
            ImpactRecord = impact;
        }

        public Entity attackingEntity => attacker as Entity;
    }
}
