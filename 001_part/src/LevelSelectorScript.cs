/*
 * Drives the level-selection screen. At scene start it reads per-level success and error counts
 * from the interpreter, then hides covers, recolors won buttons, shows error badges, unlocks help
 * buttons and enables animation icons for error-free groups of four levels. Clicking a level logs
 * the click, highlights its button, may open the tutorial for an unwon chapter-opening level, and
 * asks the interpreter to load that level. All tutorials share one window whose title, text and
 * image are swapped by key. That window closes once both ready buttons have been pressed, which is
 * checked every frame. A victory popup grades the total error count against configurable
 * thresholds.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// Classe :
/// Gestion de l'affichage des menus de sélection des niveaux et des fenêtres d'aide
/// </summary>
public class LevelSelectorScript : MonoBehaviour
{

    /** Variables */
    // Windows
    [Header("Game Objects :")]
    public GameObject popupInstructionWindow, popupInstructionTitle, popupInstructionText, popupInstructionImage;
    /// <summary>
    /// Shown only for the "bienvenue" popup; showPopupInstructionWindow hides them for every other
    /// key.
    /// </summary>
    public GameObject[] popupInstructionButtons;
    /// <summary>
    /// Shows the selected level number padded to two digits.
    /// </summary>
    public GameObject selectedLevelText;
    /// <summary>
    /// Set by the two ready buttons. Update hides the instruction window once both are true, and
    /// hiding it clears both again.
    /// </summary>
    public bool rdyButton1, rdyButton2;

    /// <summary>
    /// Activated by colorVictoryLevelBtn for a won level: for any level in free navigation, but
    /// only for levels 3, 7, 11, 15 and 19 in progressive navigation.
    /// </summary>
    public GameObject menuPopup;

    /// <summary>
    /// Five entries each, one per group of four levels. images receives the animation frames, and
    /// playImages holds the play icon shown while a group's animation is available.
    /// </summary>
    public Image[] images, playImages;

    /// <summary>
    /// Animation frames for all five groups, stored back to back, with group x starting at index x
    /// * 150.
    /// </summary>
    public Sprite[] gifs;
    /// <summary>
    /// Indexed by level number like menuBtns. A level's cover is deactivated once that level is
    /// won.
    /// </summary>
    public GameObject[] caches;
    /// <summary>
    /// Per-level error badge; its first Text child holds the level's error count.
    /// </summary>
    public GameObject[] erreurs;

    /// <summary>
    /// Six help buttons tied, in order, to levels 0, 4, 8, 12, 16 and 18.
    /// </summary>
    public GameObject[] btnsAide;

    public GameObject homePopupWindow, victoirePopupWindow, victoirePopupWindowText;

    [Space(10)]
    [Header("Boutons :")]
    public GameObject[] menuBtns;    // bouton de la scene
    /// <summary>
    /// Sprites are compared by reference to read a button's state, so each state needs its own
    /// Sprite asset.
    /// </summary>
    public Sprite levelClear, levelMistake, normalLevel, selectedLevel, selectedClearedLevel, selectedMistakeLevel;

    [Space(10)]
    [Header("Scripts :")]
    public InterpreterScript interpreterScript;

    [Space(10)]
    [Header("Erreurs du niveau :")]
    public GameObject nbErreursNiveau;

    /// <summary>
    /// Lets scoreAmeliore show the victory popup only once, until this is set back to true.
    /// </summary>
    public bool showVictoryPopup = true;

	public bool paramOk = true;

    /// <summary>
    /// In seuilErreur, a total up to seuilErreur[0] gets the best victory message and a total up to
    /// seuilErreur[1] gets the second; anything higher gets the third.
    /// </summary>
    [Space(10)]
    [Header("Gestion des erreurs :")]
    public int[] seuilErreur = { 0, 14, 39 };

    /**
     * Méthodes 
     */

    // Initialisation de la scene
    void Start()
    {
        // Play icons start hidden; changerIllustrations re-enables those whose group is already
        // error free.
        for (int i = 0; i < playImages.Length; i++)
        {
            playImages[i].enabled = false;
        }

        // Free navigation unlocks every level and all six help buttons up front. Progressive
        // navigation leaves unlocking to colorVictoryLevelBtn as levels are won.
        if (GameModeManager.CurrentNavigationType.Equals(NavigationType.Libre))
        {
            for (int i = 0; i < interpreterScript.NBNIVEAUX; i++)
            {
                menuBtns[i].GetComponent<Button>().interactable = true; // on rend tous les boutons du menu intéractibles
                caches[i].GetComponent<Button>().interactable = true; // on rend tous les boutons du menu intéractibles
            }
            for (int j = 0; j < 6; j++)
            {
                btnsAide[j].SetActive(true);
            }
        }
        // Both per-level arrays need at least NBNIVEAUX entries, and at least 19 for the fixed
        // indexes below. A value of 1 in getReussiteParNiveau marks a won level.
        for (int i = 0; i < interpreterScript.NBNIVEAUX; i++)
        {
            if (interpreterScript.getReussiteParNiveau()[i] == 1)
            {
                caches[i].SetActive(false);
                // May also activate menuPopup at scene start, depending on navigation type and
                // level number.
                colorVictoryLevelBtn(i);
                // A chapter's help button reappears once the chapter's first level (0, 4, 8, 12,
                // 16 or 18) has been won.
                if (interpreterScript.getReussiteParNiveau()[0] == 1)
                    btnsAide[0].SetActive(true);

                if (interpreterScript.getReussiteParNiveau()[4] == 1)
                    btnsAide[1].SetActive(true);

                if (interpreterScript.getReussiteParNiveau()[8] == 1)
                    btnsAide[2].SetActive(true);

                if (interpreterScript.getReussiteParNiveau()[12] == 1)
                    btnsAide[3].SetActive(true);

                if (interpreterScript.getReussiteParNiveau()[16] == 1)
                    btnsAide[4].SetActive(true);

                if (interpreterScript.getReussiteParNiveau()[18] == 1)
                    btnsAide[5].SetActive(true);

            }
            // The badge is only ever switched on here, but its count text is written for every
            // level, zero included.
            if (interpreterScript.getErreursParNiveau()[i] > 0)
            {
                erreurs[i].SetActive(true);
            }
            erreurs[i].GetComponentsInChildren<Text>()[0].text = interpreterScript.getErreursParNiveau()[i].ToString();

            // This call only enables icons, so running it on each pass leaves the same final state
            // as one call after the loop.
            changerIllustrations();
        }
    }

    /// <summary>
    /// Hook for a level button. It records a trace event, updates the selection and help, hides the
    /// error count and the home popup, then has the interpreter load the level.
    /// </summary>
    public void OnClick(int levelNumber)
    {
        Trace.ajouterEvt("Fin niveau Arret", "Clic selecteur niveau " + levelNumber);
        miseAJourNiveau(levelNumber);
        nbErreursNiveau.SetActive(false);
        // Reaches the home popup through the HomeButton component, which must sit on this same
        // GameObject.
        gameObject.GetComponent<HomeButton>().homePopupWindow.SetActive(false);

        interpreterScript.chargerNiveau(levelNumber);
    }

    /// <summary>
    /// Info sur le niveau sélectionné >> afficher l'aide pour les niveaux d'initiation seulement
    /// Si c'est un niveau pour lequel on a affiché l'aide personnalisée >> afficher les boutons d'aide
    /// </summary>
    /// <param name="levelNumber"> N° du niveau </param>
    public void miseAJourNiveau(int levelNumber)
    {
        enlargeSelectedLevelBtn(levelNumber);
        // The displayed number is one-based and zero-padded: level 0 shows "01", level 8 shows
        // "09", and level 9 shows "10".
        string texte = (levelNumber + 1).ToString();
        if (levelNumber < 9)
            texte = "0" + texte;
        selectedLevelText.GetComponent<Text>().text = texte;
        // Tutorials open only for levels not yet won, and only in StepByStep or Permissif mode.
        if (interpreterScript.getReussiteParNiveau()[levelNumber] == 0)
        {
            if (GameModeManager.CurrentGameMode.Equals(GameMode.StepByStep) || GameModeManager.CurrentGameMode.Equals(GameMode.Permissif))
            {
                // Levels 0, 4, 8, 12, 16 and 18 open chapters. Each one shows its tutorial and
                // unlocks the matching help button, which Start also restores once the level is
                // won.
                if (levelNumber == 0)
                {
                    showPopupInstructionWindow("bienvenue");
                    btnsAide[0].SetActive(true);
                }
                if (levelNumber == 4)
                {
                    showPopupInstructionWindow("collaboration");
                    btnsAide[1].SetActive(true);
                }
                if (levelNumber == 8)
                {
                    showPopupInstructionWindow("si");
                    btnsAide[2].SetActive(true);
                }
                if (levelNumber == 12)
                {
                    showPopupInstructionWindow("pour");
                    btnsAide[3].SetActive(true);
                }
                if (levelNumber == 16)
                {
                    showPopupInstructionWindow("indentation");
                    btnsAide[4].SetActive(true);
                }
                if (levelNumber == 18)
                {
                    showPopupInstructionWindow("final");
                    btnsAide[5].SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// afficherAide1 to afficherAide6 reopen the six tutorials from the help buttons and close the
    /// home popup behind them.
    /// </summary>
    public void afficherAide1()
    {
        showPopupInstructionWindow("bienvenue");
        homePopupWindow.SetActive(false);
    }
    public void afficherAide2()
    {
        showPopupInstructionWindow("collaboration");
        homePopupWindow.SetActive(false);
    }
    public void afficherAide3()
    {
        showPopupInstructionWindow("si");
        homePopupWindow.SetActive(false);
    }
    public void afficherAide4()
    {
        showPopupInstructionWindow("pour");
        homePopupWindow.SetActive(false);
    }
    public void afficherAide5()
    {
        showPopupInstructionWindow("indentation");
        homePopupWindow.SetActive(false);
    }
    public void afficherAide6()
    {
        showPopupInstructionWindow("final");
        homePopupWindow.SetActive(false);
    }

    /// <summary>
    /// Resets every button to size 61.2 and its unselected sprite. It then enlarges the chosen
    /// button to 64, makes it and its cover interactable, and swaps its sprite to the selected
    /// variant of its state.
    /// </summary>
    public void enlargeSelectedLevelBtn(int levelNumber)
    {
        for (int i = 0; i < interpreterScript.NBNIVEAUX; i++)
        {
            menuBtns[i].GetComponent<RectTransform>().sizeDelta = new Vector2(61.2f, 61.2f);
        }
        for (int i = 0; i < interpreterScript.NBNIVEAUX; i++)
        {
            // Only the three selected sprites are reverted; a button showing any other sprite is
            // left as it is.
            if (i != levelNumber && menuBtns[i].GetComponent<Image>().sprite == selectedLevel)
            {
                menuBtns[i].GetComponent<Image>().sprite = normalLevel;
            }
            else if (i != levelNumber && menuBtns[i].GetComponent<Image>().sprite == selectedClearedLevel)
            {
                menuBtns[i].GetComponent<Image>().sprite = levelClear;
            }
            else if (i != levelNumber && menuBtns[i].GetComponent<Image>().sprite == selectedMistakeLevel)
            {
                menuBtns[i].GetComponent<Image>().sprite = levelMistake;
            }
        }
        // A levelNumber at or beyond NBNIVEAUX still resets all buttons but selects none.
        if (levelNumber < interpreterScript.NBNIVEAUX)
        {
            menuBtns[levelNumber].GetComponent<RectTransform>().sizeDelta = new Vector2(64, 64);
            menuBtns[levelNumber].GetComponent<Button>().interactable = true;
            caches[levelNumber].GetComponent<Button>().interactable = true;
            // Clear, mistake and normal sprites map to their selected variants; an already
            // selected sprite stays unchanged.
            if (menuBtns[levelNumber].GetComponent<Image>().sprite == levelClear)
            {
                menuBtns[levelNumber].GetComponent<Image>().sprite = selectedClearedLevel;
            }
            else if (menuBtns[levelNumber].GetComponent<Image>().sprite == levelMistake)
            {
                menuBtns[levelNumber].GetComponent<Image>().sprite = selectedMistakeLevel;
            }
            else if (menuBtns[levelNumber].GetComponent<Image>().sprite == normalLevel)
            {
                menuBtns[levelNumber].GetComponent<Image>().sprite = selectedLevel;
            }
        }
    }

    /// <summary>
    /// Marks a won level's button. The saved count under "nbErreurParNiveau" plus the level number
    /// picks the mistake sprite with yellow text if above 0, otherwise the clear sprite with green
    /// text; a missing key counts as 0.
    /// </summary>
    public void colorVictoryLevelBtn(int levelNumber)
    {
        if (PlayerPrefs.GetInt("nbErreurParNiveau" + levelNumber, 0) > 0)
        {
            menuBtns[levelNumber].GetComponent<Image>().sprite = levelMistake;
            menuBtns[levelNumber].GetComponentInChildren<Text>().color = new Color(254 / 255f, 215 / 255f, 102 / 255f);
        }
        else
        {
            menuBtns[levelNumber].GetComponent<Image>().sprite = levelClear;
            menuBtns[levelNumber].GetComponentInChildren<Text>().color = new Color(112 / 255f, 215f / 255f, 112f / 255f);
        }
        // Winning a level also unlocks its own button and cover.
        menuBtns[levelNumber].GetComponent<Button>().interactable = true;
        caches[levelNumber].GetComponent<Button>().interactable = true;
        if (GameModeManager.CurrentNavigationType.Equals(NavigationType.Libre))
        {
            // Covers levels 0 to 19, so in free navigation any won level in that range opens
            // menuPopup.
            if (levelNumber == 0 || levelNumber == 1 || levelNumber == 2 || levelNumber == 3 || levelNumber == 4 || levelNumber == 5 || levelNumber == 6 || levelNumber == 7 || levelNumber == 8 || levelNumber == 9 || levelNumber == 10 || levelNumber == 11 || levelNumber == 12 || levelNumber == 13 || levelNumber == 14 || levelNumber == 15 || levelNumber == 16 || levelNumber == 17 || levelNumber == 18 || levelNumber == 19)
            {
                menuPopup.SetActive(true);
            }
        }
        else if (GameModeManager.CurrentNavigationType.Equals(NavigationType.Progressif))
        {
            // In progressive navigation only the last level of each group of four opens menuPopup.
            if (levelNumber == 3)
            {
                menuPopup.SetActive(true);
            }
            if (levelNumber == 7)
            {
                menuPopup.SetActive(true);
            }
            if (levelNumber == 11)
            {
                menuPopup.SetActive(true);
            }
            if (levelNumber == 15)
            {
                menuPopup.SetActive(true);
            }
            if (levelNumber == 19)
            {
                menuPopup.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Polled every frame because the two ready buttons can be pressed in either order.
    /// </summary>
    void Update()
    {
        if(rdyButton1 & rdyButton2)
        {
            hidePopupInstructionWindow();
        }
    }

    /// <summary>
    /// Enables the play icon of each of the five groups that GifPlayable accepts; it never hides an
    /// icon.
    /// </summary>
    public void changerIllustrations()
    {
        for (int i = 0; i < 5; i++)
        {
            if (GifPlayable(i))
            {
                playImages[i].enabled = true;
            }
        }
    }

    /// <summary>
    /// Group i covers levels 4i to 4i+3; for example, i = 2 checks levels 8 to 11. A group is
    /// playable only when all four levels are won with zero errors, and i = 4 needs arrays of at
    /// least 20 entries.
    /// </summary>
    private bool GifPlayable(int i)
    {
        if (interpreterScript.getReussiteParNiveau()[i * 4] == 1 && interpreterScript.getReussiteParNiveau()[i * 4 + 1] == 1 && interpreterScript.getReussiteParNiveau()[i * 4 + 2] == 1 && interpreterScript.getReussiteParNiveau()[i * 4 + 3] == 1
            && interpreterScript.getErreursParNiveau()[i * 4] == 0 && interpreterScript.getErreursParNiveau()[i * 4 + 1] == 0 && interpreterScript.getErreursParNiveau()[i * 4 + 2] == 0 && interpreterScript.getErreursParNiveau()[i * 4 + 3] == 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Hides the play icon while the animation runs; a group that is not playable does nothing.
    /// </summary>
    public void GifStart(int i)
    {
        if (GifPlayable(i))
        {
            playImages[i].enabled = false;
            StartCoroutine(GifAnimation(images[i], i));
        }
    }
    /// <summary>
    /// Shows gifs.Length / 5 frames of group x with 0.01 s between them; 750 sprites give 150
    /// frames per group. The last frame stays on screen.
    /// </summary>
    IEnumerator GifAnimation(Image img, int x)
    {
        for (int i = 0; i < gifs.Length / 5; i++)
        {
            img.sprite = gifs[i + x * 150];
            yield return new WaitForSeconds(0.01f);
        }
    }
    /// <summary>
    /// Fills the shared instruction window from one of six keys: bienvenue, collaboration, si,
    /// pour, indentation or final. It then shows the window, with the image loaded from Resources
    /// under Images/Aide.
    /// </summary>
    public void showPopupInstructionWindow(string operation)
    {
        if (operation == "bienvenue")
        {
            for (int i = 0; i < popupInstructionButtons.Length; i++)
            {
                popupInstructionButtons[i].SetActive(true);
            }
            popupInstructionTitle.GetComponent<Text>().text = "TurtleTablet";
            popupInstructionText.GetComponent<Text>().text = "\n<b>Bienvenue dans TurtleTablet !</b>\n\n\nDes lignes d’instructions vont apparaître sur la gauche de l’écran de jeu.\nVotre objectif est de suivre ces instructions jusqu’à la fin.\n\n\n•\t<b>Pour déplacer vos pièces</b>, faites les glisser dans la direction de la flèche,\nou dans la direction opposée.\n\n•\t<b>Pour tourner vos pièces</b>, faites les pivoter dans la direction souhaitée.\n\n\nPosez vos pièces (ou doigts) dans leur emplacement pour commencer ! \n";
            popupInstructionImage.GetComponent<RawImage>().texture = Resources.Load<Texture>("Images/Aide/intro");
        }
        else
        {
            // Any key other than bienvenue hides the ready buttons; an unknown key also keeps the
            // previous title, text and image.
            for (int i = 0; i < popupInstructionButtons.Length; i++)
            {
                popupInstructionButtons[i].SetActive(false);
            }
        }
        if (operation == "collaboration")
        {
            popupInstructionTitle.GetComponent<Text>().text = "Collaborez";
            popupInstructionText.GetComponent<Text>().text = "\nTravaillez en équipe !\n\n\nVous avez maintenant deux objets à déplacer.\nTravaillez ensemble et concertez vous avant de bouger les objets\ncar toutes les erreurs sont comptées.\n\n\nVous pouvez toujours refaire les niveaux pour améliorer votre score.\n\n\nPosez les pièces (ou doigts) dans leurs emplacements pour commencer !";
            popupInstructionImage.GetComponent<RawImage>().texture = Resources.Load<Texture>("Images/Aide/collaboration");
        }
        if (operation == "si")
        {
            popupInstructionTitle.GetComponent<Text>().text = "Condition \"Si\"";
            popupInstructionText.GetComponent<Text>().text = "\nLa condition “si” permet d’exécuter une ou plusieurs lignes de commande \nlorsque la condition indiquée est vérifiée. \n\n\nDans le cas ci-dessous, la variable i est égale à 4. \nOn doit alors exécuter la ligne de commande en dessous puisque la condition est verifiée. \n\n\nLorsque la condition n’est pas vérifiée, il ne faut rien faire et passer à la suite. \n\n\nPosez vos pièces (ou doigts) dans leur emplacement pour continuer ! ";
            popupInstructionImage.GetComponent<RawImage>().texture = Resources.Load<Texture>("Images/Aide/si");
        }
        if (operation == "pour")
        {
            popupInstructionTitle.GetComponent<Text>().text = "Boucle \"Pour\"";
            popupInstructionText.GetComponent<Text>().text = "\nLa boucle \"pour\" permet d’exécuter une ou plusieurs lignes de commande \nun nombre de fois donné. \n\n\nDans le cas ci-dessous, il est indiqué que i va de 1 à 3.\nOn doit alors exécuter les lignes de commande en dessous 3 fois.\n\n\nAprès les avoir exécutées 3 fois, on peut passer à la suite.\n\n\nPosez vos pièces (ou doigts) dans leur emplacement pour continuer !";
            popupInstructionImage.GetComponent<RawImage>().texture = Resources.Load<Texture>("Images/Aide/pour");

        }
        if (operation == "indentation")
        {
            popupInstructionTitle.GetComponent<Text>().text = "Attention !";
            popupInstructionText.GetComponent<Text>().text = "Les niveaux suivants sont les quatre derniers et contiennent\ndes conditions \"si\" et des boucles \"pour\" à l’intérieur d’autres boucles ou conditions.\n\n\nIl faut alors bien faire attention au décalage des instructions\nafin de savoir dans quelle(s) condition(s) ou boucle(s) elles sont.\n\n\nDans le cas ci-dessous, toutes les instructions sont dans le \"pour\"\ntandis qu’il n’y en a que deux dans le “si”. \n\n\nPosez vos pièces (ou doigts) dans leur emplacement pour continuer !";
            popupInstructionImage.GetComponent<RawImage>().texture = Resources.Load<Texture>("Images/Aide/indentation");
        }

        if (operation == "final")
        {
            popupInstructionTitle.GetComponent<Text>().text = "Derniers niveaux";
            popupInstructionText.GetComponent<Text>().text = "Vous voici bientôt à la fin de TurtleTablet. \n\nDans les deux prochains niveaux, vous allez rencontrer des conditions \"si\" contenant le symbole \"==\" comme celles ci dessous.\n\nOn utilise ce symbole lorsque l'on veut tester si une variable est égale à une autre par exemple.\nLa raison pour laquelle le symbole \"=\" tout seul n'est pas utilisé est qu'on l'utilise déjà pour assigner une valeur à une variable.\n\n\nDans l'exemple ci-dessous, on effectue les lignes de commande contenues dans le \"si\" si i est égal à 2.\n\n\nPosez vos pièces (ou doigts) dans leur emplacement pour continuer !";
            popupInstructionImage.GetComponent<RawImage>().texture = Resources.Load<Texture>("Images/Aide/final");
        }
        popupInstructionWindow.SetActive(true);
    }

    /// <summary>
    /// Clearing both flags makes the next popup wait for two fresh presses; otherwise Update would
    /// close it at once.
    /// </summary>
    public void hidePopupInstructionWindow()
    {
        popupInstructionWindow.SetActive(false);
        rdyButton1 = false;
        rdyButton2 = false;        
    }

    /// <summary>
    /// Wired to the first ready button.
    /// </summary>
    public void rdyButton1Pressed()
    {
        rdyButton1 = true;
    }

    /// <summary>
    /// Wired to the second ready button.
    /// </summary>
    public void rdyButton2Pressed()
    {
        rdyButton2 = true;
    }

    /// <summary>
    /// Builds the end-of-game message from the total error count. With the default thresholds, 0
    /// errors gives the perfectionist line, 1 to 14 the best-developers line, and 15 or more the
    /// suggestion to replay levels.
    /// </summary>
    public void showPopupVictoire(int nbErreurTotale)
    {
        victoirePopupWindowText.GetComponent<Text>().text = "Félicitations, vous avez fini tous les niveaux du jeu !";
        victoirePopupWindowText.GetComponent<Text>().text += "\nVous avez fait " + nbErreurTotale + " erreurs en tout.";

        if (nbErreurTotale <= seuilErreur[0])
            victoirePopupWindowText.GetComponent<Text>().text += "\nVous êtes perfectionnistes !\nC'est une excellente qualité pour un informaticien.";
        else if (nbErreurTotale <= seuilErreur[1])
            victoirePopupWindowText.GetComponent<Text>().text += "\nVotre score est digne des meilleurs développeurs !";
        else
            victoirePopupWindowText.GetComponent<Text>().text += "\nVotre score est tout à fait correct. \nMais vous pouvez certainement l'ameliorer en refaisant certains niveaux";

        victoirePopupWindow.SetActive(true);
    }

    /// <summary>
    /// Shows the victory popup on the first call only, then clears showVictoryPopup so later calls
    /// do nothing.
    /// </summary>
    public void scoreAmeliore(int nbErreurTotale)
    {
        if (showVictoryPopup)
        {
            showPopupVictoire(nbErreurTotale);
            showVictoryPopup = false;
        }
    }

    /// <summary>
    /// Also closes the instruction window and resets both ready flags.
    /// </summary>
    public void hidePopupVictoire()
    {
        hidePopupInstructionWindow();
        victoirePopupWindow.SetActive(false);
    }

    /// <summary>
    /// Passes the string unchanged to Unity's Application.OpenURL.
    /// </summary>
    public void OpenUrl(string Url)
    {
        Application.OpenURL(Url);
    }
}
