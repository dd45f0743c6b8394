using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.IO;
using System;

/// <summary>
/// Calibration screen: the piece is placed at seven fixed spots in turn; each spot is sampled until
/// nbReleve counts down from 500 to 0 on frames where every touch is stationary, and a spot whose
/// drift exceeds the threshold is repeated at the same place.
/// </summary>
public class DectectionTouch : MonoBehaviour
{
    //--- variable
    const int MARGE = 80;

    Color ACTIF = new Color(0.63f, 0.63f, 0.63f);
    Color INACTIF = new Color(0.19f, 0.19f, 0.15f);
    public Dropdown choixObjet;

    /// <summary>
    /// Radius in pixels of the piece, used together with MARGE to keep the corner spots fully on
    /// screen.
    /// </summary>
    static float rayonPiece = 50;
    /// <summary>
    /// Percentage of the first vector length of the shape that the drift must stay under for a spot
    /// to be accepted; for example a 200 px vector gives a limit of 40 px.
    /// </summary>
    int SEUIL = 20;

    int nombrePied;
    float hauteur;
    float largeur;

    float[] positionsX;
    float[] positionsY;
    public RawImage image;
    public Text informations;
    public Text centre;
    public Text centreDroit;
    public Text centreGauche;
    public Text hautDroit;
    public Text hautGauche;
    public Text basDroit;
    public Text basGauche;
    int numeroObjet = 1;
    int numeroCapture = -1;
    /// <summary>
    /// -2 waits for every touch to lift before sampling, -1 samples; capterForme only moves from -2
    /// to -1.
    /// </summary>
    int ETAT;
    int nbReleve;
    // forme en cours de capture
    Forme forme;
    List<Sommet> nuage;
    float precision;
    bool traitementTermine;

    /// <summary>
    /// Indexed by the touch position in Input.touches, not by fingerId, so averaging assumes the
    /// feet keep the same order between frames.
    /// </summary>
    MesTouches[] ancien;

    // initialisation à l'ouverture
    void Start()
    {
        //--- donne la taille de l'image à celle de l'écran
        RectTransform rt = this.image.GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(Screen.width, Screen.height);
        this.image.transform.position = new Vector3(Screen.width / 2, Screen.height / 2, 0);

        // initialisation des valeurs pour la capture
        this.restart();
    }

    // appel à chaque rafraichissement de l'affichage
    void Update()
    {
        // capture de la forme
        if (!this.traitementTermine) this.capterForme();
    }

    /*
    * Initialiser les valeurs pour la fenêtre
    */
    void initValeurs()
    {
        this.nuage = new List<Sommet>();
        this.numeroCapture = -1;
        this.centreDroit.text = "";
        this.centreGauche.text = "";
        this.hautDroit.text = "";
        this.hautGauche.text = "";
        this.basGauche.text = "";
        this.basDroit.text = "";
        this.informations.color = this.ACTIF;
        this.traitementTermine = false;
        this.numeroCapture = -1;
        this.precision = 0.0f;
        this.forme = null;
        this.nombrePied = 0;
        this.hauteur = Screen.height;
        this.largeur = Screen.width;
        // The seven spots in capture order: centre, centre right, bottom right, bottom left,
        // centre left, top left, top right. Index i here must match case i in releveSuivant and
        // the labels in placerLabel. On 1920x1080 the bottom right spot is at x = 1920 - 80 - 50 =
        // 1790, y = 130.
        this.positionsX = new float[] { largeur / 2, 3 * largeur / 4, largeur - DectectionTouch.MARGE - rayonPiece, DectectionTouch.MARGE + rayonPiece, largeur / 4, DectectionTouch.MARGE + rayonPiece, largeur - DectectionTouch.MARGE - rayonPiece };
        this.positionsY = new float[] { hauteur / 2, hauteur / 2, DectectionTouch.MARGE + rayonPiece, DectectionTouch.MARGE + rayonPiece, hauteur / 2, hauteur - DectectionTouch.MARGE - rayonPiece, hauteur - DectectionTouch.MARGE - rayonPiece };
        this.activeMenu(false);
    }

