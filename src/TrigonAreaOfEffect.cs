/*
 * Shapes an area of effect as a triangle. SetPoints converts three world points into the
 * AreaOfEffect's local space and uses the same points for the mesh outline and for the collider's
 * first path. This keeps the drawn shape and the hit area the same.
 */
using System.Collections.Generic;

using UnityEngine;

namespace BeastBreaker
{
	[RequireComponent(typeof(AreaOfEffect))]
	public class TrigonAreaOfEffect : MonoBehaviour
	{
		public MeshGenerator				meshGenerator;
		public PolygonCollider2D			polyCollider;

		public AreaOfEffect					aoe { get; private set; }

		private void Awake()
		{
			aoe = GetComponent<AreaOfEffect>();
		}

		public void SetPoints( List<Vector3> worldPoints )
		{
			if ( worldPoints.Count != 3 )
			{
				Debug.LogError( $"Expecting 3 points, got {worldPoints.Count}" );
			}

			List<Vector2> localPoints = new List<Vector2>();

			for ( int i = 0; i < 3; i++ )
			{
				// InverseTransformPoint gives a Vector3, and storing it as a Vector2 drops the
				// local z.
				localPoints.Add( aoe.transform.InverseTransformPoint( worldPoints[i] ) );
			}

			meshGenerator.outline = localPoints;
			meshGenerator.Generate();

			polyCollider.SetPath( 0, localPoints.ToArray() );
		}
	}
}
