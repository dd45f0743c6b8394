using System;

namespace TangibleScript.Evaluation
{
    /// <summary>
    /// A variable read before any assignment.
    /// The message ends with the script line, as the syntax errors do.
    /// </summary>
    public class NameError : Exception
    {
        public NameError(string message, int line) : base(message + "\t[line " + line + "]")
        {
        }
    }
}
