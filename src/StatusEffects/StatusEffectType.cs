/*
 * Enum marking a status effect as positive or negative; Positive is zero.
 */
namespace BeastBreaker.StatusEffects
{
    public enum StatusEffectType
    {
        Positive,
        Negative
    }
}
