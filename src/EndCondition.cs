/*
 * Names how a fight ended, with None as the zero value.
 */
namespace BeastBreaker
{
    public enum EndCondition
    {
        None,
        PlayerQuit,
        AvatarDied,
        BeastFlee,
        BeastDefeated
    }
}
