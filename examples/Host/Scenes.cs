// Part of the example host (it plays the engine's part): the scenes calibration, menu, capture, tracking
// and test, built by code as the engine would load them (the grid scene is in GridScene.cs). Each holds the
// main camera, the log viewer, and the objects, tags, controls and inspector values its scripts read.
// A script whose Awake reads its fields is added to an inactive object, its fields set, then the object is
// activated (Awake runs then, as when a scene loads). UI objects are placed in screen pixels.
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    public static class Scenes
    {
        // ---------------------------------------------------------------- calibration

        /// <summary>
        /// The first screen: a four-foot piece held on each corner target, then a square held at the centre.
        /// </summary>
        public static void Calibration()
        {
            Camera();
            LogViewer();
            GameObject canvas = Canvas();

            Image centerImage = At(Image("CenterImage", canvas), Screen.width / 2f, Screen.height / 2f, 200f, 200f);
            Text indication = At(Text("IndicationText", canvas,
                                      "Posez l'objet à quatre pieds sur la cible et gardez-le immobile"),
                                 Screen.width / 2f, Screen.height / 2f + 150f, 800f, 60f);

            // The target: a world object whose collider the touches must hit; the script scales and moves it.
            GameObject scanCorner = Make("ScanCorner");
            scanCorner.AddComponent<SpriteRenderer>().sprite = Sprite("ScanCorner");
            scanCorner.AddComponent<BoxCollider2D>().size = new Vector2(1f, 1f);

            GameObject calibration = MakeInactive("Calibration");
            CalibrationScript script = calibration.AddComponent<CalibrationScript>();
            script.CenterImage = centerImage;
            script.ScanCorner = scanCorner;
            script.IndicationText = indication;
            script.CalibrationSpinnerColor = new Color(0.16f, 0.59f, 0.98f);
            script.ContinueSpinnerColor = new Color(0.98f, 0.75f, 0.18f);
            script.TickColor = new Color(0.30f, 0.80f, 0.30f);
            calibration.SetActive(true);
        }

        // ---------------------------------------------------------------- menu

        /// <summary>
        /// The menu: the four setting dropdowns, the session id, play, the help, about, clear-scores and quit
        /// windows, the interaction picture and a turning logo.
        /// </summary>
        public static void Menu()
        {
            Camera();
            LogViewer();
            GameObject canvas = Canvas();
            GameObject mainPanel = Make("MainPanel", canvas);
            RectTransform mainPanelRect = mainPanel.AddComponent<RectTransform>();
            mainPanelRect.sizeDelta = new Vector2(Screen.width, Screen.height);

            GameObject manager = MakeInactive("EventManager");
            EventManagerScript em = manager.AddComponent<EventManagerScript>();

            // The logo turning with Rotate.
            GameObject logo = Make("Logo");
            logo.AddComponent<SpriteRenderer>().sprite = Sprite("Logo");
            logo.transform.position = new Vector3(-6f, 3.5f, 0f);
            logo.AddComponent<Rotate>();
            At(Text("Title", mainPanel, "TangibleScript"), 960f, 1000f, 600f, 80f);

            // The picture of the interaction type, and one placeholder picture per type.
            GameObject picture = Make("Image", mainPanel);
            picture.AddComponent<RectTransform>();
            Texture2D clavier = Texture("clavier"), tactile = Texture("tactile"), objets = Texture("objets");
            // The picture of the default interaction type on a desktop (GameModeManager picks the first one).
            picture.AddComponent<RawImage>().texture = objets;
            At(picture.transform, 1400f, 600f, 600f, 400f);

            At(Text("InteractionTypeLabel", mainPanel, "Type d'interaction"), 300f, 850f, 400f, 40f);
            Dropdown interaction = At(Dropdown("InteractionTypeDropdown", mainPanel, _ => em.OnInteractionTypeDropDownValueChanged()), 700f, 850f, 400f, 40f);
            At(Text("NavigationTypeLabel", mainPanel, "Navigation"), 300f, 770f, 400f, 40f);
            Dropdown navigation = At(Dropdown("NavigationTypeDropdown", mainPanel, _ => em.OnNavigationTypeDropDownValueChanged()), 700f, 770f, 400f, 40f);
            At(Text("AideVisuelleCodeTypeLabel", mainPanel, "Aide visuelle du code"), 300f, 690f, 400f, 40f);
            Dropdown aide = At(Dropdown("AideVisuelleCodeTypeDropdown", mainPanel, _ => em.OnAidevisuelleCodeTypeDropDownValueChanged()), 700f, 690f, 400f, 40f);
            At(Text("GameModeLabel", mainPanel, "Mode de jeu"), 300f, 610f, 400f, 40f);
            Dropdown gameMode = At(Dropdown("GameModeDropdown", mainPanel, _ => em.OnGameModeDropDownValueChanged()), 700f, 610f, 400f, 40f);
            At(Text("SessionIdLabel", mainPanel, "Identifiant de session"), 300f, 530f, 400f, 40f);
            InputField sessionId = At(Input("SessionIdInputField", mainPanel, _ => em.onUpdateSessionId()), 700f, 530f, 400f, 40f);

            Button play = At(Button("PlayButton", mainPanel, em.OnStartButtonPressed), 960f, 300f, 300f, 80f);
            At(Text("PlayLabel", play.gameObject, "Jouer"), 960f, 300f, 300f, 80f);
            At(Button("AideButton", mainPanel, em.afficherAide), 200f, 100f, 200f, 50f);
            At(Button("AProposButton", mainPanel, em.afficherAPropos), 500f, 100f, 200f, 50f);
            At(Button("SupprScoresButton", mainPanel, em.afficherSupprimerScores), 1420f, 100f, 300f, 50f);
            At(Button("QuitterButton", mainPanel, em.afficherQuitterApp), 1750f, 100f, 200f, 50f);

            // The windows, closed at the start; each closes by its own control.
            GameObject aidePopup = Window("AidePopup", canvas,
                "Aide : choisissez le type d'interaction, la navigation, l'aide visuelle et le mode de jeu, puis Jouer.");
            At(Button("FermerAideButton", aidePopup, em.cacherAide), 960f, 300f, 200f, 50f);

            GameObject aProposPopup = Window("AProposPopup", canvas, "À propos : TangibleScript, un jeu de programmation tangible.");
            At(Button("FermerAProposButton", aProposPopup, em.cacherAPropos), 960f, 300f, 200f, 50f);

            GameObject supprScoresPopup = Window("SupprScoresPopup", canvas, "Supprimer tous les scores ?");
            At(Button("ConfirmerSupprScoresButton", supprScoresPopup, em.effacerScoresButtonClick), 800f, 300f, 200f, 50f);
            At(Button("AnnulerSupprScoresButton", supprScoresPopup, em.cacherSupprimerScores), 1120f, 300f, 200f, 50f);

            GameObject quitterAppPopup = Window("QuitterAppPopup", canvas, "Quitter l'application ?");
            At(Button("ConfirmerQuitterButton", quitterAppPopup, em.OnQuit), 800f, 300f, 200f, 50f);
            At(Button("AnnulerQuitterButton", quitterAppPopup, em.cacherQuitterApp), 1120f, 300f, 200f, 50f);

            aidePopup.SetActive(false);
            aProposPopup.SetActive(false);
            supprScoresPopup.SetActive(false);
            quitterAppPopup.SetActive(false);

            em.Image = picture;
            em.AidePopup = aidePopup;
            em.SupprScoresPopup = supprScoresPopup;
            em.AProposPopup = aProposPopup;
            em.QuitterAppPopup = quitterAppPopup;
            em.MainPanelRectTransform = mainPanelRect;
            em.clavier = clavier;
            em.tactile = tactile;
            em.objets = objets;
            em.sessionId = sessionId;
            em.PlayButton = play;
            em.InteractionTypeDropdown = interaction;
            em.NavigationTypeDropdown = navigation;
            em.AideVisuelleCodeTypeDropdown = aide;
            em.GameModeDropdown = gameMode;
            manager.SetActive(true);
        }

        /// <summary>
        /// A window: a panel of width x height at the screen's centre, with its message unless that is null (still
        /// open: close it after filling). The grid scene's windows are made here too.
        /// </summary>
        internal static GameObject Window(string name, GameObject canvas, string message, float width = 1000f, float height = 600f)
        {
            GameObject window = Make(name, canvas);
            window.AddComponent<RectTransform>().sizeDelta = new Vector2(width, height);
            window.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            window.AddComponent<Image>().sprite = Sprite(name);
            if (message != null)
                At(Text(name + "Text", window, message), Screen.width / 2f, Screen.height / 2f + 100f, 900f, 200f);
            return window;
        }

        // ---------------------------------------------------------------- capture

        /// <summary>
        /// Shape capture: the piece held at seven spots, the shape recognised and drawn, adjusted, saved.
        /// </summary>
        public static void Capture()
        {
            Camera();
            LogViewer();
            GameObject canvas = Canvas();

            GameObject capture = MakeInactive("DetectionTouch");
            DectectionTouch script = capture.AddComponent<DectectionTouch>();

            // The picture the shape is drawn on (the script sizes it to the screen).
            GameObject picture = Make("Capture", canvas);
            picture.AddComponent<RectTransform>();
            RawImage image = picture.AddComponent<RawImage>();

            Text informations = Text("Informations", canvas, "Placer la pièce");
            Text centre = Text("Centre", canvas);
            Text centreDroit = Text("CentreDroit", canvas);
            Text centreGauche = Text("CentreGauche", canvas);
            Text hautDroit = Text("HautDroit", canvas);
            Text hautGauche = Text("HautGauche", canvas);
            Text basDroit = Text("BasDroit", canvas);
            Text basGauche = Text("BasGauche", canvas);

            Dropdown choixObjet = At(Dropdown("ChoixObjet", canvas, _ => script.OnValueChange(),
                                              "Objet 1", "Objet 2", "Objet 3", "Objet 4", "Objet 5", "Objet 6"),
                                     960f, 80f, 200f, 40f);
            At(Button("Enregistrer", canvas, script.ecrire), 960f, 25f, 200f, 40f);
            At(Button("Ajuster", canvas, script.augmenterReconnaissance), 1200f, 80f, 200f, 40f);
            At(Button("Recommencer", canvas, script.restart), 700f, 25f, 200f, 40f);
            At(Button("Quit", canvas, script.OnClick), 1220f, 25f, 200f, 40f);
            At(Button("Avancer", canvas, script.avancer), 1800f, 25f, 160f, 40f);
            // The test controls.
            At(Button("TestJson", canvas, script.testJson), 120f, 1050f, 160f, 40f);
            At(Button("TestLecture", canvas, script.testLecture), 300f, 1050f, 160f, 40f);
            At(Button("TestDialog", canvas, script.testDialog), 480f, 1050f, 160f, 40f);
            At(Button("TestTracer", canvas, script.testTracer), 660f, 1050f, 160f, 40f);

            script.choixObjet = choixObjet;
            script.image = image;
            script.informations = informations;
            script.centre = centre;
            script.centreDroit = centreDroit;
            script.centreGauche = centreGauche;
            script.hautDroit = hautDroit;
            script.hautGauche = hautGauche;
            script.basDroit = basDroit;
            script.basGauche = basGauche;
            capture.SetActive(true);
        }

        // ---------------------------------------------------------------- tracking

        /// <summary>Tracking: the touches grouped into the saved shapes, each labelled.</summary>
        public static void Tracking()
        {
            Camera();
            LogViewer();
            GameObject canvas = Canvas();

            GameObject tracking = MakeInactive("DetectionTracking");
            DetectionTracking script = tracking.AddComponent<DetectionTracking>();
            Text[] labels = new Text[10];
            for (int i = 0; i < labels.Length; i++)
            {
                labels[i] = Text("label" + (i + 1), canvas);
            }
            Button quit = Button("Quit", canvas, script.OnQuit);
            At(quit, Screen.width - 150f, Screen.height - 30f, 200f, 40f);

            script.label1 = labels[0];
            script.label2 = labels[1];
            script.label3 = labels[2];
            script.label4 = labels[3];
            script.label5 = labels[4];
            script.label6 = labels[5];
            script.label7 = labels[6];
            script.label8 = labels[7];
            script.label9 = labels[8];
            script.label10 = labels[9];
            script.quit = quit;
            tracking.SetActive(true);
        }

        // ---------------------------------------------------------------- test

        /// <summary>The recognition test: a sample cloud, a thousand detections, quit.</summary>
        public static void Test()
        {
            Camera();
            LogViewer();
            GameObject canvas = Canvas();

            GameObject test = MakeInactive("Test");
            global::Test script = test.AddComponent<global::Test>();
            At(Button("LancerTest", canvas, script.LancerTest), 760f, 540f, 300f, 60f);
            At(Button("TestRepetition", canvas, script.TestRepetition), 1160f, 540f, 300f, 60f);
            At(Button("Quit", canvas, script.OnQuit), 960f, 400f, 200f, 60f);
            test.SetActive(true);
        }
    }
}
