/// <summary>
/// Enumeration of two values; nothing here reads or assigns them.
/// </summary>
public enum NavigationType
{
    Progressif,
    Libre
}