    /*
    * active ou désactive les éléments de la fenêtres
    * pour permettre le comptage
    */
    void activeMenu(bool etat)
    {
        //--- afficher les boutons
        GameObject enregistrer = GameObject.Find("Enregistrer");
        enregistrer.GetComponent<Button>().enabled = etat;
        GameObject choixObjet = GameObject.Find("ChoixObjet");
        choixObjet.GetComponent<Dropdown>().enabled = etat;
        GameObject ajuster = GameObject.Find("Ajuster");
        ajuster.GetComponent<Button>().enabled = etat;
        GameObject recommencer = GameObject.Find("Recommencer");
        recommencer.GetComponent<Button>().enabled = etat;

        // Buttons are hidden by scaling them to zero as well as disabling them.
        Vector3 taille = new Vector3(1, 1, 1);
        if (!etat)
        {
            taille = new Vector3(0, 0, 0);
        }
        enregistrer.transform.localScale = taille;
        choixObjet.transform.localScale = taille;
        ajuster.transform.localScale = taille;
        recommencer.transform.localScale = taille;

        // placer les boutons sur les éléments à cacher
        this.placeBouton(etat);
    }

    /*
    * permet de placer les boutons aux bons endroits
    */
    void placeBouton(bool affiche)
    {
        float z = this.centre.transform.position.z;
        GameObject quit = GameObject.Find("Quit");

        if (!affiche)
        {
            quit.transform.position = new Vector3(this.largeur / 2, 25, z);
        }
        else
        {
            GameObject enregistrer = GameObject.Find("Enregistrer");
            GameObject recommencer = GameObject.Find("Recommencer");
            // calcul de position
            float taille = quit.GetComponent<RectTransform>().rect.width + 30 + enregistrer.GetComponent<RectTransform>().rect.width + 30 + recommencer.GetComponent<RectTransform>().rect.width;
            // Centres the row recommencer, enregistrer, quit with 30 px gaps between them;
            // positions are set on the left edge of each in sequence.
            float x = (Screen.width - taille) / 2;

            recommencer.GetComponent<Button>().transform.position = new Vector3(x, 25, z);
            x = x + recommencer.GetComponent<RectTransform>().rect.width + 30;

            enregistrer.GetComponent<Button>().transform.position = new Vector3(x, 25, z);
            x = x + enregistrer.GetComponent<RectTransform>().rect.width + 30;

            quit.GetComponent<Button>().transform.position = new Vector3(x, 25, z);
        }
    }

    /*
    * permet de changer de point pour la capture
    */
    public void avancer()
    {
        // A value of 7 means all spots are done, so the next press starts a new calibration.
        if (this.numeroCapture == 7)
        {
            //--- remettre à zéro pour recommencer
            this.restart();
        }
        else
        {
            this.releveSuivant(true);
        }
    }

    /*
    * réinitialiser les valeurs pour le prochain relevé    
    */
    void initReleve()
    {
        // -1 means no spot has been sampled yet, so there is no measurement to judge.
        bool aucunReleve = this.numeroCapture == -1;
        if (!aucunReleve)
        {
            this.precision = this.calculerPrecision();
            // Must run after calculerPrecision, because it reads the same ancien array, and before
            // the threshold test, which uses this.forme.
            this.recupererForme();

            //--- on doit faire une moyenne sur chaque mesure pour avoir la précision finale
            if (this.precision < (this.forme.lesVecteurs[0].taille * this.SEUIL) / 100)
            {
                this.renseignerNuage();
            }
            else
            {
                //--- le relevé n'est pas bon on recommence le relevé au même endroit
                this.numeroCapture--;
            }
        }
        this.ETAT = -2;
        // 32 slots bound how many simultaneous touches can be averaged.
        this.ancien = new MesTouches[32];
        //--- le nombre d'appel avant la fin ( doit faire au moins 5 secondes )
        this.nbReleve = 500;

        // si aucun numéro en cours
        if (aucunReleve) this.releveSuivant(true);
    }

