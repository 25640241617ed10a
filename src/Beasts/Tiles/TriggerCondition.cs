/*
 * Names when a beast tile triggers: impact, attack, damage, death, or never.
 */
namespace BeastBreaker.Beasts.Tiles
{
    public enum TriggerCondition
    {
        None,
        OnImpact,
        OnAttack,
        OnDamage,
        OnDeath
    }
}
