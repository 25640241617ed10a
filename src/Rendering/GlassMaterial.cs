/*
 * Sets a tile's glass shader values through its material block on Awake, Reset and inspector
 * edits. GlossTilt follows the tile's orderInLayer when autoTilt is on, and glossTilt otherwise.
 * ColorTilt is rerolled at random on every update.
 */
using BeastBreaker.Beasts.Tiles;
using UnityEngine;

namespace BeastBreaker.Rendering
{
    [RequireComponent(typeof(Tile))]
    [ExecuteAlways]
    public class GlassMaterial : MonoBehaviour
    {
        [HideIfBool("autoTilt")] public float glossTilt = 0;
        public bool autoTilt = true;

        // Private
        private Tile _tile;

        // Property Shortcuts
        public Tile tile => _tile != null ? _tile : (_tile = GetComponent<Tile>());

        // Unity Messages
        private void Awake()
        {
            UpdateMaterial();
        }
        private void Reset()
        {
            UpdateMaterial();
        }
        private void OnValidate()
        {
            UpdateMaterial();
        }

        // Methods
        private void UpdateMaterial()
        {
            tile.matBlock.SetFloat("GlossTilt", autoTilt ? tile.orderInLayer : glossTilt);
            tile.matBlock.SetFloat("ColorTilt", Random.Range(0, 6.28f));
            tile.ApplyMaterialBlock();
        }

    }
}
