/*
 * Tile made from one 60-point ring of the given radius; the half from 0 to 180 degrees is shifted
 * up by length, which joins two half-rings with straight sides.
 */
using System.Collections.Generic;
using UnityEngine;
using Vo;

namespace BeastBreaker.Beasts.Tiles
{
    public class TileShape_Line : TileShape
    {
        public float radius = 100f;
        public float length = 500f;



        private const float kCircleResolution = 60f;
        public override List<Vector2> GetLocalPath()
        {
            var path = new List<Vector2>();

            float increment = 360f / kCircleResolution;
            for (var i = 0; i < kCircleResolution; i++)
            {
                // Indices 0 to 30 (31 points, at 0 through 180 degrees) are offset, and indices 31
                // to 59 stay around the local origin.
                Vector2 offset = (i <= 30) ? (Vector2.up * length) : Vector2.zero;
                path.Add(offset + VoHelp2D.GetVector(increment * i, radius));
            }

            return path;
        }

        public override bool isValid => radius > mortarSize;

        public override void OnDrawGizmos()
        {
            base.OnDrawGizmos();
        }
    }
}
