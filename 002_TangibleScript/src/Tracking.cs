/*
 * Loads shape models from JSON files whose resolution matches the screen, then follows up to 40
 * touches in slots indexed by fingerId. On each UpdateTouch, ended or lost touches remove their
 * shape. The remaining unbound points form a cloud that each model is searched in. A match is kept
 * only if all its vertices come from that cloud, and its touch slots are then bound to it. Found
 * shapes finally get their rotation recomputed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using JSONObjectLibrary;

public class Tracking
{

    public List<Forme> formeModeles;
    public List<Forme> formeTrouvees;
    public List<Sommet> horsForme;    // permet de mémoriser les points libres

    /// <summary>
    /// Indexed directly by fingerId, so any fingerId must be below NBTOUCHES.
    /// </summary>
    private SuiviTouche[] suivi = null;
    private const int NBTOUCHES = 40;

    public Tracking(string resEcran)
    {
        formeModeles = new List<Forme>();
        chargerForme(resEcran);
        formeTrouvees = new List<Forme>();
        initialiserSuivi();
        horsForme = new List<Sommet>();
    }

    private void initialiserSuivi()
    {
        suivi = new SuiviTouche[NBTOUCHES];
        for (int i = 0; i < suivi.Length; i++)
        {
            suivi[i] = new SuiviTouche();
        }
    }

    private void chargerForme(string resolution)
    {
        string directory = Application.streamingAssetsPath + "/forme";
        // formes définies dans le fichier text
        List<string> lesFichiers = Directory.GetFiles(directory, "forme_*.json").ToList();
        // création des formes
        foreach (string nomFichier in lesFichiers)
        {
            ajouterFormeModele(nomFichier, resolution);
        }
    }

    private void ajouterFormeModele(string nomFichier, string resolution)
    {
        JSONObject fichier = new JSONObject(File.ReadAllText(nomFichier), -2, false, false);

        // A file whose "resolution" string differs from the requested one is skipped entirely, so
        // it adds no model.
        string leResolution = fichier.GetField("resolution").str;
        if (!resolution.Equals(leResolution))
        {
            return;
        }
        int numero = (int)fichier.GetField("numero").i;
        double precision = fichier.GetField("precision").f;

        List<Sommet> lesSommets = new List<Sommet>();
        foreach (JSONObject jsom in fichier["sommets"].list)
        {
            double x = jsom.GetField("x").f;
            double y = jsom.GetField("y").f;
            lesSommets.Add(new Sommet(x, y));
        }

        Forme forme = new Forme(lesSommets);
        forme.precision = precision;
        forme.numeroObjet = numero;
        Debug.Log("numero " + numero);
        formeModeles.Add(forme);
    }

    public void UpdateTouch()
    {
        if (Input.touchCount == 0)
        {
            horsForme.Clear();  // si il n'y a pas de touch afait de point suivi mais des formes
            // Iterates a copy because supprimerForme removes from formeTrouvees.
            foreach (Forme f in formeTrouvees.ToList())
            {
                supprimerForme(f);
            }
        }
        else
        {
            traiterTouches();
        }
    }

    private void traiterTouches()
    {
        // When every touch is Stationary nothing changes, and even the rotation update is skipped.
        if (aucunChangement())
        {
            return;
        }
        // met à jour l'état des touches
        for (int i = 0; i < suivi.Length; i++)
        {
            // Cleared first so that, after the next loop, only slots with no current touch stay
            // false.
            suivi[i].traite = false;
        }

        for (int i = 0; i < Input.touchCount; i++)
        {
            // Updates the slot's position and returns its shape when the touch Ended or was
            // Canceled; that slot is then reset with numeroSommet -3.
            Forme aSupprimer = suivi[Input.GetTouch(i).fingerId].nouvelleValeur(Input.GetTouch(i));
            suivi[Input.GetTouch(i).fingerId].traite = true;
            if (aSupprimer != null)
            {
                supprimerForme(aSupprimer);
            }
        }

        // Cherche si les touches non traitees sont associees a des formes
        for (int i = 0; i < suivi.Length; i++)
        {
            // A slot still bound to a shape but absent from this frame's touches means the finger
            // vanished without an Ended phase, so its shape is dropped.
            if ((!suivi[i].traite) && (suivi[i].formeAssocie!=null))
            {
                supprimerForme(suivi[i].formeAssocie);
            }
        }
        // Must run after the removals above so that points freed from deleted shapes rejoin the
        // cloud.
        constituerNuage();  // forme un nouveau nuage de donnees non associees
        rechercherForme(); // recheche dans les nuages un modele de forme
        miseAJourAngle();
    }

    private bool aucunChangement()
    {
        int i = 0;
        while ((i < Input.touchCount) && (Input.GetTouch(i).phase == TouchPhase.Stationary))
        {
            i++;
        }
        return (i == Input.touchCount);
    }
    // supprime la forme et la réinitialise dans le suiviTouche
    private void supprimerForme(Forme forme)
    {
        for (int i = 0; i < suivi.Length; i++)
        {
            // Every slot bound to a shape with the same hash is reset, so each vertex slot of the
            // shape is released together.
            if ((suivi[i].formeAssocie != null) && (suivi[i].formeAssocie.GetHashCode() == forme.GetHashCode()))
            {
                suivi[i].detruite();
            }
        }
        formeTrouvees.Remove(forme);
    }

    private void miseAJourAngle()
    {
        for (int i = 0; i < formeTrouvees.Count; i++)
        {
            // Shapes whose numeroObjet has no model keep their previous rotation.
            Forme modele = getModelCorrespondant(formeTrouvees[i].numeroObjet);
            if (modele != null)
            {
                formeTrouvees[i].calculMoyenneRotation(modele);  // pour affichage uniquement
            }
        }
    }

    private Forme getModelCorrespondant(int numero)
    {
        int i = 0;
        // Linear search; with duplicate numbers the first loaded model wins.
        while ((i < formeModeles.Count) && (formeModeles[i].numeroObjet != numero))
        {
            i++;
        }
        if (i < formeModeles.Count)
        {
            return formeModeles[i];
        }
        return null;

    }

    // constitue un nuage de points ou sommet et position inconnu
    private void constituerNuage()
    {
        if (horsForme.Count > 0)
        {
            horsForme.Clear();
        }
        for (int i = 0; i < suivi.Length; i++)
        {
            // Unbound slots qualify unless just reset by detruite (-3, x = -1) or never used (x =
            // -1); a reset slot returns only after its next non-ending update sets -2.
            if ((suivi[i].formeAssocie == null) && (suivi[i].numeroSommet != -3)&& (suivi[i].x > 0))
            {
                Sommet sommet = new Sommet(suivi[i].x, suivi[i].y);
                horsForme.Add(sommet);
            }
        }
    }

    // ne garde que les points valides puis cherche chaque forme modele dans le nuage
    private void rechercherForme()
    {
        if (horsForme.Count == 0)
        {
            return;
        }
        List<Sommet> copie = new List<Sommet>();
        for (var i = 0; i < horsForme.Count; i++)
        {
            if (horsForme[i].x > 0)
            {
                copie.Add(horsForme[i]);
            }
        }
        // The list is replaced only when some point was filtered out.
        if (copie.Count < horsForme.Count)
        {
            horsForme = copie;
        }

        // cherche chaque forme modèle dans le nuage si il a assez de sommets
        for (var i = 0; i < formeModeles.Count; i++)
        {
            // A model needing more vertices than the cloud holds cannot match and is not searched.
            if (formeModeles[i].getNombreSommet() <= horsForme.Count)
            {
                Reconnaissance reconnait = new Reconnaissance();
                reconnait.modele = formeModeles[i];
                reconnait.nuage = horsForme;
                List<Forme> formes = reconnait.detecter();
                if (formes.Count > 0)
                {
                    ajouterFormeTrouvee(formes, formeModeles[i].numeroObjet);
                }
                reconnait.nuage = null;
                reconnait.modele = null;
            }
        }
    }

    // Test que ce ne sont pas les mÍmes points dÈj‡ reperÈs.
    private void ajouterFormeTrouvee(List<Forme> formes, int numero)
    {
        for (int i = 0; i < formes.Count; i++)
        {
            // Accepted shapes remove their vertices from horsForme, so a later candidate or model
            // sharing any of those points fails this test.
            if (isToucheHorsForme(formes[i]))
            {
                formes[i].numeroObjet = numero;
                formeTrouvees.Add(formes[i]);
            }
        }
    }

    // vérifie si tous de la forme viennent de points non associés.
    private bool isToucheHorsForme(Forme forme)
    {
        List<Sommet> sommets = forme.lesSommets;
        int total = 0;
        for (int i = 0; i < sommets.Count; i++)
        {
            if (horsForme.Contains(sommets[i]))
            {
                total++;
            }
        }
        // Vertices are consumed and bound only when every one of them was still free.
        if (total == forme.getNombreSommet())
        {
            for (int i = 0; i < sommets.Count; i++)
            {
                horsForme.Remove(sommets[i]);
                associerSuiviForme(forme, i);
            }
        }
        return (total == forme.getNombreSommet());
    }

    private void associerSuiviForme(Forme forme, int numeroSommet)
    {
        Sommet sommet = forme.lesSommets[numeroSommet];
        int i = 0;
        // Stops at the first free slot with exactly equal coordinates, so two touches on the same
        // spot bind only one slot per vertex.
        for (bool quitter = true; (i < suivi.Length) & quitter; i++)
        {
            // Exact comparison works because cloud vertices were built from these same slot
            // coordinates in constituerNuage.
            if ((suivi[i].formeAssocie == null) && (suivi[i].x == sommet.x) && (suivi[i].y == sommet.y))
            {
                quitter = false;
                suivi[i].formeAssocie = forme;
                suivi[i].numeroSommet = numeroSommet;
            }
        }
    }
}