    /*
    * placer les indications pour savoir où poser la pièce
    */
    bool releveSuivant(bool ecrirePrecision)
    {
        // Reaching 7 ends the capture; finReleve returns false, which capterForme uses to start
        // the recognition.
        this.numeroCapture++;
        if (this.numeroCapture >= 7)
        {
            return this.finReleve();
        }
        float z = this.centre.transform.position.z;

        this.informations.text = "Placer la pièce";
        switch (this.numeroCapture)
        {
            case 0:
                this.centre.text = "ici";
                this.centre.color = this.ACTIF;
                this.informations.transform.position = new Vector3(positionsX[this.numeroCapture], positionsY[this.numeroCapture] - 100, z);
                break;
            case 1:
                if (ecrirePrecision) this.centre.text = "" + this.precision;
                this.centre.color = this.INACTIF;
                this.centreDroit.color = ACTIF;
                this.centreDroit.text = "ici";
                this.informations.transform.position = new Vector3(positionsX[this.numeroCapture], positionsY[this.numeroCapture] - 100, z);
                break;
            case 2:
                if (ecrirePrecision) this.centreDroit.text = "" + this.precision;
                this.centreDroit.color = this.INACTIF;
                this.basDroit.color = ACTIF;
                this.basDroit.text = "ici";
                this.informations.transform.position = new Vector3(positionsX[this.numeroCapture] - 50, positionsY[this.numeroCapture] - 100, z);
                break;
            case 3:
                if (ecrirePrecision) this.basDroit.text = "" + this.precision;
                this.basDroit.color = this.INACTIF;
                this.basGauche.color = ACTIF;
                this.basGauche.text = "ici";
                this.informations.transform.position = new Vector3(positionsX[this.numeroCapture] + 50, positionsY[this.numeroCapture] - 100, z);
                break;
            case 4:
                if (ecrirePrecision) this.basGauche.text = "" + this.precision;
                this.basGauche.color = this.INACTIF;
                this.centreGauche.color = ACTIF;
                this.centreGauche.text = "ici";
                this.informations.transform.position = new Vector3(positionsX[this.numeroCapture], positionsY[this.numeroCapture] - 100, z);
                break;
            case 5:
                if (ecrirePrecision) this.centreGauche.text = "" + this.precision;
                this.centreGauche.color = this.INACTIF;
                this.hautGauche.color = ACTIF;
                this.hautGauche.text = "ici";
                this.informations.transform.position = new Vector3(positionsX[this.numeroCapture] + 50, positionsY[this.numeroCapture] - 100, z);
                break;
            case 6:
                if (ecrirePrecision) this.hautGauche.text = "" + this.precision;
                this.hautGauche.color = this.INACTIF;
                this.hautDroit.color = ACTIF;
                this.hautDroit.text = "ici";
                this.informations.transform.position = new Vector3(positionsX[this.numeroCapture] - 50, positionsY[this.numeroCapture] - 100, z);
                break;
        }
        // false means the spot did not change because the drift was too large, so the precision is
        // shown as an error on the repeated spot.
        if (!ecrirePrecision) this.informations.text = "Dérive trop importante !! (" + this.precision + ")";
        return true;
    }

    /*
    * afficher la fin du relevé et le résultat de la précision
    */
    bool finReleve()
    {
        int width = Screen.width;
        int height = Screen.height;
        float z = this.centre.transform.position.z;
        this.informations.transform.position = new Vector3(width / 2 - 50, height / 2 - 100, z);
        this.hautDroit.text = "" + this.precision;
        this.hautDroit.color = this.INACTIF;
        this.informations.color = this.ACTIF;

        return false;
    }

    /*
    * placer les labels sur l'écran
    */
    void placerLabel()
    {
        float z = this.centre.transform.position.z;
        //--- placer les labels
        this.centre.transform.position = new Vector3(largeur / 2, hauteur / 2, z);
        this.centreDroit.transform.position = new Vector3(3 * largeur / 4, hauteur / 2, z);
        this.centreGauche.transform.position = new Vector3(largeur / 4, hauteur / 2, z);
        this.hautGauche.transform.position = new Vector3(DectectionTouch.MARGE + rayonPiece, hauteur - DectectionTouch.MARGE - rayonPiece, z);
        this.hautDroit.transform.position = new Vector3(largeur - DectectionTouch.MARGE - rayonPiece, hauteur - DectectionTouch.MARGE - rayonPiece, z);
        this.basGauche.transform.position = new Vector3(DectectionTouch.MARGE + rayonPiece, DectectionTouch.MARGE + rayonPiece, z);
        this.basDroit.transform.position = new Vector3(largeur - DectectionTouch.MARGE - rayonPiece, DectectionTouch.MARGE + rayonPiece, z);

    }

