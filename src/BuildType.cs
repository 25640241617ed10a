/// <summary>
/// Names three build kinds; DEFAULT is the first and zero value.
/// </summary>
public enum BuildType
{
    DEFAULT,
    AMAZON,
    HUMBLE
}
