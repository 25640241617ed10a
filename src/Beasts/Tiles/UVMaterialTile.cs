/*
 * Sends this UV material's texture, rotation, tiling and offset into the Tile's material property
 * block, both in the editor and in play.
 */
using UnityEngine;

namespace BeastBreaker.Beasts.Tiles
{
    [RequireComponent(typeof(Tile))]
    [ExecuteAlways]
    public class UVMaterialTile : Rendering.UVMaterial
    {
        private Tile _tile;
        /// <summary>
        /// GetComponent is done lazily and cached, so the tile works even before Awake runs in the
        /// editor.
        /// </summary>
        public Tile tile {
            get {
                if (_tile == null) {
                    _tile = GetComponent<Tile>();
                }
                return _tile;
            }
        }

        protected override void UpdateMaterial()
        {
            UpdateMath();

            // Without a texture, whatever Sprite value is already in the block stays, while the
            // other three values are still updated.
            if (texture != null) {
                tile.matBlock.SetTexture("Sprite", texture);
            }
            tile.matBlock.SetFloat("SpriteRotation", rotation);
            tile.matBlock.SetVector("SpriteTiling", tiling);
            tile.matBlock.SetVector("SpriteOffset", offset);
            tile.ApplyMaterialBlock();
        }
    }
}
