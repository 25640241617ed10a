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
		mesh = new Mesh { name = name };
		mesh.vertices = points.Select(p => new Vector3(p.x, p.y, 0f)).ToArray();
		var filter = GetComponent<MeshFilter>();
		if (filter != null) filter.sharedMesh = mesh;
		var renderer = meshRenderer;
		if (renderer != null && material != null) renderer.sharedMaterial = material;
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
