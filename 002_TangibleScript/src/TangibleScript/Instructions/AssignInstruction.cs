using TangibleScript.Evaluation;

namespace TangibleScript.Instructions
{
    /// <summary>
    /// "i = 4": nothing for the players to do, the line is only shown as passed.
    /// </summary>
    public class AssignInstruction : Instruction
    {
        public readonly string Name;
        public readonly Value Value;

        public AssignInstruction(int lineNumber, string name, Value value) : base(lineNumber)
        {
            Name = name;
            Value = value;
        }
    }
}
