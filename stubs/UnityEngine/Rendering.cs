// Stand-in written for this project: the engine's renderers, meshes, property blocks, particles, gizmos, canvas, curves and gradients, Screen and Cursor. Nothing is drawn; what is written is stored.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField]
		bool m_Enabled = true;

		[SerializeField]
		Material m_Material;

		internal readonly MaterialPropertyBlock block = new MaterialPropertyBlock();

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public Material sharedMaterial
		{
			get { return m_Material; }
			set { m_Material = value; }
		}

		/// <summary>
		/// Returns the shared material itself, unlike Unity, where reading material makes and keeps
		/// a per-renderer copy. Changes made through it here reach every renderer that shares the
		/// material.
		/// </summary>
		public Material material
		{
			get { return m_Material; }
			set { m_Material = value; }
		}

		public void SetPropertyBlock(MaterialPropertyBlock properties)
		{
			block.Clear();
			if (properties != null) block.CopyFrom(properties);
		}

		public void GetPropertyBlock(MaterialPropertyBlock dest)
		{
			dest.Clear();
			dest.CopyFrom(block);
		}
	}

	public class SpriteRenderer : Renderer
	{
		[SerializeField]
		Sprite m_Sprite;

		[SerializeField]
		Color m_Color = Color.white;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		public Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}
	}

	public class LineRenderer : Renderer
	{
		[SerializeField]
		Vector3[] m_Positions = new Vector3[0];

		[SerializeField]
		float m_StartWidth = 1f;

		[SerializeField]
		float m_EndWidth = 1f;

		public float startWidth
		{
			get { return m_StartWidth; }
			set { m_StartWidth = value; }
		}

		public float endWidth
		{
			get { return m_EndWidth; }
			set { m_EndWidth = value; }
		}

		/// <summary>
		/// Replaces the whole array, so the stored count follows the array's length. Unity instead
		/// writes only up to positionCount, which must be set first.
		/// </summary>
		public void SetPositions(Vector3[] positions)
		{
			m_Positions = (Vector3[])positions.Clone();
		}
	}

	public class MeshRenderer : Renderer
	{
		public Mesh additionalVertexStreams { get; set; }
	}

	public class MeshFilter : Component
	{
		[SerializeField]
		Mesh m_Mesh;

		public Mesh sharedMesh
		{
			get { return m_Mesh; }
			set { m_Mesh = value; }
		}

		/// <summary>
		/// Hands back the shared mesh itself and creates an empty one only when none is set. Unity
		/// instead copies the shared mesh on first access, so edits here reach every filter sharing
		/// it.
		/// </summary>
		public Mesh mesh
		{
			get { return m_Mesh ?? (m_Mesh = new Mesh()); }
			set { m_Mesh = value; }
		}
	}

	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];

		public Vector3[] vertices
		{
			get { return (Vector3[])m_Vertices.Clone(); }
			set { m_Vertices = (Vector3[])(value ?? new Vector3[0]).Clone(); }
		}

		public int[] triangles { get; set; } = new int[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];

		public Mesh()
		{
			name = "";
		}

		public void Clear()
		{
			m_Vertices = new Vector3[0];
			triangles = new int[0];
			normals = new Vector3[0];
			uv = new Vector2[0];
			colors = new Color[0];
		}

		/// <summary>
		/// Empty in this stub, so the data stays readable whatever the argument. In Unity, true
		/// frees the CPU copy after upload.
		/// </summary>
		public void UploadMeshData(bool markNoLongerReadable)
		{
		}
	}

	public sealed class MaterialPropertyBlock
	{
		readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public void SetColor(string name, Color value) => values[name] = value;
		public void SetFloat(string name, float value) => values[name] = value;
		public void SetVector(string name, Vector4 value) => values[name] = value;
		public void SetVector(string name, Vector2 value) => values[name] = new Vector4(value.x, value.y, 0f, 0f);
		public void SetTexture(string name, Texture value) => values[name] = value;

		public Vector4 GetVector(string name) => values.TryGetValue(name, out var v) && v is Vector4 x ? x : default;
		public bool isEmpty => values.Count == 0;

		public override string ToString() => string.Join(", ", values.Select(pair => pair.Key + " " + pair.Value switch
		{
			float f => f.ToString("0.##"),
			Vector4 v => $"({v.x:0.##}, {v.y:0.##}, {v.z:0.##}, {v.w:0.##})",
			Object o => o.name,
			null => "none",
			var other => other.ToString(),
		}));

		public void Clear()
		{
			values.Clear();
		}

		internal void CopyFrom(MaterialPropertyBlock other)
		{
			foreach (var pair in other.values)
			{
				values[pair.Key] = pair.Value;
			}
		}
	}

	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
	}

	public class Canvas : Behaviour
	{
	}

	public class ParticleSystem : Component
	{
		public float duration = 5f;
		public bool loop = true;
		public bool playOnAwake = true;

		float startedAt = float.NaN;

		public bool isEmitting => !float.IsNaN(startedAt) && (loop || Time.time < startedAt + duration);

		void Awake()
		{
			if (playOnAwake) startedAt = Time.time;
		}
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}

		public static void DrawSphere(Vector3 center, float radius)
		{
		}

		public static void DrawWireSphere(Vector3 center, float radius)
		{
		}
	}

	[Serializable]
	public struct Keyframe
	{
		[SerializeField]
		float m_Time;

		[SerializeField]
		float m_Value;

		[SerializeField]
		float m_InTangent;

		[SerializeField]
		float m_OutTangent;

		public Keyframe(float time, float value, float inTangent = 0f, float outTangent = 0f)
		{
			m_Time = time;
			m_Value = value;
			m_InTangent = inTangent;
			m_OutTangent = outTangent;
		}

		public float time => m_Time;
		public float value => m_Value;
		public float inTangent => m_InTangent;
		public float outTangent => m_OutTangent;
	}

	[Serializable]
	public class AnimationCurve
	{
		[SerializeField]
		Keyframe[] m_Keys;

		public AnimationCurve() : this(new Keyframe[0])
		{
		}

		public AnimationCurve(params Keyframe[] keys)
		{
			m_Keys = (keys ?? new Keyframe[0]).OrderBy(k => k.time).ToArray();
		}

		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
		}

		public float Evaluate(float time)
		{
			if (m_Keys.Length == 0) return 0f;
			if (time <= m_Keys[0].time) return m_Keys[0].value;
			var last = m_Keys[m_Keys.Length - 1];
			if (time >= last.time) return last.value;
			var i = 1;
			while (m_Keys[i].time < time) i++;
			Keyframe a = m_Keys[i - 1], b = m_Keys[i];
			var span = b.time - a.time;
			if (span <= 0f) return b.value;
			var t = (time - a.time) / span;
			float t2 = t * t, t3 = t2 * t;
			return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * span * a.outTangent
				+ (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * span * b.inTangent;
		}
	}

	[Serializable]
	public struct GradientColorKey
	{
		public Color color;
		public float time;

		public GradientColorKey(Color color, float time)
		{
			this.color = color;
			this.time = time;
		}
	}

	[Serializable]
	public struct GradientAlphaKey
	{
		public float alpha;
		public float time;

		public GradientAlphaKey(float alpha, float time)
		{
			this.alpha = alpha;
			this.time = time;
		}
	}

	[Serializable]
	public class Gradient
	{
		public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

		public Color Evaluate(float time)
		{
			var colors = colorKeys.OrderBy(k => k.time).ToList();
			var alphas = alphaKeys.OrderBy(k => k.time).ToList();
			var c = Sample(colors.Select(k => (k.time, new Vector4(k.color.r, k.color.g, k.color.b, 0f))).ToList(), time);
			var a = Sample(alphas.Select(k => (k.time, new Vector4(k.alpha, 0f, 0f, 0f))).ToList(), time);
			return new Color(c.x, c.y, c.z, alphas.Count == 0 ? 1f : a.x);
		}

		static Vector4 Sample(List<(float time, Vector4 value)> keys, float time)
		{
			if (keys.Count == 0) return new Vector4(1f, 1f, 1f, 1f);
			if (time <= keys[0].time) return keys[0].value;
			for (var i = 1; i < keys.Count; i++)
			{
				if (time > keys[i].time) continue;
				var (t0, a) = keys[i - 1];
				var (t1, b) = keys[i];
				var t = t1 > t0 ? (time - t0) / (t1 - t0) : 1f;
				return new Vector4(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t);
			}
			return keys[keys.Count - 1].value;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SortingLayerAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class SelectionBaseAttribute : Attribute
	{
	}

	public interface ISerializationCallbackReceiver
	{
		void OnBeforeSerialize();
		void OnAfterDeserialize();
	}

	public struct Resolution
	{
		public int width;
		public int height;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1920 by 1080, and SetResolution does not change these values. Unity reports the
		/// current window size instead.
		/// </summary>
		public static int width => 1920;
		public static int height => 1080;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static Resolution[] resolutions => new[] { new Resolution { width = 1280, height = 720 }, new Resolution { width = 1920, height = 1080 }, new Resolution { width = 2560, height = 1440 } };
		public static Resolution currentResolution { get; private set; } = new Resolution { width = 1920, height = 1080 };
		public static bool fullScreen { get; private set; }

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			currentResolution = new Resolution { width = width, height = height };
			fullScreen = fullscreen;
			Debug.Log($"Screen: {width} x {height}" + (fullscreen ? ", full screen" : ""));
		}
	}

	public static class Cursor
	{
		public static bool visible { get; set; } = true;
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; } = 1;
	}
}

namespace UnityEngine.Serialization
{
	[System.AttributeUsage(System.AttributeTargets.Field, AllowMultiple = true)]
	public class FormerlySerializedAsAttribute : System.Attribute
	{
		/// <summary>
		/// The old name is ignored here, while Unity uses it to load data saved under the field's
		/// previous name.
		/// </summary>
		public FormerlySerializedAsAttribute(string oldName)
		{
		}
	}
}
