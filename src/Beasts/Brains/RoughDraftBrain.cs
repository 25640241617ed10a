/*
 * BeastBrain holding five trigger-area references; its three turn methods have empty bodies.
 */
using BeastBreaker.Beasts.Tiles;
using UnityEngine;
using Vo;

namespace BeastBreaker.Beasts.Brains
{
    public class RoughDraftBrain : BeastBrain
    {
        public TriggerArea leftArea;
        public TriggerArea rightArea;
        public TriggerArea topArea;
        public TriggerArea bottomArea;
        public TriggerArea centerArea;

        public override void PlanTurn()
        {

        }

        public override void SetupTurn()
        {

        }

        public override void ResolveTurn()
        {

        }
    }

}
