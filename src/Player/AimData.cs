/*
 * Plain data for one aim preview: the path's start, end and directions, drawn radius, bounce and
 * AOE settings, and leftover distance.
 */
using UnityEngine;

namespace BeastBreaker.Player
{
    public class AimData
    {
        public Vector2 start;
        public Vector2 end;
        public Vector2 startDir;
        public Vector2 endDir;
        public float radius;
        public bool doesBounce;
        public float remainingDist;
        public AOEData aoeData;
        public bool isSolid;
        public bool hasMovement => start != end;
    }
}