    /*
    * réinitialiser les valeurs pour refaire un relevé sur place vierge
    */
    void reInitReleve()
    {
        this.ETAT = -2;
        this.ancien = new MesTouches[32];
        this.nbReleve = 500;
    }

    /*
    * méthode permettant de capturer la forme
    * mettre à jour this.Etat pour la suite
    */
    void capterForme()
    {
        //--- test pour savoir si la forme a été retirée
        if (this.ETAT == -2)
        {
            // Sampling only begins once the screen is empty, so the piece has to be lifted and
            // placed again for each spot.
            if (Input.touchCount == 0)
            {
                this.ETAT = -1;
            }
        }

        //--- capturer la forme
        if (this.ETAT == -1)
        {
            if (this.nbReleve > 0)
            {
                //--- traitement du relevé
                if (!this.traitementTouch(Input.touches))
                {
                    //--- annuler le relevé prend trop de temps à  apparaître
                    this.reInitReleve();
                    this.informations.text = "Operation annulée. Reposez la forme sur l'emplacement";
                }
                else
                {
                    // Lifting the piece after at least 50 accepted samples (below 450) cancels the
                    // spot; lifting earlier only pauses the countdown.
                    if (Input.touchCount == 0 && this.nbReleve < 450)
                    {
                        //--- annuler le relevé prend trop de temps à  apparaître
                        this.reInitReleve();
                        this.informations.text = "Operation annulée. Reposez la forme";
                    }
                    else
                    {
                        if (this.nbReleve < 499)
                        {
                            this.informations.text = Input.touchCount + " touches  Relevé restants (" + this.nbReleve + ")";
                        }
                    }
                }
            }
        }

        // nbReleve also reaches 0 when the 500 samples finish, which is the only way to leave a
        // spot besides a cancel.
        if (this.nbReleve == 0)
        {
            // Kept to tell afterwards whether initReleve moved back a spot because of the drift.
            int numeroAvant = this.numeroCapture;
            //--- réinitialiser pour le prochain relevé
            this.initReleve();

            if (!this.releveSuivant(numeroAvant == this.numeroCapture))
            {
                //--- tout les 7 relevés sont OK
                if (this.forme != null)
                {
                    // Starting tolerance for matching; augmenterReconnaissance raises it in steps
                    // of 0.33.
                    this.forme.precision = 4;
                    List<Forme> trouves = new Reconnaissance()
                    {
                        modele = this.forme,
                        nuage = this.nuage
                    }.detecter();

                    this.informations.text = "forme :" + trouves.Count + " prec (" + this.forme.precision + ")";
                    this.traitementTermine = true;
                    this.activeMenu(true);
                    if (trouves.Count > 0) this.traceForme(trouves);
                }
            }
        }

    }

    /*
    * test la présence des points du nuage aux points de la forme
    * retourne true si il reste des points non reconnus, sinon false
    */
    bool ajusterPrecision(List<Forme> formes)
    {
        // Copied so that removing found points leaves this.nuage unchanged.
        List<Sommet> liste = new List<Sommet>();
        foreach (Sommet sommet in this.nuage)
        {
            liste.Add(sommet);
        }
        // on supprime les points déjà trouvés
        foreach (Forme f in formes)
        {
            List<Sommet> sommets = f.lesSommets;
            for (int i = 0; i < sommets.Count; i++)
            {
                liste.Remove(sommets[i]);
            }
        }
        return liste.Count > 0;
    }

