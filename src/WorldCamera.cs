/*
 * Singleton camera wrapper. position reads and writes only x and y and keeps the transform's z.
 * GetWorldPos converts a screen point to world space at depth cameraDist, the negated z of this
 * transform. For example, z = -10 gives a depth of 10.
 */
using RSG;
using UnityEngine;

namespace BeastBreaker
{
	public class WorldCamera : VoSingleton<WorldCamera>
	{
		[Header("Pointers")]
		public new Camera camera;

		public float cameraDist { get { return -transform.position.z; } }

		public VoShake shaker;

		public Vector2 position
		{
			get { return transform.position; }
			set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
		}

		public Vector3 GetWorldPos(Vector2 screenPos)
		{
			return camera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, cameraDist));
		}
	}
}
