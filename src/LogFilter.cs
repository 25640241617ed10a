/*
 * Names the categories log messages can be filtered by.
 */
namespace BeastBreaker
{
    public enum LogFilter
    {
        System,
        Game,
        Beast,
        Audio,
        Input,
        UI,
        Save,
        Animation,
        ReactionTree,
        MissingAsset
    }
}