    /*
    * dessiner la forme repérée sur la capture
    */
    void traceForme(List<Forme> trouves)
    {
        // A new texture is built on each call; points and vectors outside the screen are not
        // shown.
        Texture2D drawTexture = new Texture2D(Screen.width, Screen.height);
        // affichage des points du relevé
        for (int i = 0; i < this.nuage.Count; i++)
        {
            drawTexture.SetPixel((int)this.nuage[i].x, (int)this.nuage[i].y, Color.red);
        }

        for (int f = 0; f < trouves.Count; f++)
        {
            List<Vecteur> vecteurs = trouves[f].lesVecteurs;

            // affichage des vecteurs 
            for (int i = 0; i < vecteurs.Count; i++)
            {
                Vecteur v = vecteurs[i];
                int taille = (int)v.taille;
                Vecteur normale = v.getNormalise();
                double x = v.debut.x;
                double y = v.debut.y;
                // Steps one pixel along the unit vector for the length of the segment, e.g. a 100
                // px vector draws 100 pixels.
                for (int j = 0; j < taille; j++)
                {
                    drawTexture.SetPixel((int)x, (int)y, Color.black);
                    x = x + normale.getX();
                    y = y + normale.getY();
                }
            }
        }
        drawTexture.Apply(true);
        this.image.texture = drawTexture;
    }

    /*
    * traiter les touches envoyées par le dispositif
    * suppression des coordonnées si besoin
    */
    bool traitementTouch(Touch[] lesTouches)
    {
        bool ok = true;
        // comptage des touchers
        int nombreToucher = 0;
        for (int i = 0; i < lesTouches.Length; i++)
        {
            // Only stationary touches count; one moving foot makes the count differ from the
            // length, so the frame is skipped.
            if (lesTouches[i].phase == TouchPhase.Stationary)
                nombreToucher++;
        }

        // vérification des touchers seulement au 5ieme passage pour vérifier que tout le monde est à sa place
        if (this.nbReleve == 495)
        {
            ok = this.verifierEmplacement(lesTouches);
        }

        // traitement si tout les touchers sont immobiles
        // ( pour ne pas sauvegarder les relevés des touchers qui bougent )
        if (ok && nombreToucher == lesTouches.Length && nombreToucher > 0)
        {
            // vérifier que le nombre de pied est le bon
            if (this.nombrePied != 0 && nombreToucher == this.nombrePied)
            {
                this.ajouterReleve(lesTouches);
            }
            else if (this.nombrePied == 0)
            {
                // première itération pour connaître le nombre de touchers
                this.ajouterReleve(lesTouches);
            }
        }
        return ok;
    }

    /*
    * vérifier si le toucher est bien à son emplacement ( erreur acceptable de 150 px )
    */
    bool verifierEmplacement(Touch[] lesTouches)
    {
        float x = 0;
        float y = 0;
        for (int i = 0; i < lesTouches.Length; i++)
        {
            x = x + lesTouches[i].position.x;
            y = y + lesTouches[i].position.y;
        }
        // Touches are never empty here, since 495 is only reached after accepted frames with at
        // least one touch.
        x = x / lesTouches.Length;
        y = y / lesTouches.Length;
        // Mean of the feet compared with the target spot; over 150 px cancels the spot.
        return Math.Sqrt(((x - positionsX[this.numeroCapture]) * (x - positionsX[this.numeroCapture])) + ((y - positionsY[this.numeroCapture]) * (y - positionsY[this.numeroCapture]))) < 150;
    }

    /*
    * agréger les coordonnées pour avoir un point de mesure stable
    */
    void ajouterReleve(Touch[] lesTouches)
    {
        // decrementer le compteur pour passer au relevé suivant
        this.nbReleve--;

        // lecture de tout les touchers
        for (int i = 0; i < lesTouches.Length; i++)
        {
            if (lesTouches[i].phase == TouchPhase.Stationary)
            {
                if (this.ancien[i] == null)
                {
                    this.ancien[i] = new MesTouches(lesTouches[i]);
                }
                else
                {
                    // on fait une moyenne pour obtenir une info la plus centrée possible
                    this.ancien[i].comparer(lesTouches[i]);
                }
            }
        }
    }

    /*
    * calcul la moyenne des déviations la plus grande sur le tactile
    */
    float calculerPrecision()
    {
        float p = 0;
        for (int i = 0; i < ancien.Length; i++)
        {
            if (this.ancien[i] != null)
            {
                // Mean drift of one foot; the result is the worst foot, so one unstable foot is
                // enough to reject the spot.
                float mp = this.ancien[i].sommeDelta / this.ancien[i].nbPresence;
                if (p < mp)
                {
                    p = mp;
                }
            }
        }
        return p;
    }

