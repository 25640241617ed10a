/*
 * Health-bearing beast part with a health display. Setup sets its maximum health from baseHealth
 * plus the game's added difficulty and fills it. While enabled, the display follows the entity,
 * and the tile's show and hide events switch the display's object on and off.
 */
using BeastBreaker.Records;
using BeastBreaker.Resources;
using UnityEngine;
using Vo;

namespace BeastBreaker.Beasts.Parts
{
    public class BeastOrgan : BeastPart
    {
        [RequireReference]
        public BeastHealthDisplay healthDisplay;

        protected override GameLayer layer => GameLayer.BeastOrgan;
        protected override string tag => "BeastOrgan";

        public int baseHealth = 10;

        public virtual void Setup()
        {
            // Max is baseHealth plus the difficulty bonus, filled to full; for example, 10 + 2
            // gives 12 of 12 health.
            entity.health.SetMax(baseHealth + VoSingleton<GameManager>.I.addedDifficulty, ResourceMaxBehaviour.FillToMax);
        }

        /// <summary>
        /// OnDisable undoes each subscription and the watch made here.
        /// </summary>
        protected virtual void OnEnable()
        {
            healthDisplay.WatchEntity(entity);
            tile.onHide += OnHide;
            tile.onShow += OnShow;
        }

        protected virtual void OnDisable()
        {
            healthDisplay.StopWatchingEntity();
            tile.onHide -= OnHide;
            tile.onShow -= OnShow;
        }


        public void OnShow()
        {
            healthDisplay.gameObject.SetActive(true);
        }
        public void OnHide()
        {
            healthDisplay.gameObject.SetActive(false);
        }
    }

}
