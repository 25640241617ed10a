/*
 * Pushes sprite texture, tiling, offset and rotation into a MaterialPropertyBlock on the object's
 * Renderer whenever it wakes, resets or is edited. Before that, UpdateMath keeps scale, flips and
 * tiling in step: in uniform mode it derives tiling from scale, and otherwise it derives scale and
 * flips from tiling.
 */
using UnityEngine;

namespace BeastBreaker.Rendering
{
    [ExecuteAlways]
    public class UVMaterial : MonoBehaviour
    {
                                     public bool        uniformScale = true;
        [ShowIfBool("uniformScale")] public float scale       = 1;
        [HideIfBool("uniformScale")] public Vector2 tiling     = Vector2.one;
                                     public Texture2D texture;
        public                            Vector2 offset       = Vector2.zero;
        [ShowIfBool("uniformScale")] public bool  flipX        = false;
        [ShowIfBool("uniformScale")] public bool  flipY        = false;
        [Range(-180, 180)]           public float rotation     = 0;

        // Private
        private MaterialPropertyBlock _matBlock;

        // Property Shortcuts
        public MaterialPropertyBlock matBlock => _matBlock ?? (_matBlock = new MaterialPropertyBlock());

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

        // Methods & Operators
        protected void UpdateMath()
        {
            if(uniformScale)
            {
                // Tiling is 1 minus scale on each axis, negated when flipped: scale 0.5 with flipX
                // gives (-0.5, 0.5), and scale 1 gives (0, 0).
                tiling = new Vector2((1 - scale) * (flipX ? -1 : 1),
                                     (1 - scale) * (flipY ? -1 : 1));
            }
            else
            {
                // Only tiling.x sets scale: tiling (-0.5, 0.2) gives scale 0.5, flipX true and
                // flipY false.
                scale = 1 - Mathf.Abs(tiling.x);
                flipX = tiling.x < 0;
                flipY = tiling.y < 0;
            }
        }
        protected virtual void UpdateMaterial()
        {
            UpdateMath();

            Renderer renderer = GetComponent<Renderer>();
            // Without a Renderer nothing is applied, though the math above has already run.
            if (renderer == null)
            {
                return;
            }
            // With no texture assigned, the block's Sprite value is left as it was.
            if (texture != null)
            {
                matBlock.SetTexture("Sprite", texture);
            }
            matBlock.SetFloat("SpriteRotation", rotation);
            matBlock.SetVector("SpriteTiling", tiling);
            matBlock.SetVector("SpriteOffset", offset);
            renderer.SetPropertyBlock(matBlock);
        }
    }
}
