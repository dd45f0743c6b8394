/*
 * Extension mapping each Movement to its opposite: turns swap left and right, and moves swap
 * forward and backward. Any other value throws ArgumentOutOfRangeException.
 */
using System;

namespace TangibleScript.Movements
{
    public static class MovementMethods
    {
        public static Movement Reverse(this Movement movement)
        {
            return movement switch
            {
                Movement.TurnRight => Movement.TurnLeft,
                Movement.TurnLeft => Movement.TurnRight,
                Movement.MoveForward => Movement.MoveBackward,
                Movement.MoveBackward => Movement.MoveForward,
                _ => throw new ArgumentOutOfRangeException(nameof(movement), movement, null)
            };
        }
    }
}
