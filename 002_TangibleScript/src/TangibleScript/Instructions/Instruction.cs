namespace TangibleScript.Instructions
{
    /// <summary>
    /// One step of a level, in script order; LineNumber (from 1) is the script line it comes from.
    /// </summary>
    public abstract class Instruction
    {
        public readonly int LineNumber;

        protected Instruction(int lineNumber)
        {
            LineNumber = lineNumber;
        }
    }
}
