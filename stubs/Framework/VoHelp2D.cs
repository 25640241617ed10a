// Stand-in written for this project: the maker's framework 2D geometry helpers (VoHelp2D), with shape expand and clip done by Clipper2.
using System;
using System.Collections.Generic;
using System.Linq;
using Clipper2Lib;
using UnityEngine;

namespace Vo
{
	public static class VoHelp2D
	{
		const int Precision = 3;

		public static readonly Vector2[] surroundDirs =
		{
			new Vector2(1f, 0f), new Vector2(1f, 1f).normalized, new Vector2(0f, 1f), new Vector2(-1f, 1f).normalized,
			new Vector2(-1f, 0f), new Vector2(-1f, -1f).normalized, new Vector2(0f, -1f), new Vector2(1f, -1f).normalized,
		};

		public static float GetAngle(Vector2 direction)
		{
			return Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
		}

		public static Vector2 GetVector(float angle, float length = 1f)
		{
			var radians = angle * Mathf.Deg2Rad;
			return new Vector2(Mathf.Cos(radians) * length, Mathf.Sin(radians) * length);
		}

		public static Quaternion GetQuaternion(float angle)
		{
			return Quaternion.Euler(0f, 0f, angle);
		}

		public static Vector2 GetRandomDir()
		{
			return GetVector(UnityEngine.Random.Range(0f, 360f));
		}

		public static float SnapAngle(float angle, int directions)
		{
			var step = 360f / directions;
			return VoHelp.WrapAngle(Mathf.Round(angle / step) * step);
		}

		public static Vector2 SnapDirection(Vector2 direction, int directions)
		{
			return GetVector(SnapAngle(GetAngle(direction), directions));
		}

		public static bool IsPointInCircle(Vector2 point, Vector2 center, float radius)
		{
			return (point - center).sqrMagnitude <= radius * radius;
		}

		public static bool IsPointInPolygon(Vector2 point, List<Vector2> polygon)
		{
			var inside = false;
			for (int i = 0, j = polygon.Count - 1; i < polygon.Count; j = i++)
			{
				var a = polygon[i];
				var b = polygon[j];
				if ((a.y > point.y) != (b.y > point.y) && point.x < (b.x - a.x) * (point.y - a.y) / (b.y - a.y) + a.x)
				{
					inside = !inside;
				}
			}
			return inside;
		}

		public static float GetArea(List<Vector2> polygon)
		{
			return Mathf.Abs(SignedArea(polygon));
		}

		static float SignedArea(List<Vector2> polygon)
		{
			var sum = 0f;
			for (int i = 0, j = polygon.Count - 1; i < polygon.Count; j = i++)
			{
				sum += polygon[j].x * polygon[i].y - polygon[i].x * polygon[j].y;
			}
			return sum * 0.5f;
		}

		public static Vector2 GetCenter(List<Vector2> polygon)
		{
			if (polygon.Count == 0) return Vector2.zero;
			var area = SignedArea(polygon);
			if (Mathf.Abs(area) < 1e-6f)
			{
				return polygon.Aggregate(Vector2.zero, (sum, p) => sum + p) / polygon.Count;
			}
			var cx = 0f;
			var cy = 0f;
			for (int i = 0, j = polygon.Count - 1; i < polygon.Count; j = i++)
			{
				var cross = polygon[j].x * polygon[i].y - polygon[i].x * polygon[j].y;
				cx += (polygon[j].x + polygon[i].x) * cross;
				cy += (polygon[j].y + polygon[i].y) * cross;
			}
			return new Vector2(cx, cy) / (6f * area);
		}

		public static Vector2 EvalBezier(float t, Vector2 start, Vector2 control1, Vector2 control2, Vector2 end)
		{
			var u = 1f - t;
			return u * u * u * start + 3f * u * u * t * control1 + 3f * u * t * t * control2 + t * t * t * end;
		}

		public static List<Vector2> LocalToGlobal(List<Vector2> points, Transform transform)
		{
			return points.Select(p => (Vector2)transform.TransformPoint(p)).ToList();
		}

		public static List<Vector2> GlobalToLocal(List<Vector2> points, Transform transform)
		{
			return points.Select(p => (Vector2)transform.InverseTransformPoint(p)).ToList();
		}

		public static List<Vector2> ExpandShape(List<Vector2> shape, float delta, float arcTolerance, ClipperLib.JoinType joinType = ClipperLib.JoinType.jtRound)
		{
			if (shape == null || shape.Count < 3) return null;
			var tolerance = Math.Min(100.0 / Math.Max(arcTolerance, 1e-3), Math.Max(Math.Abs(delta), 1e-3) * 0.25);
			var result = Clipper.InflatePaths(new PathsD { ToPath(shape) }, delta, Clipper2Lib.JoinType.Round, EndType.Polygon, 2.0, Precision, tolerance);
			return Largest(result, SignedArea(shape) < 0f);
		}

		public static List<Vector2> ClipShapeIntersect(List<Vector2> shape, List<Vector2> clip)
		{
			if (shape == null || clip == null || shape.Count < 3 || clip.Count < 3) return null;
			var result = Clipper.Intersect(new PathsD { ToPath(shape) }, new PathsD { ToPath(clip) }, FillRule.NonZero, Precision);
			return Largest(result, SignedArea(shape) < 0f);
		}

		public static void DrawPathGizmos(List<Vector2> path, bool closed)
		{
			for (var i = 0; i + 1 < path.Count; i++)
			{
				Gizmos.DrawLine(path[i], path[i + 1]);
			}
			if (closed && path.Count > 2) Gizmos.DrawLine(path[path.Count - 1], path[0]);
		}

		static PathD ToPath(List<Vector2> shape)
		{
			return new PathD(shape.Select(p => new PointD(p.x, p.y)));
		}

		static List<Vector2> Largest(PathsD paths, bool clockwise)
		{
			var best = paths.Where(p => p.Count >= 3).OrderByDescending(p => Math.Abs(Clipper.Area(p))).FirstOrDefault();
			if (best == null) return null;
			var points = best.Select(p => new Vector2((float)p.x, (float)p.y)).ToList();
			if ((SignedArea(points) < 0f) != clockwise) points.Reverse();
			return points;
		}
	}
}
