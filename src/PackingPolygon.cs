/*
 * Caches the TileShape that RequireComponent keeps on the same GameObject into shape during Awake.
 */
using BeastBreaker.Beasts.Tiles;
using UnityEngine;

namespace BeastBreaker
{
    [RequireComponent(typeof(TileShape))]
    public class PackingPolygon : MonoBehaviour
    {
        public TileShape shape { get; private set; }

        private void Awake()
        {
            shape = GetComponent<TileShape>();
        }
    }
}
