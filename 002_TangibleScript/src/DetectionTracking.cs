/*
 * Each frame, a Tracking object reads the touches, and the results are drawn as text labels placed
 * on the screen. Start places the quit button and builds the Tracking object with a resolution
 * string. Update then runs in a fixed order: it refreshes the tracking, blanks all ten labels,
 * writes one label per recognised shape, and finally writes one label for the leftover
 * unrecognised points. The labels are a fixed pool shared by both kinds of result, indexed from
 * zero.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;

public class DetectionTracking : MonoBehaviour
{
    /// <summary>
    /// Assigned only in Start; if the Tracking constructor throws, it stays null and Update does
    /// nothing.
    /// </summary>
    Tracking suivi = null;

    /// <summary>
    /// Ten labels and no more: slot i shows the i-th found shape, and the slot just after the last
    /// shape shows the unrecognised points.
    /// </summary>
    public Text label1;
    public Text label2;
    public Text label3;
    public Text label4;
    public Text label5;
    public Text label6;
    public Text label7;
    public Text label8;
    public Text label9;
    public Text label10;

    public Button quit;

    /// <summary>
    /// Loads the "menu" scene in Single mode, which unloads the current scene.
    /// </summary>
    public void OnQuit()
    {
        //--- retour au menu principal
        SceneManager.LoadScene("menu", LoadSceneMode.Single);
    }

    /*
    * mettre tous les libellés à blanc
    */
    void effacerEtiquette()
    {
        // All ten are cleared, so a slot used last frame but not this frame shows nothing instead
        // of a stale label.
        this.label1.text = "";
        this.label2.text = "";
        this.label3.text = "";
        this.label4.text = "";
        this.label5.text = "";
        this.label6.text = "";
        this.label7.text = "";
        this.label8.text = "";
        this.label9.text = "";
        this.label10.text = "";
    }

    // Start is called before the first frame update
    void Start()
    {
        //--- mettre le bouton à droite de l'écran
        this.quit.transform.position = new Vector3(Screen.width - 150, Screen.height - 30, 0);
        // resolution de l'écran
        string reso = "" + Screen.width + "x" + Screen.height;
        // test sur JSON 
        if (UnityEngine.Application.isEditor)
        {
            // In the editor the string passed to Tracking is fixed rather than taken from the game
            // view size.
            reso = "1920x1080";
        }
        this.suivi = new Tracking(reso);
    }

    // Update is called once per frame
    void Update()
    {
        if (this.suivi == null) return;

        // This must run before formeTrouvees and horsForme are read, so the labels reflect this
        // frame's touches.
        this.suivi.UpdateTouch();
        // Blanking happens after the update and before any writing, so only this frame's results
        // remain visible.
        this.effacerEtiquette();
        if (this.suivi.formeTrouvees.Count > 0)
        {
            this.afficherLibelle(this.suivi.formeTrouvees);
        }
        
        if(this.suivi.horsForme.Count > 0)
        {
            // The shape count is used as the label index, so the unknown label takes the first
            // free slot. For example, two shapes fill label1 and label2, and the unknown points go
            // to label3.
            this.afficherInconnue(this.suivi.horsForme, this.suivi.formeTrouvees.Count);
        }
    }

    /*
    * afficher les sommets non reconnus
    */
    void afficherInconnue(List<Sommet> sommets, int indiceEtiquette)
    {
        // The label is placed at the centre of the unrecognised points, in screen pixels with z at
        // 0.
        Sommet centre = SommetsUtil.getCentre(sommets);
        // With four points this gives "inc 4pts", with no space before "pts".
        string libelle = "inc " + sommets.Count + "pts";
        // There is no default case, so with ten or more found shapes no slot is left and the
        // unknown points get no label.
        switch (indiceEtiquette)
        {
            case 0:
                this.label1.transform.position = new Vector3((float)centre.x, (float)centre.y, 0);
                this.label1.text = libelle;
                break;
            case 1:
                this.label2.transform.position = new Vector3((float)centre.x, (float)centre.y, 0);
                this.label2.text = libelle;
                break;
            case 2:
                this.label3.transform.position = new Vector3((float)centre.x, (float)centre.y, 0);
                this.label3.text = libelle;
                break;
            case 3:
                this.label4.transform.position = new Vector3((float)centre.x, (float)centre.y, 0);
                this.label4.text = libelle;
                break;
            case 4:
                this.label5.transform.position = new Vector3((float)centre.x, (float)centre.y, 0);
                this.label5.text = libelle;
                break;
            case 5:
                this.label6.transform.position = new Vector3((float)centre.x, (float)centre.y, 0);
                this.label6.text = libelle;
                break;
            case 6:
                this.label7.transform.position = new Vector3((float)centre.x, (float)centre.y, 0);
                this.label7.text = libelle;
                break;
            case 7:
                this.label8.transform.position = new Vector3((float)centre.x, (float)centre.y, 0);
                this.label8.text = libelle;
                break;
            case 8:
                this.label9.transform.position = new Vector3((float)centre.x, (float)centre.y, 0);
                this.label9.text = libelle;
                break;
            case 9:
                this.label10.transform.position = new Vector3((float)centre.x, (float)centre.y, 0);
                this.label10.text = libelle;
                break;
        }
    }

    /*
    * afficher les libellés formes trouvées
    */
    void afficherLibelle(List<Forme> forme)
    {
        for (int i = 0; i < forme.Count; i++)
        {
            List<Sommet> sommets = forme[i].lesSommets;
            Sommet centre = SommetsUtil.getCentre(sommets);

            // For object 2 with three vertices this gives "Obj 2 pt:3 " followed by the rotation
            // value.
            String libelle = "Obj " + forme[i].numeroObjet + " pt:" + sommets.Count +" "+forme[i].rotation;
            // Only indices 0 to 9 have a label; any shape past the tenth is counted but never
            // shown.
            switch (i)
            {
                case 0:
                    this.label1.transform.position = new Vector3((float)centre.x, (float)centre.y, 0);
                    this.label1.text = libelle;
                    break;
                case 1:
                    this.label2.transform.position = new Vector3((float)centre.x, (float)centre.y, 0);
                    this.label2.text = libelle;
                    break;
                case 2:
                    this.label3.transform.position = new Vector3((float)centre.x, (float)centre.y, 0);
                    this.label3.text = libelle;
                    break;
                case 3:
                    this.label4.transform.position = new Vector3((float)centre.x, (float)centre.y, 0);
                    this.label4.text = libelle;
                    break;
                case 4:
                    this.label5.transform.position = new Vector3((float)centre.x, (float)centre.y, 0);
                    this.label5.text = libelle;
                    break;
                case 5:
                    this.label6.transform.position = new Vector3((float)centre.x, (float)centre.y, 0);
                    this.label6.text = libelle;
                    break;
                case 6:
                    this.label7.transform.position = new Vector3((float)centre.x, (float)centre.y, 0);
                    this.label7.text = libelle;
                    break;
                case 7:
                    this.label8.transform.position = new Vector3((float)centre.x, (float)centre.y, 0);
                    this.label8.text = libelle;
                    break;
                case 8:
                    this.label9.transform.position = new Vector3((float)centre.x, (float)centre.y, 0);
                    this.label9.text = libelle;
                    break;
                case 9:
                    this.label10.transform.position = new Vector3((float)centre.x, (float)centre.y, 0);
                    this.label10.text = libelle;
                    break;
            }

        }
        
    }
}