    /*
    * convertir les coordonnées releves en vecteur pour la forme
    */
    void recupererForme()
    {
        List<Sommet> temp = new List<Sommet>();

        // agrégation des points dans une liste temporaire
        for (int i = 0; i < ancien.Length; i++)
        {
            if (this.ancien[i] != null)
            {
                temp.Add(new Sommet(this.ancien[i].x, this.ancien[i].y));
            }
        }

        //--- recentrage 
        Sommet centre = SommetsUtil.getCentre(temp);
        // Translates the points so the centre lies at the origin, so the shape does not depend on
        // where it was placed.
        temp = SommetsUtil.opTranslation(temp,new Vecteur(centre, new Sommet(0,0)));

        // initialiser la forme
        Forme autre = new Forme(temp);
        autre.precision = this.calculerPrecision();
        // Keeps the shape from the steadiest spot, the one with the smallest drift.
        if (this.forme == null || this.forme.precision > autre.precision)
        {
            this.forme = autre;
        }
        if (this.nombrePied == 0)
        {
            this.nombrePied = temp.Count;
        }
    }

    /*
    * renseigner le nuage de points pour l'agrandir à chaque relevé
    */
    void renseignerNuage()
    {
        // agrégation des points dans une liste temporaire
        for (int i = 0; i < ancien.Length; i++)
        {
            if (this.ancien[i] != null)
            {
                this.nuage.Add(new Sommet(this.ancien[i].x, this.ancien[i].y));
            }
        }
    }

    /*
    * classe interne pour intégrer des retours mesures
    **/
    class MesTouches
    {
        public int id;
        public float x;
        public float y;
        public int nbPresence;
        public float delta;
        public float sommeDelta;

        public MesTouches(Touch t)
        {
            this.id = t.fingerId;
            this.x = t.position.x;
            this.y = t.position.y;
            this.nbPresence = 1;
            this.delta = 0;
            this.sommeDelta = 0;
        }

        public void comparer(Touch t)
        {
            // The larger of the x and y drift is kept.
            float delX = Math.Abs(t.position.x - this.x);
            float delY = Math.Abs(t.position.y - this.y);
            if (delY < delX) delY = delX;

            if (delY > this.delta) this.delta = delY;

            // Running average in which each new sample has half the weight, so recent positions
            // count more than a true mean.
            this.x = (t.position.x + this.x) / 2;
            this.y = (t.position.y + this.y) / 2;
            this.sommeDelta = this.sommeDelta + delY;
            this.nbPresence++;
        }
    }


    /*
    * appel de menu de changement d'objet
    */
    public void OnValueChange()
    {
        // Dropdown values start at 0 while object numbers start at 1; the number names the saved
        // file.
        this.numeroObjet = choixObjet.value + 1;
    }

    /*
    * demander de recommencer la capture en cours
    */
    public void restart()
    {
        this.initValeurs();
        this.placerLabel();
        // Must follow initValeurs, which sets numeroCapture to -1 so the first spot is shown.
        this.initReleve();
        this.image.texture = new Texture2D(Screen.width, Screen.height);
    }

    /*
    * augmenter la marge d'erreur de la reconnaissance
    **/
    public void augmenterReconnaissance()
    {
        List<Forme> trouves = new Reconnaissance()
        {
            modele = this.forme,
            nuage = this.nuage
        }.detecter();

        // The tolerance is only raised while some cloud points remain unmatched.
        if (this.ajusterPrecision(trouves))
        {
            this.forme.precision = this.forme.precision + 0.33;
            trouves = new Reconnaissance()
            {
                modele = this.forme,
                nuage = this.nuage
            }.detecter();
            this.informations.text = "forme :" + trouves.Count + " prec (" + this.forme.precision + ")";
            this.traceForme(trouves);
        }
        else
        {
            this.informations.text = "Precision suffisante.";
        }
    }

