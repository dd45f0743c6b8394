using System;

public class Vecteur
{
    // les sommets forme un segment orienté 
    public Sommet debut { get; set; }
    public Sommet fin { get; set; }
    public double taille { get; set; }

    public Vecteur()
    {
    }

    public Vecteur(Sommet ptA, Sommet ptB)
    {
        changerValeur(ptA, ptB);
    }

    public double getX()
    {
        return this.fin.x - this.debut.x;
    }

    public double getY()
    {
        return this.fin.y - this.debut.y;
    }

    public void calculerTaille()
    {
        double c1 = getX() * getX();
        double c2 = getY() * getY();
        this.taille = Math.Sqrt(c1 + c2);
    }

    public void changerValeur(Sommet ptA, Sommet ptB)
    {
        this.debut = ptA;
        this.fin = ptB;
        this.calculerTaille();
    }

    public Vecteur getInstance()
    {
        return new Vecteur(debut, fin);
    }

    public Vecteur getNormalise()
    {

        Sommet leDebut = new Sommet(0.0, 0.0);
        // A zero taille gives infinite or NaN coordinates here.
        Sommet lafin = new Sommet(getX() / taille, getY() / taille);
        return new Vecteur(leDebut, lafin);
    }

    public double getAngle()
    {
        // Acos only returns 0 to π, so directions mirrored across the x axis give the same angle.
        return Math.Acos(getNormalise().fin.x);
    }

    /**
     * Donne un nombre de -1 à 1;
     * Si il est égal à 1 alors les vecteurs sont dans le même sens
     * Si il est égal à -1 alors ils sont opposés
     * Si il est égal à 0, ils sont perpendiculaires
     * A -> B
     * A -> C
     */
    public double produitScalaire(Vecteur autre)
    {
        // Both vectors are normalised, so this gives the cosine. For unit u and v,
        // |u−v|² = 2 − 2u·v. Example: u=(1,0) and v=(0,1) give a squared distance of 2 and a
        // result of 0.
        Vecteur normaux = autre.getNormalise();
        Vecteur intermediaire = new Vecteur(this.getNormalise().fin, normaux.fin);
        return (2 - (intermediaire.taille * intermediaire.taille)) / 2;
    }

    public Vecteur add(Vecteur vecteur)
    {
        // Adds the other vector's displacement to this end point and keeps this start point.
        double xx = vecteur.getX() + this.fin.x;
        double yy = vecteur.getY() + this.fin.y;
        return new Vecteur(debut, new Sommet(xx, yy));
    }

    public override String ToString()
    {
        return string.Format("[Vecteur: debut={0}, fin={1}, taille={2}]",
            debut, fin, taille);
    }

    /* un vecteur est identique s'il a le meme debut et la meme fin
     * 
     * */
    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }
        Vecteur other = obj as Vecteur;
        if (other == null)
        {
            return false;
        }
        return (debut.Equals(other.debut)) && (fin.Equals(other.fin));
    }
    public bool Equals(Vecteur vect)
    {
        if (vect == null)
        {
            return false;
        }
        return (debut.Equals(vect.debut)) && (fin.Equals(vect.fin));
    }

    /// <summary>
    /// taille is hashed but ignored by Equals. Equal vectors hash alike only while taille stays
    /// derived from debut and fin.
    /// </summary>
    public override int GetHashCode()
    {
        int prime = 31;
        int result = 1;
        result = prime * result + ((debut == null) ? 0 : debut.GetHashCode());
        result = prime * result + ((fin == null) ? 0 : fin.GetHashCode());
        long temp = BitConverter.DoubleToInt64Bits(taille);
        result = prime * result + (int)(temp ^ (temp >> 32));
        return result;

    }


}
