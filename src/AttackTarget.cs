/*
 * Names what an attack may hit: nothing, a default target, beast core, scale, organ, or avatar.
 */
namespace BeastBreaker
{
    public enum AttackTarget
    {
        None,
        Default,
        BeastCore,
        BeastScale,
        BeastOrgan,
        Avatar
    }
}
