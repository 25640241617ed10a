/*
 * DamageZone is 9, later values count to PackingGuide at 15, BeastOrgan is 17.
 */
namespace BeastBreaker
{
    public enum GameLayer
    {
        Default,
        DamageZone = 9,
        BeastBarrier,
        AvatarAttack,
        BeastCore,
        BeastScale,
        Wall,
        PackingGuide,
        BeastOrgan = 17
    }
}
