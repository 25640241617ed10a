// Stand-in written for this project: the engine's Camera, projecting between the fixed screen and the world for a perspective camera placed by its transform.
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Only perspective projection is worked out here; Unity's Camera also has an orthographic
	/// mode, which this stub lacks.
	/// </summary>
	public class Camera : Behaviour
	{
		[SerializeField]
		float m_FieldOfView = 60f;

		[SerializeField]

		float m_Aspect = -1f;

		public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera"));

		public float fieldOfView
		{
			get { return m_FieldOfView; }
			set { m_FieldOfView = value; }
		}

		public float aspect
		{
			get { return m_Aspect > 0f ? m_Aspect : (float)Screen.width / Screen.height; }
			set { m_Aspect = value; }
		}

		Vector2 HalfExtents(float depth)
		{
			var halfHeight = depth * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(halfHeight * aspect, halfHeight);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			var half = HalfExtents(position.z);
			var local = new Vector3((2f * position.x / Screen.width - 1f) * half.x, (2f * position.y / Screen.height - 1f) * half.y, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			var half = HalfExtents(local.z);
			if (half.y == 0f) return new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, local.z);
			return new Vector3((local.x / half.x + 1f) * 0.5f * Screen.width, (local.y / half.y + 1f) * 0.5f * Screen.height, local.z);
		}
	}
}
