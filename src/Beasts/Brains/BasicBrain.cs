/*
 * A concrete beast brain holding an inspector-serializable list of Turn entries; its plan, setup
 * and resolve overrides take no action.
 */
using System;
using System.Collections.Generic;

using Rewired;

using UnityEngine;
using Vo;

namespace BeastBreaker.Beasts.Brains {
    public class BasicBrain : BeastBrain {

        

        [Serializable]
        public class Turn {
        }

        public List<Turn> turnOrder;

        public override void PlanTurn() {

        }

        public override void SetupTurn() {
           
        }

        public override void ResolveTurn() {
            
        }

    }
}
