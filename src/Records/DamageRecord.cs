/*
 * Records damage to an entity: dealer, target and impact are set on construction, and the health
 * and block numbers are filled in afterwards. damageRecieved is initialHealth minus resultHealth,
 * so health going from 10 to 7 gives 3.
 */
namespace BeastBreaker.Records
{
    public class DamageRecord
    {
        public IDamageDealer attacker;
        public Entity targetEntity;

        public int initialHealth;
        public int damageApplied;
        public int blockRemoved;
        public int resultHealth;

        public ImpactRecord ImpactRecord;

        public DamageRecord(IDamageDealer damageDealer, Entity target, ImpactRecord impact)
        {
            attacker = damageDealer;
            targetEntity = target;
            ImpactRecord = impact;
        }

        public Entity attackingEntity => attacker as Entity;

        public int damageRecieved => initialHealth - resultHealth;
    }
}
