using System;

namespace TangibleScript.Evaluation
{
    /// <summary>
    /// A value of the right type that is not allowed: a turn that is not a multiple of 45 degrees, an unknown piece number.
    /// The message ends with the script line, as the syntax errors do.
    /// </summary>
    public class ValueError : Exception
    {
        public ValueError(string message, int line) : base(message + "\t[line " + line + "]")
        {
        }
    }
}
