/*
 * Fills an outline with hexagons by flood fill. Each pending centre emits a hexagon turned by the
 * generator's angle, then its six neighbouring centres are queued when inside the outline and
 * unseen, tracked by two HashVector sets. The origin is not tested, so its hexagon is always made.
 */
using System;
using System.Collections.Generic;
using Vo;
using UnityEngine;
using System.Linq;
using System.Security.Cryptography;

namespace BeastBreaker.Beasts.ScalePattern {
    public class ScalePattern_Hex : ScalePattern {
		List<HashVector> debugPoints = new List<HashVector>();
		private bool IsContained(Vector2 position, List<Vector2> outline) {
			return VoHelp2D.IsPointInPolygon(position, outline);
		}

		/// <summary>
		/// Six vertices, each radius from origin, starting at angle and stepping 60 degrees.
		/// </summary>
		public List<Vector2> GenerateHexagon(Vector2 origin, float angle, float radius) {
			List<Vector2> result = new List<Vector2>();
            for (int i = 0; i < 6; ++i) {
				result.Add(origin + VoHelp2D.GetVector(angle, radius));
				angle += 360f / 6;
            }
			return result;
        }

		public override List<List<Vector2>> GenerateOutlines(ScalePatternGenerator generator) {

			Vector2 origin = generator.origin;
			List<Vector2> outline = new List<Vector2>(generator.softOutline.points);
			float hexRadius = generator.hexRadius;

			HashSet<HashVector> completedPoints = new HashSet<HashVector>();
			HashSet<HashVector> pendingPoints = new HashSet<HashVector>();

			pendingPoints.Add(new HashVector(origin, 1f));

			// Equals radius·√3, the spacing of hexagons sharing an edge; radius 10 gives about
			// 17.32.
			float pointDistance = Mathf.Sqrt(hexRadius* hexRadius + hexRadius* hexRadius + hexRadius * hexRadius);

			int safetyCheck = 0;
			List<List<Vector2>> result = new List<List<Vector2>>();
			while (pendingPoints.Count > 0 && safetyCheck < 500) {
				HashVector point = pendingPoints.First();

				result.Add(GenerateHexagon(point.vector, generator.angle, hexRadius));

				// Starting 30 degrees past the vertex angle aims each step through an edge
				// midpoint rather than a vertex.
				float rotateAngle = (360f / 6 / 2) + generator.angle;
                for (int i = 0; i < 6; ++i) {
					HashVector newPoint = new HashVector(point.vector + VoHelp2D.GetVector(rotateAngle, pointDistance), 1f);
					rotateAngle += 360f / 6;
					// Only centres are tested, so hexagons centred just inside poke past the
					// outline and those centred just outside are never queued.
					if (IsContained(newPoint.vector, outline)) {
						debugPoints.Add(newPoint);
						if (!completedPoints.Contains(newPoint) && !pendingPoints.Contains(newPoint)) {
							pendingPoints.Add(newPoint);
						}
					}
				}

				completedPoints.Add(point);
				pendingPoints.Remove(point);

				++safetyCheck;
			}
			// Hitting the 500 cap logs an error but keeps the hexagons made.
			if (safetyCheck >= 500) {
				Debug.LogError("Infinite loop!");
			}

			return result;
		}

		public override void OnDrawGizmos(Transform transform) {
		if (debugPoints == null) {
			return;
		}

			float radius = 8;
		Gizmos.color = Color.yellow;
		foreach (HashVector point in debugPoints) {
			Gizmos.DrawWireSphere(transform.TransformPoint(point.vector), radius);
			radius += 0.01f;
		}
	}
	}
}
