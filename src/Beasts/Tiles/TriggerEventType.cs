/*
 * Names what a tile trigger fires: nothing, a beast animation setup, or a custom event.
 */
namespace BeastBreaker.Beasts.Tiles
{
    public enum TriggerEventType
    {
        None,
        BeastAnimationSetup,
        CustomEvent
    }
}
