/*
 * Freeform tile defined by pathPoints, where x and y are the positions and a non-zero z turns the
 * edge that leaves that point into a Bezier curve. Each Bezier point expands to kBezierPoints
 * samples in the local path, and PathIndexToPointIndex relies on that fixed count to map a sample
 * back to its point. Helpers recentre the transform without moving the shape, measure edge
 * lengths, and size an invisible gizmo sphere from the bounding box.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vo;

namespace BeastBreaker.Beasts.Tiles
{
    public class TileShape_Path : TileShape
    {
        public const int kBezierPoints = 20;

        // Defines the points that make up the shape of the path.
        // If Z is non-zero, then the next line will use pathPoints[i].z instead of pathPoints[i + 1].z as a Bezier parameter
        public List<Vector3> pathPoints;

        /// <summary>
        /// The default is a 200 by 200 square centred on the transform, with all edges straight.
        /// </summary>
        private void Reset()
        {
            pathPoints = new List<Vector3>();
            pathPoints.Add(new Vector3(-100, -100));
            pathPoints.Add(new Vector3(-100, 100));
            pathPoints.Add(new Vector3(100, 100));
            pathPoints.Add(new Vector3(100, -100));
        }

        /// <summary>
        /// An empty or null list makes the shape invalid, and GetLocalPath would have nothing to
        /// build from.
        /// </summary>
        public override bool isValid => pathPoints != null && pathPoints.Count > 0;
        public override List<Vector2> GetLocalPath()
        {
            var path = new List<Vector2>();
            for (var i = 0; i < pathPoints.Count; i++)
            {
                // Bezier Point
                if (pathPoints[i].z != 0)
                {
                    // A Bezier point adds its own position plus 19 curve samples, and the next
                    // point then supplies the curve's end.
                    path.AddRange(GetBezierCurve(i));
                }
                else // Line Point
                {
                    path.Add(pathPoints[i]);
                }
            }

            return path;
        }

        /// <summary>
        /// Returns the centre of the world path, which need not match the transform position.
        /// </summary>
        public override Vector2 GetCenter()
        {
            return VoHelp2D.GetCenter(GetPath());
        }

        /// <summary>
        /// Moves the transform to newGlobalCenter and shifts every point by the same local offset,
        /// so the path stays where it was in world space.
        /// </summary>
        public void Recenter(Vector3 newGlobalCenter)
        {
            newGlobalCenter.z = 0;
            var offsetFromPosition = transform.InverseTransformPoint(newGlobalCenter);
            for (var i = 0; i < pathPoints.Count; i++)
            {
                // The offset goes through Vector2, so its z is zero and each point's Bezier angle
                // is kept.
                pathPoints[i] -= (Vector3)(Vector2)offsetFromPosition;
            }

            transform.position = newGlobalCenter;
        }

        /// <summary>
        /// Only a.z shapes the curve. Both control points sit half the chord length out, at +z from
        /// the line direction at A and mirrored at B. With A (0,0), B (100,0) and z 30, each handle
        /// is 50 long and angled 30 degrees off the chord.
        /// </summary>
        public List<Vector2> GetBezierCurve(int index)
        {
            var points = new List<Vector2>();

            var a = pathPoints[index]; // Point A
            var b = pathPoints[VoHelp.WrapCount(index + 1, pathPoints.Count)]; // Point B
            var pointA = (Vector2)a;
            var pointB = (Vector2)b;

            // B is left out on purpose, because the next path point adds it; this keeps the curve
            // at exactly kBezierPoints samples.
            points.Add(pointA);

            // Get the forward of the line
            float lineForward = VoHelp2D.GetAngle(pointB - pointA);

            // Determine the angle of the control points based off of the Start handle angle (A) and the forward of the line
            float forwardAngleA = VoHelp.WrapAngle(a.z + lineForward);
            float forwardAngleB = VoHelp.WrapAngle(-(a.z) + (lineForward + 180f));
            float dist = (pointB - pointA).magnitude;
            var P0 = pointA + VoHelp2D.GetVector(forwardAngleA, dist * 0.5f);
            var P1 = pointB + VoHelp2D.GetVector(forwardAngleB, dist * 0.5f);

            // 0.05 times 20 covers t from 0 to 1, so timeIncrement has to change together with
            // kBezierPoints.
            float timeIncrement = 0.05f;
            for (var i = 1; i < kBezierPoints; i++)
            {
                float time = i * timeIncrement;
                points.Add(VoHelp2D.EvalBezier(time, pointA, P0, P1, pointB));
            }

            return points;
        }

        /// <summary>
        /// Maps a local path sample index back to its pathPoints index. With a line, a Bezier point
        /// and a line, the running totals are 1, 21 and 22, so sample 5 maps to 1 and sample 21
        /// maps to 2.
        /// </summary>
        public int PathIndexToPointIndex(int pathIndex)
        {
            int index = 0;
            for (var i = 0; i < pathPoints.Count; i++)
            {
                if (pathPoints[i].z != 0)
                {
                    index += kBezierPoints;
                }
                else
                {
                    index++;
                }

                if (pathIndex < index)
                {
                    return i;
                }
            }

            // Indices past the end clamp to the last point.
            return pathPoints.Count - 1;
        }

        /// <summary>
        /// Sums the polyline from this point, or its sampled curve, to the next point, with the
        /// last point wrapping to the first.
        /// </summary>
        public float GetEdgeLength(int pointIndex)
        {
            var length = 0f;
            var points = new List<Vector2>();

            var pathPoint = pathPoints[pointIndex];
            if (pathPoint.z == 0) // Line Handle
            {
                points.Add(pathPoint);
            }
            else // Bezier Handle
            {
                points.AddRange(GetBezierCurve(pointIndex));
            }
            points.Add(pathPoints[VoHelp.WrapCount(pointIndex + 1, pathPoints.Count)]);

            for (var i = 0; i < points.Count - 1; i++)
            {
                length += (points[i] - points[i + 1]).magnitude;
            }

            return length;
        }

        public override void OnDrawGizmos()
        {
            base.OnDrawGizmos();

            var points = GetPath();

            if (points.Count == 0)
            {
                return;
            }

            Gizmos.color = Color.clear;
            Gizmos.DrawSphere((Vector3)VoHelp2D.GetCenter(points), GetRadius() * 0.5f);
        }

        /// <summary>
        /// Half of the local bounding box's larger side; the default square gives 100.
        /// </summary>
        public float GetRadius()
        {
            var min = new Vector2(float.MaxValue, float.MaxValue);
            var max = new Vector2(float.MinValue, float.MinValue);

            foreach (var p in GetLocalPath())
            {
                min.x = Mathf.Min(min.x, p.x);
                min.y = Mathf.Min(min.y, p.y);
                max.x = Mathf.Max(max.x, p.x);
                max.y = Mathf.Max(max.y, p.y);
            }

            return Mathf.Max(max.x - min.x, max.y - min.y) * 0.5f;
        }
    }
}
