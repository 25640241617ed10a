/*
 * Enum listing which entity groups a damage zone targets, from none to all.
 */
namespace BeastBreaker.DamageZones
{
    public enum DamageZoneTarget
    {
        None,
        AvatarsOnly,
        ProjectilesOnly,
        AvatarsAndProjectiles,
        AllEntities,
    }
}
