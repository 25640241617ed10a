namespace BeastBreaker
{
    /// <summary>
    /// Input action ids of the attack buttons.
    /// </summary>
    public enum ActionId
    {
        ATTACK_SHORT = 10,
        ATTACK_MID = 11,
        ATTACK_LONG = 12,
        JAB_LEFT = 13,
        JAB_RIGHT = 14
    }
}
