using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// numeroSommet is -2 for a free slot, -3 for a slot released and not yet reused, and otherwise the
/// vertex index within formeAssocie.
/// </summary>
public class SuiviTouche
{

    public float x { get; set; }    // position actuelle
    public float y { get; set; }

    // liaison avec une forme active
    public Forme formeAssocie { get; set; }
    public int numeroSommet { get; set; }

    /* permet au tracking de déterminer si une touch a été suivie
					 * lors de la phase de traitement des touch */
    public bool traite;

    public SuiviTouche()
    {
        this.x = -1;
        this.y = -1;
        this.numeroSommet = -2;
    }

    public Forme nouvelleValeur(Touch touche)
    {
        Forme detruite = null;
        x = touche.position.x;
        y = touche.position.y;

        if ((touche.phase == TouchPhase.Ended) || (touche.phase == TouchPhase.Canceled))
        {
            // The shape is returned so the caller can release it from every other slot as well.
            detruite = this.formeAssocie;   // nettoyage et effacement des formes si les doigts sont levés.
            this.detruite();
        }
        else if (this.numeroSommet == -3)
        {
            this.numeroSommet = -2;
        }
        // Moving a bound touch rewrites its vertex in the shared Forme, so the found shape follows
        // the fingers.
        if ((formeAssocie != null) && (touche.phase!= TouchPhase.Stationary))
        {
            reporterEmplacement();
        }
        return detruite;
    }

    public void detruite()
    {
        formeAssocie = null;
        this.numeroSommet = -3;
        x = -1;
        y = -1;
    }

    private void reporterEmplacement()
    {
        List<Sommet> lesSommets = formeAssocie.lesSommets;
        lesSommets[numeroSommet].x = x;
        lesSommets[numeroSommet].y = y;
    }
}
