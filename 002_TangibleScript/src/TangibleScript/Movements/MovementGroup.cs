/*
 * Pairs one Movement with how many times it repeats, as TangibleInstruction builds it.
 */
namespace TangibleScript.Movements
{
    public class MovementGroup
    {
        public Movement Movement;
        public int MovementCount;

        public MovementGroup(Movement movement, int movementCount)
        {
            MovementCount = movementCount;
            Movement = movement;
        }
    }
}
