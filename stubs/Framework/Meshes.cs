// Stand-in written for this project: the maker's framework mesh tools (MeshGenerator, VoSerializeMesh) and grid-keyed points (HashVector).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MeshGenerator : MonoBehaviour
{
	[Serializable]
	public class RenderOrder
	{
		public int orderInLayer;
	}

	public List<Vector2> outline = new List<Vector2>();

	public Material material;

	public RenderOrder renderOrder = new RenderOrder();

	public Mesh mesh { get; private set; }

	public MeshRenderer meshRenderer => GetComponent<MeshRenderer>();

	public void Generate()
	{
		var points = outline ?? new List<Vector2>();
		var min = points.Count == 0 ? Vector2.zero : new Vector2(points.Min(p => p.x), points.Min(p => p.y));
		var max = points.Count == 0 ? Vector2.zero : new Vector2(points.Max(p => p.x), points.Max(p => p.y));
		var size = max - min;
		mesh = new Mesh { name = name };
		mesh.vertices = points.Select(p => new Vector3(p.x, p.y, 0f)).ToArray();
		mesh.uv = points.Select(p => new Vector2(size.x == 0f ? 0f : (p.x - min.x) / size.x, size.y == 0f ? 0f : (p.y - min.y) / size.y)).ToArray();
		mesh.triangles = Triangulate(points);
		var filter = GetComponent<MeshFilter>();
		if (filter != null) filter.sharedMesh = mesh;
		var renderer = meshRenderer;
		if (renderer != null && material != null) renderer.sharedMaterial = material;
	}

	public static int[] Triangulate(List<Vector2> points)
	{
		var triangles = new List<int>();
		if (points.Count < 3) return triangles.ToArray();
		var area = 0f;
		for (int i = 0, j = points.Count - 1; i < points.Count; j = i++)
		{
			area += points[j].x * points[i].y - points[i].x * points[j].y;
		}
		var sign = area >= 0f ? 1f : -1f;
		var remaining = Enumerable.Range(0, points.Count).ToList();
		var guard = 0;
		while (remaining.Count > 3 && guard++ < points.Count * points.Count)
		{
			var clipped = false;
			for (var i = 0; i < remaining.Count; i++)
			{
				var a = remaining[(i + remaining.Count - 1) % remaining.Count];
				var b = remaining[i];
				var c = remaining[(i + 1) % remaining.Count];
				if (Cross(points[a], points[b], points[c]) * sign <= 0f) continue;
				if (remaining.Any(k => k != a && k != b && k != c && Inside(points[k], points[a], points[b], points[c], sign))) continue;
				AddTriangle(triangles, a, b, c, sign);
				remaining.RemoveAt(i);
				clipped = true;
				break;
			}
			if (!clipped) break;
		}
		for (var i = 1; i + 1 < remaining.Count; i++)
		{
			AddTriangle(triangles, remaining[0], remaining[i], remaining[i + 1], sign);
		}
		return triangles.ToArray();
	}

	static float Cross(Vector2 a, Vector2 b, Vector2 c)
	{
		return (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
	}

	static bool Inside(Vector2 p, Vector2 a, Vector2 b, Vector2 c, float sign)
	{
		return Cross(a, b, p) * sign >= 0f && Cross(b, c, p) * sign >= 0f && Cross(c, a, p) * sign >= 0f;
	}

	static void AddTriangle(List<int> triangles, int a, int b, int c, float sign)
	{
		triangles.Add(a);
		if (sign > 0f)
		{
			triangles.Add(c);
			triangles.Add(b);
		}
		else
		{
			triangles.Add(b);
			triangles.Add(c);
		}
	}
}

public class VoSerializeMesh : MonoBehaviour
{
	public MeshFilter meshFilter;

	public MeshRenderer meshRenderer;

	public Mesh mesh => meshFilter != null ? meshFilter.sharedMesh : null;

	public virtual void Awake()
	{
		if (meshFilter == null) meshFilter = GetComponent<MeshFilter>();
		if (meshRenderer == null) meshRenderer = GetComponent<MeshRenderer>();
	}

	public virtual void RebuildColors()
	{
	}

	public void SaveMesh()
	{
	}
}

namespace Vo
{
	public struct HashVector : IEquatable<HashVector>
	{
		public Vector2 vector { get; }

		readonly int keyX;
		readonly int keyY;

		public HashVector(Vector2 vector, float scale = 1f)
		{
			this.vector = vector;
			keyX = Mathf.RoundToInt(vector.x / scale);
			keyY = Mathf.RoundToInt(vector.y / scale);
		}

		public bool Equals(HashVector other) => keyX == other.keyX && keyY == other.keyY;
		public override bool Equals(object other) => other is HashVector h && Equals(h);
		public override int GetHashCode() => HashCode.Combine(keyX, keyY);
		public override string ToString() => vector.ToString();
	}
}
