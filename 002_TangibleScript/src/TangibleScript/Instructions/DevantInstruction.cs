namespace TangibleScript.Instructions
{
    /// <summary>
    /// "devant objet numéro N": a look at the cell the piece faces.
    /// </summary>
    public class DevantInstruction : Instruction
    {
        public readonly int NumeroObjet;
        /// <summary>
        /// Written by the interpreter when the players reach this step: the number of the piece in
        /// that cell on the real grid, 0 if the cell is empty, -1 if it is off the grid.
        /// </summary>
        public int resultat;

        public DevantInstruction(int lineNumber, int numeroObjet) : base(lineNumber)
        {
            NumeroObjet = numeroObjet;
        }
    }
}
