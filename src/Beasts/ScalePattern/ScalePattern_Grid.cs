/*
 * Splits an outline into grid cells by flood fill. From the origin, optionally shifted half a
 * cell, each pending point is the base corner of a cell rotated by the generator's angle. A cell
 * with any corner inside the outline is kept and its four edge neighbours are queued, so cells
 * wholly outside end the spread. Two HashVector sets stop points being queued twice, and queued
 * points are kept for gizmos.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Vo;
using UnityEngine;
using System.Linq;

namespace BeastBreaker.Beasts.ScalePattern {
	public class ScalePattern_Grid : ScalePattern {

		const float kHashScale = 1f;

		/// <summary>
		/// Replaced on each GenerateOutlines call; null until the first, which OnDrawGizmos checks.
		/// </summary>
		private List<HashVector> debugPoints = null;
		
		private bool IsContained(Vector2 position, List<Vector2> outline) {
			return VoHelp2D.IsPointInPolygon(position, outline);
		}

		public override List<List<Vector2>> GenerateOutlines(ScalePatternGenerator generator) {

			Vector2 origin = generator.origin;
			List<Vector2> outline = new List<Vector2>(generator.softOutline.points);
			float gridCellWidth = generator.gridCellWidth;
			float gridCellHeight = generator.gridCellHeight;
			Vector2 vecRight = VoHelp2D.GetVector(generator.angle, 1);
			Vector2 vecUp = VoHelp2D.GetVector(generator.angle + 90, 1);

			// An origin outside the outline yields an empty list.
			if (!IsContained(origin, outline)) {
				Debug.LogError(string.Format("Origin ({0}) is not contained in outline", origin));
				return new List<List<Vector2>>();
			}

			Vector2 startPoint = origin;
			if (!generator.gridAlignToCorner) {
				// Moves half a cell back along vecRight and half forward along vecUp; width and
				// height 10 give origin - 5·vecRight + 5·vecUp.
				startPoint -= vecRight * gridCellWidth * 0.5f - vecUp * gridCellHeight * 0.5f;
			}

			HashSet<HashVector> completedPoints = new HashSet<HashVector>();
			HashSet<HashVector> pendingPoints = new HashSet<HashVector>();

			pendingPoints.Add(new HashVector(startPoint, kHashScale));

			List<List<Vector2>> result = new List<List<Vector2>>();

			debugPoints = new List<HashVector>();

			int safetyCheck = 0;
			// One point per pass, so at most 500 are examined.
			while (pendingPoints.Count > 0 && safetyCheck < 500) {
				// Set order is unspecified; any pick works since every pending point is eventually
				// taken.
				HashVector point = pendingPoints.First();

				Vector2[] corners = new Vector2[] {
					point.vector,
					point.vector + vecRight * gridCellWidth,
					point.vector + vecRight * gridCellWidth + vecUp * gridCellHeight,
					point.vector + vecUp * gridCellHeight,
				};

				Vector2 center = (corners[0] + corners[1] + corners[2] + corners[3]) / 4;

				int pointsContained = 0;
				foreach (Vector2 corner in corners) {
					if (IsContained(corner, outline)) {
						++pointsContained;
					}
				}

				// Cells straddling the edge count, so the result covers the outline with a ragged
				// border.
				if (pointsContained > 0) {
					result.Add(new List<Vector2>(corners));

					// Base corners of the cells above, right, below and left.
					Vector2[] newCorners = new Vector2[] {
						corners[0] + vecUp * gridCellHeight,
						corners[0] + vecRight * gridCellWidth,
						corners[0] - vecUp * gridCellHeight,
						corners[0] - vecRight * gridCellWidth
					};

					foreach (Vector2 newCorner in newCorners) {
						HashVector newPoint = new HashVector(newCorner, kHashScale);
						if (!completedPoints.Contains(newPoint) && !pendingPoints.Contains(newPoint)) {
							debugPoints.Add(newPoint);
							pendingPoints.Add(newPoint);
						}
					}
				}

				completedPoints.Add(point);
				pendingPoints.Remove(point);

				++safetyCheck;
			}
			// The cap logs an error but still returns the cells built.
			if (safetyCheck >= 500) {
				Debug.LogError("Infinite loop!");
			}

			return result;
		}

		public override void OnDrawGizmos(Transform transform) {
			if (debugPoints == null) {
				return;
			}

			// Each sphere is 0.01 larger than the last, from 8.
			float radius = 8;
			Gizmos.color = Color.yellow;
			foreach (HashVector point in debugPoints) {
				Gizmos.DrawWireSphere(transform.TransformPoint(point.vector), radius);
				radius += 0.01f;
			}
		}
	}
}
