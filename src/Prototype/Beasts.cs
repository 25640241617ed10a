/*
 * Enums describing beasts: their type, ability component, rarity, tags and aim goal.
 */
using BeastBreaker.Resources;
using BeastBreaker.SpawnEffects;

namespace BeastBreaker.Prototype
{
    /// <summary>
    /// None comes first, so it is the zero value and default(BeastType).
    /// </summary>
    public enum BeastType
    {
        None,

        Speed,
        Damage,
        Mana,
        Stun,
        Block,
        Actions,
        StopFlee,
        Precision,
        AOE,
        Parry,
        Pickup,
        Pierce
    }

    public enum AbilityComponent
    {
        None,

        Blade,
        Hilt,
        OffHand,
        Helmet,
        Armor,
        TailCharm
    }

    /// <summary>
    /// Values are explicit and out of declaration order: casting Common, Uncommon and Rare to int
    /// gives 4, 2 and 1.
    /// </summary>
    public enum Rarity
    {
        None = 0,

        Common = 4,

        Uncommon = 2,

        Rare = 1
    }

    /// <summary>
    /// Every tag has an explicit value from 0 to 19, so int casts stay fixed if members are
    /// reordered.
    /// </summary>
    public enum BeastTag
    {
        None = 0,

        HardToAvoid = 1,
        HighDamage = 2,
        HighScales = 3,

        Swarm = 4,
        ManyAttacks = 5,

        LowersSpeed = 6,
        SmallCore = 7,

        ShootsBullets = 8,
        ShootsMissiles = 9,
        BLANK = 10,

        StrongCore = 11,
        LowersMana = 12,
        CoveredInCircles = 13,

        CoveredInChambers = 14,
        ExtraMoney = 15,
        CoresThatDamage = 16,

        ScalesThatDamage = 17,
        Heals = 18,
        IncreasesDamage = 19
    }

    public enum AimGoal
    {
        Safety,
        Danger,
        Money
    }
}
