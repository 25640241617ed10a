/*
 * Enum choosing whether a spawn magnitude scales strength or spawn count.
 */
namespace BeastBreaker.SpawnEffects
{
    public enum SpawnMagnitudeType
    {
        None = 0,
        StrengthMagnitude = 1,
        SpawnCountMagnitude = 2
    }
}
