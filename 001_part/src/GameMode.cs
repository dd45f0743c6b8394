/// <summary>
/// Enumeration of four values; nothing here reads or assigns them.
/// </summary>
public enum GameMode
{
    Permissif,
    StepByStep,
    Automatic,
    Free
}
