namespace TangibleScript.Movements
{
    /// <summary>
    /// The four moves of a piece. TurnCW and TurnCCW, the names a player's turn is recorded under,
    /// are the same values as TurnLeft and TurnRight: a TurnCW adds 45° to the piece's angle as a
    /// TurnLeft of the script does, so the two compare equal and reverse into each other.
    /// </summary>
    public enum Movement
    {
        MoveForward,
        MoveBackward,
        TurnLeft,
        TurnRight,
        TurnCW = TurnLeft,
        TurnCCW = TurnRight
    }
}
