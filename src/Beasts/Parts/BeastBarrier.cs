/*
 * Beast part that can't be damaged. Hide and Show switch the tile's visibility and collision
 * together.
 */
using BeastBreaker.Beasts.Tiles;
using UnityEngine;
using Vo;

namespace BeastBreaker.Beasts.Parts
{
    [DisallowMultipleComponent]
    public class BeastBarrier : BeastPart
    {
        protected override GameLayer layer => GameLayer.BeastBarrier;
        protected override string tag => "BeastBarrier";

        protected override void Awake()
        {
            base.Awake();
            // Runs after base.Awake, which caches the entity.
            entity.isInvulnerable = true;
        }

        private void OnDestroy()
        {

        }

        /// <summary>
        /// Turns off collision along with visibility, so a hidden barrier can't be hit.
        /// </summary>
        public void Hide()
        {
            tile.Hide();
            tile.DisableCollision();
        }

        public void Show()
        {
            tile.Show();
            tile.EnableCollision();
        }
    }

}
