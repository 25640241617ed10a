/*
 * Options for how a resource maximum change is handled and which entry is spent.
 */
namespace BeastBreaker.Resources
{
    public enum ResourceMaxBehaviour
    {
        NoChange,
        FillToMax,
        GainDifference,
    }

    public enum SpendMethod
    {
        FIRST,
        LAST,
        RANDOM
    }
}
