/*
 * Regular polygon tile with sides vertices on a circle of the given radius; it is valid when the
 * radius exceeds mortarSize.
 */
using System.Collections.Generic;
using UnityEngine;
using Vo;

namespace BeastBreaker.Beasts.Tiles
{
    public class TileShape_Polygon : TileShape
    {
        [Range(3, 12)]
        public int sides = 6;
        public float radius = 50f;


        
        private const float kCircleResolution = 60f;
        public override List<Vector2> GetLocalPath()
        {
            var path = new List<Vector2>();

            // Vertices are spaced evenly, for example 60 degrees apart when sides is 6, and the
            // first one is at angle 0.
            float increment = 360f / sides;
            for (var i = 0; i < sides; i++)
            {
                path.Add(VoHelp2D.GetVector(increment * i, radius));
            }

            return path;
        }

        public override bool isValid => radius > mortarSize;

        public override void OnDrawGizmos()
        {
            base.OnDrawGizmos();
            Gizmos.color = Color.clear;
            Gizmos.DrawSphere(transform.position, radius);
        }
    }
}
