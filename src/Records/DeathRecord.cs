/*
 * Records a death: who dealt it, which entity died, and whether it came from touch;
 * attackingEntity is null for non-Entity dealers.
 */
namespace BeastBreaker.Records
{
    public class DeathRecord
    {
        public IDamageDealer attacker;
        public Entity targetEntity;

        public bool diedFromTouch;

        public DeathRecord(IDamageDealer damageDealer, Entity target, bool fromTouch)
        {
            attacker = damageDealer;
            targetEntity = target;
            diedFromTouch = fromTouch;
        }

        public Entity attackingEntity => attacker as Entity;
    }
}
