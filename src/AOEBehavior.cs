/*
 * Names six options, None first, for when an area-of-effect behaviour applies.
 */
namespace BeastBreaker
{
    public enum AOEBehavior
    {
        None,
        FirstBounce,
        EveryBounce,
        StepInterval,
        Constant,
        EndOfMove
    }
}
