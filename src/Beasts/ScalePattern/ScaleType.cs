/*
 * Sorts beast scale pattern cells as none, scale or core.
 */
namespace BeastBreaker.Beasts.ScalePattern
{
    public enum ScaleType
    {
        None,
        Scale,
        Core
    }
}
