/*
 * Circle tile whose path can be a full circle, a pie slice or an ellipse stretched on one axis. A
 * plain full circle gets a CircleCollider2D, and any other form uses the polygon collider.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BeastBreaker.Beasts.Tiles
{
    public class TileShape_Circle : TileShape
    {
        public float radius = 500f;
        [Range(0f, 360f)]
        public int degrees = 360;

        private const float kCircleResolution = 60f;
        public override List<Vector2> GetLocalPath()
        {
            var path = new List<Vector2>();

            // Positive stretch widens x and negative stretch widens y; with radius 500, stretch
            // 0.5 gives an x half-width of 750, and -0.5 gives a y half-height of 750.
            var xStretch = (stretch > 0 ? stretch : 0f);
            var yStretch = (stretch < 0 ? -stretch : 0f);

            float increment = 360f / kCircleResolution;
            for (var i = 0; i < kCircleResolution; i++)
            {
                float angle = i * increment;

                // The slice closes through the centre. With degrees 90, points are placed from 0
                // through 90 in 6-degree steps (16 points), and then the centre is added. The i >
                // 1 check keeps at least two arc points, so degrees 0 still gives a thin
                // three-point sliver.
                if (angle > degrees && i > 1)
                {
                    path.Add(Vector2.zero);
                    break;
                }

                float rads = angle * Mathf.Deg2Rad;
                float x = Mathf.Cos(rads) * radius * (1f + xStretch);
                float y = Mathf.Sin(rads) * radius * (1f + yStretch);

                var vert = new Vector2(x, y);

                path.Add(vert);
            }

            return path;
        }

        public float stretch; 

        /// <summary>
        /// The inner outline shrinks the path by mortarSize, so the radius must exceed it.
        /// </summary>
        public override bool isValid => radius > mortarSize;

        public override Collider2D CreateCollider()
        {
            if (stretch == 0f && degrees == 360)
            {
                var circle = gameObject.AddComponent<CircleCollider2D>();
                // Adds the full mortarSize, as the polygon path in the base class does.
                circle.radius = radius + mortarSize;
                return circle; 
            }

            return base.CreateCollider();
        }

        public override void OnDrawGizmos()
        {
            base.OnDrawGizmos();

            Gizmos.color = Color.clear;
            Gizmos.DrawSphere(transform.position, radius);
        }
    }
}
