using System;

namespace TangibleScript.Evaluation
{
    /// <summary>
    /// A value of the wrong type: a number where a boolean is needed, or the reverse.
    /// The message ends with the script line, as the syntax errors do.
    /// </summary>
    public class TypeError : Exception
    {
        public TypeError(string message, int line) : base(message + "\t[line " + line + "]")
        {
        }
    }
}
