/*
 * Records a path as a polyline: a start point and direction, impacts appended in order, and an end
 * point and direction set by Complete. GetTotalDist sums the segment lengths, and GetPoint walks
 * the same segments to find the position and heading at a given distance along the path.
 */
using System.Collections.Generic;
using BeastBreaker.Records;
using UnityEngine;

namespace BeastBreaker
{
    public class MovePath
    {
        public Vector2 start { get; private set; }
        public Vector2 startDir { get; private set; }
        
        public Vector2 end { get; private set; }
        public Vector2 endDir { get; private set; }
        
        public List<ImpactRecord> impacts { get; private set; }

        public bool isCompleted { get; private set; }

        public int bounceCount { get; private set; }
        
        public MovePath(Vector2 startPos, Vector2 startDirection)
        {
            start = startPos;
            startDir = startDirection;
            
            impacts = new List<ImpactRecord>();
            
            bounceCount = 0;
            
            isCompleted = false;
        }

        public void Complete(Vector2 endPos, Vector2 endDirection)
        {
            end = endPos;
            endDir = endDirection;

            isCompleted = true;
        }

        public void AddImpact(ImpactRecord impact)
        {
            // Index is the impact's position in the list, while bounceIndex counts bounces only.
            // For example, a bounce, a hit and a bounce get indices 0, 1, 2 and bounce indices 0,
            // -1, 1.
            impact.index = impacts.Count;
            impacts.Add(impact);
            
            if (impact.isBounce)
            {
                impact.bounceIndex = bounceCount;
                bounceCount += 1;
            }
            else
            {
                impact.bounceIndex = -1;
            }
        }
        
        #region Formulas

        /// <summary>
        /// Expects Complete to have set end; until then end is the zero vector.
        /// </summary>
        public float GetTotalDist()
        {
            float total = 0;
            
            var prevPos = start;
            foreach (var impact in impacts)
            {
                total = total + (impact.pos - prevPos).magnitude;
                prevPos = impact.pos;
            }

            total = total + (end - prevPos).magnitude;

            return total;
        }
        
        public Vector2 GetPoint(float atDist, out Vector2 dir)
        {
            //EXPLAIN: Same algorithm as GetTotalDist, but we need to break out and do special calculations if the point it's at is that segment
            float currentDist = atDist;
            var prevPos = start;
            foreach (var impact in impacts)
            {
                var thisLength = (impact.pos - prevPos).magnitude;
                // Example: start (0,0), impact (3,0), end (3,4). At distance 5 the first segment,
                // of length 3, is passed with 2 left over. The final segment has length 4, so the
                // point is (3,2) with heading (0,1).
                if (currentDist <= thisLength)
                {
                    //Point is on this segment
                    var thisPercent = Mathf.Clamp01(currentDist / thisLength);
                    dir = (impact.pos - prevPos).normalized;
                    return Vector2.Lerp(prevPos, impact.pos, thisPercent);
                }

                prevPos = impact.pos;
                currentDist = currentDist - thisLength;
            }
            
            //Final segment
            var length = (end - prevPos).magnitude;
            if (currentDist <= length)
            {
                //Point is on this segment
                var percent = Mathf.Clamp01(currentDist / length);
                dir = (end - prevPos).normalized;
                return Vector2.Lerp(prevPos, end, percent);
            }

            // Distances past the total length return end and endDir, while negative distances
            // clamp to start through Clamp01.
            dir = endDir;
            return end; //We did not reach any segments
        }

        #endregion
    }
}
