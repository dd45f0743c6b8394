using System;

namespace TangibleScript.Evaluation
{
    /// <summary>
    /// An operation the script cannot perform while it runs: "non" in front of a value that is not a
    /// boolean.
    /// The message ends with the script line, as the syntax errors do.
    /// </summary>
    public class RuntimeError : Exception
    {
        public RuntimeError(string message, int line) : base(message + "\t[line " + line + "]")
        {
        }
    }
}