    /*
    * enregistrer la forme trouvée dans un fichier JSON
    */
    public void ecrire()
    {
        try
        {
            // préparation
            string modele = "{\r\n";
            // The resolution is stored so the tracking screen can load the models that match the
            // current screen.
            modele += "  \"resolution\":\"" + Screen.width + "x" + Screen.height + "\",\r\n";
            modele += "  \"numero\":" + this.numeroObjet + ",\r\n";
            // Numbers use the invariant culture, so JSON gets a dot whatever the machine's language.
            modele += "  \"precision\":" + this.forme.precision.ToString(System.Globalization.CultureInfo.InvariantCulture) + ",\r\n";
            modele += "  \"pied\":" + this.forme.lesSommets.Count + ",\r\n";
            modele += "  \"sommets\": [\r\n    {\r\n";
            for (int i = 0; i < this.forme.lesSommets.Count; i++)
            {
                Sommet s = this.forme.lesSommets[i];
                modele += "      \"x\" :" + s.x.ToString(System.Globalization.CultureInfo.InvariantCulture) + ",\r\n";
                modele += "      \"y\" :" + s.y.ToString(System.Globalization.CultureInfo.InvariantCulture) + "\r\n    }";
                if (i + 1 < this.forme.lesSommets.Count)
                {
                    modele += ",\r\n    {\r\n";
                }
            }
            modele += "\r\n  ]\r\n}";
            // écrire
            string chemin = Path.Combine(Application.streamingAssetsPath + "/forme", "forme_" + this.numeroObjet + ".json");
            System.IO.File.WriteAllText(chemin, modele);
            HFTDialog.MessageBox("Enregistrement terminé", "Le fichier \n" + chemin + "\n est enregistré.", delegate ()
            {
            });
        } catch(Exception e)
        {
            Debug.Log(e.Message);
            HFTDialog.MessageBox("Erreur", "L'enregistrement est en échec !!", delegate ()
            {
            });
        }
    }

    /*
    * retour au menu principal
    */
    public void OnClick()
    {
        SceneManager.LoadScene("menu", LoadSceneMode.Single);
    }

    /*
    * test d'écriture JSON
    */
    public void testJson()
    {
        List<Sommet> temp = new List<Sommet>();
        Sommet t1 = new Sommet(0, 0);
        Sommet t2 = new Sommet(6, 0);
        Sommet t3 = new Sommet(0, 8);

        temp.Add(t1);
        temp.Add(t2);
        temp.Add(t3);

        // initialiser la forme
        this.forme = new Forme(temp);

        this.ecrire();
    }

    /*
    * test de lecture du fichier JSON
    */
    public void testLecture()
    {
        int numero = 1;
        // Reads from the forme subfolder, where ecrire writes.
        var chemin = Path.Combine(Application.streamingAssetsPath, "forme", "forme_"+numero+".json");
        JSONObjectLibrary.JSONObject jsonObj;
        string jsonString = File.ReadAllText(chemin);
        jsonObj = new JSONObjectLibrary.JSONObject(jsonString, -2, false, false);

        string reso = jsonObj.GetField("resolution").str;
        long numObjet = jsonObj.GetField("numero").i;
        float precision = jsonObj.GetField("precision").f;
        Debug.Log("precision "+precision+", numero "+numObjet+", resolution "+reso);

        long nbSommet = jsonObj.GetField("pied").i;
        Debug.Log("Nb sommet " + nbSommet);

        foreach (JSONObjectLibrary.JSONObject sommets in jsonObj["sommets"].list)
        {
            float sx = sommets.GetField("x").f;
            float sy = sommets.GetField("y").f;
            Debug.Log("x" + sx + ", y=" + sy);
        }
    }

    /*
    * tester boîte de dialogue 
    * par le fichier : https://docs.unity3d.com/ScriptReference/Application-streamingAssetsPath.html
    */
    public void testDialog()
    {
        string chemin = Path.Combine(Application.streamingAssetsPath, "forme_1.json");

        HFTDialog.MessageBox("Enregistrement terminé", "Le fichier \n" + chemin + "\n est enregistré.", delegate ()
        {
        });
    }

    /*
    * essai pour dessiner une forme sur une image
    **/
    public void testTracer()
    {
        this.nuage = new List<Sommet>();
        Sommet s1 = new Sommet(100, 100);
        Sommet s2 = new Sommet(160, 100);
        Sommet s3 = new Sommet(100, 180);
        this.nuage.Add(s1);
        this.nuage.Add(s2);
        this.nuage.Add(s3);
        this.forme = new Forme(this.nuage);
        List<Forme> trouves = new List<Forme>();
        trouves.Add(this.forme);

        this.traceForme(trouves);
    }
}
