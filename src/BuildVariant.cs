/// <summary>
/// Marks a build as NORMAL, the zero value, or DEMO.
/// </summary>
public enum BuildVariant
{
    NORMAL,
    DEMO
}
