/*
 * Controls a shark beast and manages the one trigger tile it holds between setup and resolve.
 * After setup, a chomp, slash or swipe state stores the current tile as the last trigger. Before
 * resolve, that tile's trigger is removed and the reference is cleared. The tile lists, areas and
 * cores configure the shark in the inspector.
 */
using System.Collections.Generic;
using BeastBreaker.Arenas;
using BeastBreaker.Beasts.Tiles;
using UnityEngine;
using Vo;

namespace BeastBreaker.Beasts.Brains
{
    public class SharkBrain : BeastBrain
    {
        [Header("Triggers")]
        public List<Tile> possibleChompTriggerTiles;
        public List<Tile> possibleSlashTriggerTiles;
        public List<Tile> possibleSwipeTriggerTiles;

        [Header("TriggerAreas")]
        public TriggerArea topTri;
        public TriggerArea rightTri;
        public TriggerArea bottomTri;
        public TriggerArea leftTri;

        [Header("Cores")]
        public Entity finCore;
        public Entity tailCore;

        /// <summary>
        /// None is the default, so nothing is recorded until the state changes.
        /// </summary>
        enum AttackState
        {
            None,
            Chomp,
            Slash,
            Swipe,
            Charge
        }

        /// <summary>
        /// Holds the tile from setup until OnPreResolve removes its trigger, and is null otherwise.
        /// </summary>
        private Tile lastTriggerTile;
        private Tile tile;
        private AttackState attackState;

        public override void PlanTurn()
        {

        }

        public override void SetupTurn()
        {

        }

        public override void ResolveTurn()
        {

        }

        protected override void OnPreSetup()
        {

        }

        /// <summary>
        /// Chomp, Slash and Swipe all copy the current tile, which may be null. None and Charge
        /// leave the last trigger as it was.
        /// </summary>
        protected override void OnPostSetup()
        {
            if (attackState == AttackState.Chomp)
            {
                var didSetTiles = tile != null;
                lastTriggerTile = tile;
            }
            if (attackState == AttackState.Slash)
            {
                var didSetTiles = tile != null;
                lastTriggerTile = tile;
            }
            if (attackState == AttackState.Swipe)
            {
                var didSetTiles = tile != null;
                lastTriggerTile = tile;
            }
        }

        /// <summary>
        /// Clearing the reference after removal makes sure a later resolve does not remove the same
        /// trigger again.
        /// </summary>
        protected override void OnPreResolve()
        {
            if (lastTriggerTile != null)
            {
                RemoveTrigger(lastTriggerTile);
                lastTriggerTile = null;
            }
        }

        protected override void OnPostResolve()
        {

        }
    }

}
