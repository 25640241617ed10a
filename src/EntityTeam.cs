/*
 * Names entity teams: none, players, and three beast teams.
 */
namespace BeastBreaker
{
    public enum EntityTeam
    {
        NONE,
        PLAYERS,
        BEAST_1,
        BEAST_2,
        BEAST_3
    }
}
