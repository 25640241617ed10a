/*
 * Exception that ends a region fight, carrying a RegionEndCondition for whoever catches it.
 */
using System;

public class RegionCompleteException : Exception
{
    public RegionEndCondition endCondition;

    public RegionCompleteException(RegionEndCondition endCondition) : base("BeastBreaker Fight Complete")
    {
        this.endCondition = endCondition;
    }
}
