/*
 * Exception carrying the EndCondition that ended a fight, with a fixed message.
 */
using System;

namespace BeastBreaker
{
    public class FightCompleteException : Exception
    {
        public EndCondition endCondition;

        public FightCompleteException(EndCondition endCondition) : base("BeastBreaker Fight Complete")
        {
            this.endCondition = endCondition;
        }
    }
}
