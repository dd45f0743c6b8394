/// <summary>
/// Enumeration of three values; nothing here reads or assigns them.
/// </summary>
public enum ImageState
{
    Tick,
    ContinueSpinner, 
    CalibrationSpinner
}
