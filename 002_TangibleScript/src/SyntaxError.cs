using System;

/// <summary>
/// Thrown by DebugErrorListener at the first lexing or parsing error of a script; the message
/// ends with the line and the column.
/// </summary>
public class SyntaxError : Exception
{
    public SyntaxError(string message) : base(message)
    {
    }
}
