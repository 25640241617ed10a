/*
 * Frog brain that always plans a back kick and, during setup, fires the matching animator trigger.
 */
using BeastBreaker.Arenas;
using UnityEngine;
using Vo;

namespace BeastBreaker.Beasts.Brains
{
    public class RiggedFrogBrain : BeastBrain
    {
        string plan;

        public override void PlanTurn()
        {
            plan = "Back Kick";
        }

        public override void SetupTurn()
        {
            // The trigger is fired only while the plan is "Back Kick", which PlanTurn always sets.
            if (plan == "Back Kick")
            {
                beast.animator.SetTrigger("Play Back Kick Animation");
            }
        }

        public override void ResolveTurn()
        {

        }
    }

}
