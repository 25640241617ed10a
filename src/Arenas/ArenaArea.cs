/*
 * Names thirteen arena regions: anywhere, in or out of bounds, center, edge, four triangles and
 * four quadrants.
 */
namespace BeastBreaker.Arenas
{
    public enum ArenaArea
    {
        Anywhere,
        InBounds,
        OutOfBounds,
        CenterOfArena,
        EdgeOfArena,
        NorthTriangle,
        EastTriangle,
        SouthTriangle,
        WestTriangle,
        NorthQuadrant,
        EastQuadrant,
        SouthQuadrant,
        WestQuadrant
    }
}
