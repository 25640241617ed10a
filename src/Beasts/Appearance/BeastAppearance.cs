/*
 * Applies per-category tile materials to a beast's parts, split into scales, barriers and cores.
 * PropagateMaterials finds every active part of one type below this object and gives each its
 * BeastTileAppearance, adding one where none exists. That component then decides which materials
 * to apply. Start runs the whole pass unless applyOnStart is off, and PropagateAllMaterials can be
 * called again later.
 */
using BeastBreaker.Beasts.Parts;
using UnityEngine;
using Vo;

namespace BeastBreaker.Beasts.Appearance
{
    public class BeastAppearance : MonoBehaviour
    {
        [Tooltip("Should the materials be applied when the beast spawns")]
        public bool applyOnStart = true;
        public BeastTileMaterials scaleMaterials;
        public BeastTileMaterials barrierMaterials;
        public BeastTileMaterials coreMaterials;

        [Space(16)]
        [RequireReference]
        public Material goldScaleMaterial;

        private void Start()
        {
            if (applyOnStart)
            {
                PropagateAllMaterials();
            }
        }

        public void PropagateMaterials<T>(BeastTileMaterials materials) where T : BeastPart
        {
            // GetComponentsInChildren also checks this object itself and skips inactive children.
            var parts = GetComponentsInChildren<T>();
            foreach (var part in parts)
            {
                if (part.TryGetComponent<BeastTileAppearance>(out var tileAppearance))
                {
                    tileAppearance.OnPropagateMaterials(materials);
                }
                else
                {
                    part.gameObject.AddComponent<BeastTileAppearance>().OnPropagateMaterials(materials);
                }
            }
        }

        /// <summary>
        /// Runs in the order scales, barriers, cores. Only these three part types receive materials
        /// here.
        /// </summary>
        public void PropagateAllMaterials()
        {
            PropagateMaterials<BeastScale>(scaleMaterials);
            PropagateMaterials<BeastBarrier>(barrierMaterials);
            PropagateMaterials<BeastCore>(coreMaterials);
        }
    }

}
