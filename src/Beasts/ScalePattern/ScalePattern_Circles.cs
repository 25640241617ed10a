/*
 * Fills the soft outline with touching circles on a hexagonal lattice, using a flood fill that
 * starts at the generator origin. A set of active points waits to be expanded, and a set of closed
 * points holds those already used. Each pivot that is taken emits one circle and queues its six
 * neighbours, each one circle diameter away, but only if they lie inside the soft outline. The
 * loop stops when no active points remain or after 500 pivots. Neighbour points that pass the
 * containment test are also recorded for gizmo display.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vo;

namespace BeastBreaker.Beasts.ScalePattern
{
    public class ScalePattern_Circles : ScalePattern
    {
        private bool IsContained(Vector2 position, List<Vector2> outline)
        {
            return VoHelp2D.IsPointInPolygon(position, outline);
        }
        
        /// <summary>
        /// Places resolution points evenly around origin; 30 gives 30 points 12 degrees apart, and
        /// a fractional value such as 30.5 gives 31 points with a shorter closing gap.
        /// </summary>
        public List<Vector2> GenerateCircle(Vector2 origin, float radius, float resolution)
        {
            var path = new List<Vector2>();
            float pointAngle = 0f;
            float increment = 360f / resolution;
            for (var i = 0; i < resolution; i++)
            {
                path.Add(origin + VoHelp2D.GetVector(pointAngle, radius));
                pointAngle += increment;
            }

            return path;
        }

        /// <summary>
        /// Collects every contained neighbour, repeats included, across one call; the generator
        /// makes a new instance per generation.
        /// </summary>
        private List<HashVector> debugPoints = new List<HashVector>();
        public override List<List<Vector2>> GenerateOutlines(ScalePatternGenerator generator)
        {
            var center = generator.origin;
            var outline = new List<Vector2>(generator.softOutline.points);
            var radius = generator.circleRadius;

            // The two sets depend on HashVector equality, so a lattice point reached from
            // different pivots is treated as the same point.
            var activePoints = new HashSet<HashVector>();
            var closedPoints = new HashSet<HashVector>();
            activePoints.Add(new HashVector(center));

            // Neighbours sit two radii apart, so each circle just touches its six neighbours.
            float cellWidth = radius * 2;

            

            var results = new List<List<Vector2>>();
            
            int infLoopBreak = 0;

            // The cap of 500 limits output to at most 500 circles. Reaching it logs an error
            // instead of looping without end.
            while (activePoints.Count > 0 && infLoopBreak < 500)
            {
                // HashSet order is not defined, so the next pivot is any active point and the
                // output order can differ between runs.
                var pivot = activePoints.First();
                results.Add(GenerateCircle(pivot.vector, radius, generator.circleResolution));

                // The six directions are generator.angle plus 30, 90, 150 and so on, one every 60
                // degrees.
                float angle = generator.angle + 30;
                for (var i = 0; i < 6; i++)
                {
                    var hashedPoint = new HashVector(pivot.vector + VoHelp2D.GetVector(angle, cellWidth));
                    angle += 60f;

                    // Only neighbours are tested against the outline, so the origin's circle is
                    // always emitted, even when the origin lies outside.
                    if (!IsContained(hashedPoint.vector, outline))
                    {
                        continue;
                    }

                    // Points are recorded before the duplicate checks, so a point reached from
                    // several pivots shows up several times.
                    debugPoints.Add(hashedPoint);

                    if (closedPoints.Contains(hashedPoint)) {
                        continue;
                    }

                    if (activePoints.Contains(hashedPoint))
                    {
                        continue;
                    }

                    activePoints.Add(hashedPoint);
                }

                // The pivot is closed before it leaves the active set, so its neighbours can never
                // queue it again.
                closedPoints.Add(pivot);
                activePoints.Remove(pivot);
                infLoopBreak++;
            }

            if (infLoopBreak >= 500) {
                Debug.LogError("Infinite loop!");
            }

            return results;
        }

        public override void OnDrawGizmos(Transform transform)
        {
            if (debugPoints == null) {
                return;
            }
            
            var offset = 8f;
            Gizmos.color = Color.yellow;
            foreach (var v in debugPoints)
            {
                Gizmos.DrawWireSphere(transform.TransformPoint((Vector3)v.vector), offset);
                offset += 0.01f;
            }
        }
    }
}
