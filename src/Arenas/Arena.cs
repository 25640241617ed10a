/*
 * Models the arena as a rectangle centred on the origin, with its size set at runtime. Height
 * comes from width through the fixed aspect ratio. SetArenaSize stores the size and then moves
 * four thick box-collider walls so they enclose the rectangle. IsPointInArea sorts points into
 * named regions: bounds, a centre box, diagonal triangles and half-planes.
 */
using BeastBreaker.Beasts.Tiles;
using UnityEngine;

namespace BeastBreaker.Arenas
{

    public class Arena : MonoBehaviour
    {

        [Header("Collision")]
        public BoxCollider2D topWall;
        public BoxCollider2D bottomWall;
        public BoxCollider2D leftWall;
        public BoxCollider2D rightWall;

        /// <summary>
        /// Stays at 0 until SetArenaSize is called, and every bound below comes from it.
        /// </summary>
        public float size { get; private set; }

        public float width => size;
        public float height => size / Constants.ARENA_ASPECT_RATIO;

        /// <summary>
        /// Each edge is half the width or height away from the origin, since the arena is centred
        /// there.
        /// </summary>
        public float left => -width / 2f;
        public float right => width / 2f;
        public float top => height / 2f;
        public float bottom => -height / 2f;

        /// <summary>
        /// Each wall is 1000 units thick and sits just outside its edge, with its inner face flush
        /// against that edge. Walls are 2 × 1000 units longer than the side they cover, so the
        /// corners overlap. For example, with size 100 the left wall's centre lands at x = -50 -
        /// 500 = -550.
        /// </summary>
        public void SetArenaSize(float size)
        {
            this.size = size;

            float wallThiccness = 1000f;

            topWall.transform.position = new Vector2(0, top + wallThiccness / 2f);
            topWall.size = new Vector2(width + (2 * wallThiccness), wallThiccness);

            bottomWall.transform.position = new Vector2(0, bottom - wallThiccness / 2f);
            bottomWall.size = new Vector2(width + (2 * wallThiccness), wallThiccness);

            leftWall.transform.position = new Vector2(left - wallThiccness / 2f, 0);
            leftWall.size = new Vector2(wallThiccness, height + (2 * wallThiccness));

            rightWall.transform.position = new Vector2(right + wallThiccness / 2f, 0);
            rightWall.size = new Vector2(wallThiccness, height + (2 * wallThiccness));
        }

        public bool IsPointInArea(Vector3 point, ArenaArea area)
        {
            switch (area)
            {
                case ArenaArea.Anywhere:
                    return true;
                case ArenaArea.InBounds:
                    return left <= point.x && point.x <= right
                        && bottom <= point.y && point.y <= top;
                case ArenaArea.OutOfBounds:
                    return !(left <= point.x && point.x <= right
                        && bottom <= point.y && point.y <= top);
                // The centre box is the arena scaled by ARENA_CENTER_RATIO around the origin, and
                // EdgeOfArena is everything outside it, including points beyond the walls.
                case ArenaArea.CenterOfArena:
                    return (-width * Constants.ARENA_CENTER_RATIO / 2f) <= point.x && point.x <= (width * Constants.ARENA_CENTER_RATIO / 2f)
                        && (-height * Constants.ARENA_CENTER_RATIO / 2f) <= point.y && point.y <= (height * Constants.ARENA_CENTER_RATIO / 2f);
                case ArenaArea.EdgeOfArena:
                    return !((-width * Constants.ARENA_CENTER_RATIO / 2f) <= point.x && point.x <= (width * Constants.ARENA_CENTER_RATIO / 2f)
                        && (-height * Constants.ARENA_CENTER_RATIO / 2f) <= point.y && point.y <= (height * Constants.ARENA_CENTER_RATIO / 2f));
                // The triangles are split by the lines y = ±x / ARENA_ASPECT_RATIO, which pass
                // through the arena corners. They do not check bounds. Boundary points and the
                // origin belong to North, South includes its boundary lines when y < 0, and East
                // and West are strict.
                case ArenaArea.NorthTriangle:
                    return point.y >= Mathf.Abs(point.x) / Constants.ARENA_ASPECT_RATIO;
                case ArenaArea.EastTriangle:
                    return point.x > Constants.ARENA_ASPECT_RATIO * Mathf.Abs(point.y);
                case ArenaArea.SouthTriangle:
                    return point.y < 0 && Mathf.Abs(point.x) <= -point.y * Constants.ARENA_ASPECT_RATIO;
                case ArenaArea.WestTriangle:
                    return -point.x > Constants.ARENA_ASPECT_RATIO * Mathf.Abs(point.y);
                // Quadrants are half-planes that overlap each other. A point with y = 0 counts as
                // North, and one with x = 0 counts as East.
                case ArenaArea.NorthQuadrant:
                    return point.y >= 0;
                case ArenaArea.EastQuadrant:
                    return point.x >= 0;
                case ArenaArea.SouthQuadrant:
                    return point.y < 0;
                case ArenaArea.WestQuadrant:
                    return point.x < 0;
                // Any ArenaArea value not listed here is treated as outside.
                default:
                    return false;
            }
        }

        /// <summary>
        /// Same width and height formula as the instance properties, but it needs no Arena
        /// instance.
        /// </summary>
        public static Vector2 GetArenaDimensions(float size)
        {
            return new Vector2(size, size / Constants.ARENA_ASPECT_RATIO);
        }
    }

}
