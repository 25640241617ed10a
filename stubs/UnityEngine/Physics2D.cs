// Stand-in written for this project: the engine's 2D physics queries (LayerMask, the 2D colliders, RaycastHit2D, ContactFilter2D, Physics2D).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };

		[SerializeField]
		int m_Mask;

		public int value
		{
			get { return m_Mask; }
			set { m_Mask = value; }
		}

		public static implicit operator int(LayerMask mask) => mask.m_Mask;
		public static implicit operator LayerMask(int value) => new LayerMask { m_Mask = value };

		/// <summary>
		/// Unity's LayerMask has no such method, since its layer names come from the project's tag
		/// and layer settings. Here this array holds them, so NameToLayer and GetMask know only the
		/// built-in names and whatever is set through this call. A layer outside 0 to 31 throws
		/// IndexOutOfRangeException.
		/// </summary>
		public static void SetLayerName(int layer, string name)
		{
			names[layer] = name ?? "";
		}

		public static string LayerToName(int layer)
		{
			return layer >= 0 && layer < names.Length ? names[layer] : "";
		}

		public static int NameToLayer(string layerName)
		{
			return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName);
		}

		public static int GetMask(params string[] layerNames)
		{
			if (layerNames == null) throw new ArgumentNullException(nameof(layerNames));
			var mask = 0;
			foreach (var layer in layerNames.Select(NameToLayer).Where(l => l >= 0))
			{
				mask |= 1 << layer;
			}
			return mask;
		}

		public override string ToString() => m_Mask.ToString();
	}

	public struct RaycastHit2D
	{
		public Vector2 centroid { get; set; }
		public Vector2 point { get; set; }
		public Vector2 normal { get; set; }
		public float distance { get; set; }
		public float fraction { get; set; }
		public Collider2D collider { get; internal set; }
		public Transform transform => collider != null ? collider.transform : null;

		public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
	}

	public struct ContactFilter2D
	{
		public bool useTriggers;
		public bool useLayerMask;
		public LayerMask layerMask;

		public void SetLayerMask(LayerMask mask)
		{
			layerMask = mask;
			useLayerMask = true;
		}

		/// <summary>
		/// Only trigger use and the layer mask are checked here, while Unity's ContactFilter2D can
		/// also filter by depth and normal angle. A default filter has useTriggers false, so it
		/// skips trigger colliders until that is set.
		/// </summary>
		internal bool Passes(Collider2D c) => (useTriggers || !c.isTrigger) && (!useLayerMask || (layerMask & (1 << c.gameObject.layer)) != 0);
	}

	public class Collider2D : Behaviour
	{
		[SerializeField]
		Vector2 m_Offset;
		[SerializeField]
		bool m_IsTrigger;

		internal int version;
		Shape cached;
		int cachedVersion = -1;
		Vector3 cachedPosition, cachedScale;
		Quaternion cachedRotation;
		Vector3 position, scale;
		Quaternion rotation;

		public Vector2 offset
		{
			get { return m_Offset; }
			set { m_Offset = value; version++; }
		}

		public bool isTrigger
		{
			get { return m_IsTrigger; }
			set { m_IsTrigger = value; }
		}

		public bool OverlapPoint(Vector2 point)
		{
			return Physics2D.Live(this) && world.Contains(point);
		}

		internal virtual void Build(Shape s)
		{
		}

		internal Vector2 World(Vector2 local)
		{
			return position + rotation * Vector3.Scale(scale, local + m_Offset);
		}

		internal float WorldScale => Math.Max(Math.Abs(scale.x), Math.Abs(scale.y));

		internal Shape world
		{
			get
			{
				position = transform.position;
				rotation = transform.rotation;
				scale = transform.lossyScale;
				if (cached != null && cachedVersion == version && Same(position, cachedPosition) && Same(scale, cachedScale) && rotation.x == cachedRotation.x && rotation.y == cachedRotation.y && rotation.z == cachedRotation.z && rotation.w == cachedRotation.w) return cached;
				cached = new Shape();
				Build(cached);
				cached.Bound();
				cachedVersion = version;
				cachedPosition = position;
				cachedScale = scale;
				cachedRotation = rotation;
				return cached;
			}
		}

		static bool Same(Vector3 a, Vector3 b) => a.x == b.x && a.y == b.y && a.z == b.z;

		internal sealed class Shape
		{
			internal bool circle, closed;
			internal Vector2 centre, min, max;
			internal float radius;
			internal readonly List<Vector2[]> loops = new List<Vector2[]>();

			internal void Bound()
			{
				if (circle)
				{
					min = centre - Vector2.one * radius;
					max = centre + Vector2.one * radius;
					return;
				}
				min = Vector2.one * float.MaxValue;
				max = Vector2.one * float.MinValue;
				foreach (var p in loops.SelectMany(l => l))
				{
					min = Vector2.Min(min, p);
					max = Vector2.Max(max, p);
				}
			}

			bool Near(Vector2 lo, Vector2 hi) => lo.x <= max.x && hi.x >= min.x && lo.y <= max.y && hi.y >= min.y;

			int EdgeCount(Vector2[] loop) => loop.Length < 2 ? 0 : closed ? loop.Length : loop.Length - 1;

			internal bool Contains(Vector2 p)
			{
				if (circle) return (p - centre).sqrMagnitude <= radius * radius;
				if (!closed || !Near(p, p)) return false;
				var inside = false;
				foreach (var loop in loops)
				{
					for (int i = 0, j = loop.Length - 1; i < loop.Length; j = i++)
					{
						if ((loop[i].y > p.y) != (loop[j].y > p.y) && p.x < (loop[j].x - loop[i].x) * (p.y - loop[i].y) / (loop[j].y - loop[i].y) + loop[i].x) inside = !inside;
					}
				}
				return inside;
			}

			internal float Closest(Vector2 p, out Vector2 point, out Vector2 edge)
			{
				var best = float.PositiveInfinity;
				point = edge = Vector2.zero;
				foreach (var loop in loops)
				{
					for (var i = 0; i < EdgeCount(loop); i++)
					{
						Vector2 a = loop[i], e = loop[(i + 1) % loop.Length] - a;
						var s = e.sqrMagnitude > 0f ? Mathf.Clamp01(Vector2.Dot(p - a, e) / e.sqrMagnitude) : 0f;
						var q = a + e * s;
						var d = (p - q).magnitude;
						if (d >= best) continue;
						best = d;
						point = q;
						edge = e;
					}
				}
				return best;
			}

			internal bool OverlapsCircle(Vector2 c, float r)
			{
				if (!Near(c - Vector2.one * r, c + Vector2.one * r)) return false;
				if (circle) return (c - centre).sqrMagnitude < (r + radius) * (r + radius);
				return Contains(c) || Closest(c, out _, out _) < r;
			}

			internal bool Overlaps(Shape o)
			{
				if (!Near(o.min, o.max)) return false;
				if (circle) return o.OverlapsCircle(centre, radius);
				if (o.circle) return OverlapsCircle(o.centre, o.radius);
				foreach (var la in loops)
				{
					for (var i = 0; i < EdgeCount(la); i++)
					{
						foreach (var lb in o.loops)
						{
							for (var j = 0; j < o.EdgeCount(lb); j++)
							{
								if (Cross(la[i], la[(i + 1) % la.Length], lb[j], lb[(j + 1) % lb.Length])) return true;
							}
						}
					}
				}
				return o.loops.Any(l => l.Length > 0 && Contains(l[0])) || loops.Any(l => l.Length > 0 && o.Contains(l[0]));
			}

			static float Side(Vector2 a, Vector2 b, Vector2 p) => (b.x - a.x) * (p.y - a.y) - (b.y - a.y) * (p.x - a.x);

			static bool Cross(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
			{
				float d1 = Side(c, d, a), d2 = Side(c, d, b), d3 = Side(a, b, c), d4 = Side(a, b, d);
				if (((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0))) return true;
				return (d1 == 0 && OnSegment(c, d, a)) || (d2 == 0 && OnSegment(c, d, b)) || (d3 == 0 && OnSegment(a, b, c)) || (d4 == 0 && OnSegment(a, b, d));
			}

			static bool OnSegment(Vector2 a, Vector2 b, Vector2 p) => p.x >= Math.Min(a.x, b.x) && p.x <= Math.Max(a.x, b.x) && p.y >= Math.Min(a.y, b.y) && p.y <= Math.Max(a.y, b.y);

			static bool RayCircle(Vector2 o, Vector2 d, Vector2 c, float r, out float t)
			{
				var m = o - c;
				float b = Vector2.Dot(m, d), k = m.sqrMagnitude - r * r, disc = b * b - k;
				t = -b - (float)Math.Sqrt(Math.Max(disc, 0f));
				return !(k > 0f && b > 0f) && disc >= 0f && t >= 0f;
			}

			internal bool Cast(Vector2 o, float r, Vector2 d, float distance, out float t, out Vector2 normal, out Vector2 point)
			{
				t = 0f;
				normal = point = Vector2.zero;
				var end = float.IsInfinity(distance) ? o : o + d * distance;
				var reach = Vector2.one * r;
				if (!float.IsInfinity(distance) && !Near(Vector2.Min(o, end) - reach, Vector2.Max(o, end) + reach)) return false;
				if (circle)
				{
					var m = o - centre;
					if (m.sqrMagnitude < (r + radius) * (r + radius))
					{
						normal = m.sqrMagnitude > 1e-12f ? m.normalized : d.sqrMagnitude > 0f ? -d : Vector2.up;
					}
					else
					{
						if (!RayCircle(o, d, centre, r + radius, out t) || t > distance) return false;
						normal = (o + d * t - centre).normalized;
					}
					point = centre + normal * radius;
					return true;
				}
				var gap = Closest(o, out var near, out var edge);
				var inside = Contains(o);
				if (inside || gap < r)
				{
					if (gap > 1e-6f) normal = inside ? (near - o) / gap : (o - near) / gap;
					else
					{
						normal = new Vector2(-edge.y, edge.x).normalized;
						if (Vector2.Dot(normal, d) > 0f) normal = -normal;
					}
					point = near;
					return true;
				}
				var found = false;
				t = distance;
				foreach (var loop in loops)
				{
					var count = EdgeCount(loop);
					for (var i = 0; i < loop.Length; i++)
					{
						var a = loop[i];
						if (RayCircle(o, d, a, r, out var tv) && tv <= t)
						{
							t = tv;
							normal = (o + d * tv - a).normalized;
							point = a;
							found = true;
						}
						if (i >= count) continue;
						var e = loop[(i + 1) % loop.Length] - a;
						var length = e.magnitude;
						if (length <= 0f) continue;
						var u = e / length;
						var n = new Vector2(-u.y, u.x);
						var h = Vector2.Dot(o - a, n);
						if (h < 0f)
						{
							n = -n;
							h = -h;
						}
						var dn = Vector2.Dot(d, n);
						if (dn >= 0f) continue;
						var te = (h - r) / -dn;
						if (te < 0f || te > t) continue;
						var s = Vector2.Dot(o + d * te - a, u);
						if (s < 0f || s > length) continue;
						t = te;
						normal = n;
						point = a + u * s;
						found = true;
					}
				}
				return found;
			}
		}
	}

	public class CircleCollider2D : Collider2D
	{
		[SerializeField]
		float m_Radius = 0.5f;

		public float radius
		{
			get { return m_Radius; }
			set { m_Radius = value; version++; }
		}

		internal override void Build(Shape s)
		{
			s.circle = true;
			s.centre = World(Vector2.zero);
			s.radius = m_Radius * WorldScale;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		[SerializeField]
		Vector2 m_Size = Vector2.one;

		public Vector2 size
		{
			get { return m_Size; }
			set { m_Size = value; version++; }
		}

		internal override void Build(Shape s)
		{
			var h = m_Size / 2f;
			s.closed = true;
			s.loops.Add(new[] { World(new Vector2(-h.x, -h.y)), World(new Vector2(h.x, -h.y)), World(new Vector2(h.x, h.y)), World(new Vector2(-h.x, h.y)) });
		}
	}

	public class PolygonCollider2D : Collider2D
	{
		[SerializeField]
		Vector2[][] m_Paths = { new Vector2[0] };

		public int pathCount
		{
			get { return m_Paths.Length; }
			set
			{
				var paths = new Vector2[Math.Max(value, 0)][];
				for (var i = 0; i < paths.Length; i++)
				{
					paths[i] = i < m_Paths.Length ? m_Paths[i] : new Vector2[0];
				}
				m_Paths = paths;
				version++;
			}
		}

		public Vector2[] points
		{
			get { return GetPath(0); }
			set { SetPath(0, value); }
		}

		public Vector2[] GetPath(int index)
		{
			if (index < 0 || index >= m_Paths.Length) throw new ArgumentOutOfRangeException(nameof(index), "Path index is out of bounds.");
			return (Vector2[])m_Paths[index].Clone();
		}

		public void SetPath(int index, Vector2[] points)
		{
			if (points == null) throw new ArgumentNullException(nameof(points));
			if (index < 0) throw new ArgumentOutOfRangeException(nameof(index), "Path index is out of bounds.");
			if (index >= m_Paths.Length) pathCount = index + 1;
			m_Paths[index] = (Vector2[])points.Clone();
			version++;
		}

		internal override void Build(Shape s)
		{
			s.closed = true;
			s.loops.AddRange(m_Paths.Where(p => p.Length > 1).Select(p => p.Select(World).ToArray()));
		}
	}

	public class EdgeCollider2D : Collider2D
	{
		[SerializeField]
		Vector2[] m_Points = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };

		public Vector2[] points
		{
			get { return (Vector2[])m_Points.Clone(); }
			set { m_Points = (Vector2[])value.Clone(); version++; }
		}

		internal override void Build(Shape s)
		{
			if (m_Points.Length > 1) s.loops.Add(m_Points.Select(World).ToArray());
		}
	}

	public static class Physics2D
	{
		public const int DefaultRaycastLayers = -5;

		/// <summary>
		/// The value is only stored, because nothing in this stub steps a simulation. In Unity,
		/// true makes the physics world step automatically.
		/// </summary>
		public static bool autoSimulation { get; set; } = true;

		/// <summary>
		/// Empty in this stub, while Unity pushes pending Transform changes into the physics world
		/// here. Leaving it out changes nothing here, because every query reads the transform
		/// afresh through Collider2D.world. That getter rebuilds the shape whenever position,
		/// rotation, lossy scale or the collider's version differ from the cached ones.
		/// </summary>
		public static void SyncTransforms()
		{
		}

		internal static bool Live(Collider2D c) => c != null && c.enabled && c.gameObject.activeInHierarchy;

		static IEnumerable<Collider2D> Colliders(Func<Collider2D, bool> pass)
		{
			return Object.FindObjectsOfType<Collider2D>().Where(c => c != null && c.enabled && pass(c));
		}

		static bool InMask(Collider2D c, int layerMask) => (layerMask & (1 << c.gameObject.layer)) != 0;

		static List<RaycastHit2D> Casts(Vector2 origin, float radius, Vector2 direction, float distance, Func<Collider2D, bool> pass)
		{
			var d = direction.normalized;
			var hits = new List<RaycastHit2D>();
			foreach (var c in Colliders(pass))
			{
				if (!c.world.Cast(origin, radius, d, distance, out var t, out var normal, out var point)) continue;
				hits.Add(new RaycastHit2D { centroid = origin + d * t, point = point, normal = normal, distance = t, fraction = float.IsInfinity(distance) || distance <= 0f ? 0f : t / distance, collider = c });
			}
			return hits.OrderBy(h => h.distance).ToList();
		}

		public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Casts(origin, radius, direction, distance, c => InMask(c, layerMask)).FirstOrDefault();
		}

		public static int CircleCast(Vector2 origin, float radius, Vector2 direction, ContactFilter2D contactFilter, RaycastHit2D[] results, float distance = Mathf.Infinity)
		{
			var hits = Casts(origin, radius, direction, distance, contactFilter.Passes);
			var count = Math.Min(hits.Count, results.Length);
			hits.CopyTo(0, results, 0, count);
			return count;
		}

		public static int CircleCast(Vector2 origin, float radius, Vector2 direction, ContactFilter2D contactFilter, List<RaycastHit2D> results, float distance = Mathf.Infinity)
		{
			results.Clear();
			results.AddRange(Casts(origin, radius, direction, distance, contactFilter.Passes));
			return results.Count;
		}

		public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
		{
			return OverlapCircleAll(point, radius, layerMask).FirstOrDefault();
		}

		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
		{
			return Colliders(c => InMask(c, layerMask) && c.world.OverlapsCircle(point, radius)).ToArray();
		}

		static List<Collider2D> Overlapping(Collider2D collider, ContactFilter2D contactFilter)
		{
			if (!Live(collider)) return new List<Collider2D>();
			var shape = collider.world;
			return Colliders(c => c != collider && contactFilter.Passes(c) && shape.Overlaps(c.world)).ToList();
		}

		public static int OverlapCollider(Collider2D collider, ContactFilter2D contactFilter, Collider2D[] results)
		{
			var found = Overlapping(collider, contactFilter);
			var count = Math.Min(found.Count, results.Length);
			found.CopyTo(0, results, 0, count);
			return count;
		}

		public static int OverlapCollider(Collider2D collider, ContactFilter2D contactFilter, List<Collider2D> results)
		{
			results.Clear();
			results.AddRange(Overlapping(collider, contactFilter));
			return results.Count;
		}
	}
}
