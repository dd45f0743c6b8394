/*
 * Instruction for one object's movement, tagged with its source line; the movement kind and its
 * repeat count are stored together as a MovementGroup.
 */
using TangibleScript.Movements;

namespace TangibleScript.Instructions
{
    public class TangibleInstruction : Instruction
    {
        public readonly int ObjectNumber;
        public readonly MovementGroup MovementGroup;
        
        public TangibleInstruction(int lineNumber, int objectNumber, int movementCount, Movement movement) : base(lineNumber)
        {
            ObjectNumber = objectNumber;
            MovementGroup = new MovementGroup(movement, movementCount);
        }
    }
}
