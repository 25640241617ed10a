/*
 * Tests whether a point lies inside the world path of a TileShape on the same object, cached in
 * Awake.
 */
using Vo;
using UnityEngine;

namespace BeastBreaker.Beasts.Tiles
{
    [RequireComponent(typeof(TileShape))]
    public class TriggerArea : MonoBehaviour
    {
        public TileShape shape { get; private set; }

        private void Awake()
        {
            shape = GetComponent<TileShape>();
        }

        public bool ContainsPoint(Vector3 point)
        {
            return VoHelp2D.IsPointInPolygon(point, shape.GetPath());
        }
    }
}
