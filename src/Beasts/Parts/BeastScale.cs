/*
 * Single-hit beast part that registers itself with its beast and can be swapped to a gold
 * material. On death it reports to the beast, if there is one. On resurrection it reactivates its
 * object. It subscribes to both events in Awake and unsubscribes in OnDestroy, so it stays
 * subscribed while disabled.
 */
using BeastBreaker.Beasts.Appearance;
using BeastBreaker.Records;
using BeastBreaker.Resources;
using UnityEngine;
using Vo;

namespace BeastBreaker.Beasts.Parts
{
    [DisallowMultipleComponent]
    public class BeastScale : BeastPart
    {
        protected override GameLayer layer => GameLayer.BeastScale;
        protected override string tag => "BeastScale";

        BeastAppearance beastAppearance;

        protected override void Awake()
        {
            base.Awake();
            // One hit point, filled so a fresh scale starts alive like a regrown one.
            entity.health.SetMax(1, ResourceMaxBehaviour.FillToMax);
            entity.onDie += OnDie;
            entity.onResurrect += OnResurrect;
            // Uses beast without a null check, so the scale needs a Beast ancestor.
            beast.allScales.Add(this);

            // The appearance comes from the beast's own object, not from this scale.
            beastAppearance = beast.GetComponent<BeastAppearance>();
        }

        private void OnDestroy()
        {
            entity.onDie -= OnDie;
            entity.onResurrect -= OnResurrect;
        }

        private void OnDie(DeathRecord death)
        {
            if (beast != null)
            {
                beast.OnScaleDestroyed(this);
            }
        }

        /// <summary>
        /// Reactivates the object, since it may have been disabled while the scale was dead.
        /// </summary>
        private void OnResurrect()
        {
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Needs a BeastAppearance on the beast's object; UnmakeGold restores the tile's own
        /// material.
        /// </summary>
        public void MakeGold()
        {
            tile.OverrideMaterial(beastAppearance.goldScaleMaterial);
        }

        public void UnmakeGold()
        {
            tile.ResetMaterial();
        }
    }

}
