/*
 * Gives each beast tile a set of inner and outer materials and applies them to its mesh
 * generators. Its own materials work as an override. OnPropagateMaterials only fills in a slot the
 * tile has left null, while ApplyMaterials pushes the tile's own set unchanged. Every material
 * change regenerates the affected mesh.
 */
using BeastBreaker.Beasts.Tiles;
using UnityEngine;
using Vo;

namespace BeastBreaker.Beasts.Appearance
{
    [RequireComponent(typeof(Tile))]
    public class BeastTileAppearance : MonoBehaviour
    {
        public BeastTileMaterials materials;

        public void OnPropagateMaterials(BeastTileMaterials newMaterials)
        {
            var tile = GetComponent<Tile>();

            // Creating an empty set here lets the slot checks below read its fields. Propagated
            // materials are applied to the mesh but never stored in it.
            if (materials == null)
            {
                materials = new BeastTileMaterials();
            }

            // override if this hasnt already overriden
            if (materials.innerMaterial == null && newMaterials.innerMaterial != null)
            {
                ApplyMaterial(tile.innerTile, newMaterials.innerMaterial);
            }

            // The outer material is only applied when the tile has an outer mesh.
            if (materials.outerMaterial == null && newMaterials.outerMaterial != null && tile.hasOuterTile)
            {
                ApplyMaterial(tile.outerTile, newMaterials.outerMaterial);
            }
        }

        /// <summary>
        /// Applies this component's own materials directly, including null slots, with no override
        /// checks.
        /// </summary>
        public void ApplyMaterials()
        {
            var tile = GetComponent<Tile>();
            ApplyMaterial(tile.innerTile, materials.innerMaterial);
            if (tile.hasOuterTile)
            {
                ApplyMaterial(tile.outerTile, materials.outerMaterial);
            }
        }

        /// <summary>
        /// Assigns the material first and then calls Generate, so the mesh is rebuilt with it.
        /// </summary>
        private void ApplyMaterial(MeshGenerator tile, Material material)
        {
            tile.material = material;
            tile.Generate();
        }
    }

    /// <summary>
    /// Holds an inner and outer material pair; either can be null, meaning nothing is set for that
    /// slot.
    /// </summary>
    [System.Serializable]
    public class BeastTileMaterials
    {
        public Material innerMaterial;
        public Material outerMaterial;
    }

}
