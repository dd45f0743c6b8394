namespace TangibleScript.Evaluation
{
    /// <summary>
    /// The value of "objet numéro N": a piece named by its number. Equal when the numbers are.
    /// </summary>
    public sealed class TangibleObject
    {
        public readonly int Number;

        public TangibleObject(int number)
        {
            Number = number;
        }

        public override bool Equals(object obj)
        {
            return obj is TangibleObject other && other.Number == Number;
        }

        public override int GetHashCode()
        {
            return Number;
        }
    }
}
