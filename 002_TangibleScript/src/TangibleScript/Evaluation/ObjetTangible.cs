/*
 * Holds a piece's number and its current heading in degrees, which the simulator changes in place.
 */
using UnityEngine;

namespace TangibleScript.Evaluation{
    public class ObjetTangible
    {
        public int numero;
        public int angle;

        public ObjetTangible(int numero, int direction){
            this.numero = numero;
            this.angle = direction;
        }
        
    }
}
