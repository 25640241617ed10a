/*
 * BeastBrain whose three required turn methods have empty bodies, so it plans and acts on nothing.
 */
using BeastBreaker.Beasts;
using UnityEngine;
using Vo;

namespace BeastBreaker.Beasts.Brains
{
    public class MiniBeastBrain : BeastBrain
    {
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
