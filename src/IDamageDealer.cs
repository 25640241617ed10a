/*
 * Anything that deals damage exposes a name for itself through this.
 */
namespace BeastBreaker
{
    public interface IDamageDealer
    {
        string damageDealerName { get; }
    }
}
