// Part of the example host (it plays the engine's part): the scene "grid", built by code as the engine would load
// it. It holds the main camera (orthographic size 3.5), the log viewer, the grid (GridScript, tagged GridOrigin), the code block
// (InterpreterScript, tagged Interpret), SquareDetector, PatternController (tagged PatternController), the level
// selector (LevelSelectorScript with HomeButton on its object), SettingsButtonScript, their windows and the error
// texts, with the inspector values the scripts read. UI objects are placed in screen pixels (origin bottom left).
//
// Controls (names for `press`), each wired to the handler a scene would call:
//   main screen      HomeButton (HomeButton.OnHomeButtonClick), SettingsButton (SettingsButtonScript.OnSettingsButtonClick)
//   home window      HomePopupWindow: Level1..Level20 (LevelSelectorScript.OnClick(0..19)), Cover1..Cover20 (the
//                    covers over them, OnClick as well), Help1..Help6 (afficherAide1..6, shown once the help was
//                    opened, all shown in free navigation), Illustration1..Illustration5 (GifStart(0..4), each with
//                    its play icon PlayIcon1..5), Link (OpenUrl), OpenSettings (SettingsButtonScript.openSettings),
//                    CloseHome (HomeButton.closeHomePopupWindow)
//   instructions     PopupInstructionWindow: Ready1, Ready2 (rdyButton1Pressed, rdyButton2Pressed: both close it),
//                    CloseInstructions (hidePopupInstructionWindow)
//   victory          VictoirePopupWindow: CloseVictory (hidePopupVictoire), VictoryLink (OpenUrl)
//   menu window      MenuPopup (opened by colorVictoryLevelBtn): MenuLevels (closes it, opens the home window),
//                    CloseMenu (closes it)
//   settings window  SettingsCodePopupWindow (never opened by the scripts): CloseSettingsCode
// Texts: SelectedLevel (the level shown, "01".."20"), ErrorsTotal (all errors), LevelErrors with LevelErrorsText
// (the level's errors, shown from its first error), Errors1..Errors20 with Errors1Text.. (each level's error badge),
// PopupInstructionTitle, PopupInstructionText, VictoirePopupWindowText, MenuPopupText. Images: QuartImage (the
// level's picture), PopupInstructionImage (raw image, the help picture).
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    public static class GridScene
    {
        /// <summary>The number of levels (InterpreterScript.NBNIVEAUX) and their files in StreamingAssets: N.tsc, N.config.json.</summary>
        public const int Levels = 20;

        /// <summary>The shape models loaded from StreamingAssets/forme/NAME.json.</summary>
        public static readonly string[] Shapes = { "forme_1", "forme_2", "forme_3" };

        /// <summary>The address the link controls open.</summary>
        public const string LinkUrl = "https://www.example.org/tangiblescript";

        /// <summary>The main camera's orthographic size in this scene.</summary>
        public const float CameraSize = 3.5f;

        const int Illustrations = 5;
        const int FramesPerIllustration = 150;   // GifAnimation reads gifs.Length / 5 frames from offset x * 150

        // The colours of the code lines and of the cells (inspector values).
        static readonly Color DefaultLine = new Color(1f, 1f, 1f);
        static readonly Color CurrentLine = new Color(1f, 0.85f, 0.2f);
        static readonly Color FailedLine = new Color(0.9f, 0.2f, 0.2f);
        static readonly Color SucceedLine = new Color(0.3f, 0.8f, 0.3f);
        static readonly Color CellColour = new Color(0.85f, 0.85f, 0.85f);

        public static void Build()
        {
            // The camera sees 7 units high (3.5 each way): a cell is then about 1.6 units wide, the scale the touch
            // play's distances are tuned to (SquareProcessor_tablette selects a piece within 0.9 and steps it by a
            // tap within 1.7, i.e. on the next cell); at the default 5 the next cell would be out of reach.
            Camera().GetComponent<UnityEngine.Camera>().orthographicSize = CameraSize;
            LogViewer();
            GameObject canvas = Canvas();

            // The board: the grid (cells and pieces are made by GridScript from the level's configuration) and the
            // pattern detector's controller. Neither reads its fields in Awake.
            GameObject gridObject = Make("Grid", null, "GridOrigin");
            GridScript grid = gridObject.AddComponent<GridScript>();
            grid.CellColor = CellColour;
            grid.RelativeCellSpacing = 0.1f;

            GameObject patternObject = Make("PatternController", null, "PatternController");
            PatternController pattern = patternObject.AddComponent<PatternController>();
            pattern.GridScript = grid;

            // Awake looks up the PatternController tag, so it comes after it.
            GameObject detectorObject = MakeInactive("SquareDetector");
            SquareDetector detector = detectorObject.AddComponent<SquareDetector>();
            detector.patternController = pattern;
            detectorObject.SetActive(true);

            // The code block: InterpreterScript's Awake loads the current level and needs everything else, so it is
            // activated last; it is made here, inactive, so the others can point to it.
            GameObject interpreterObject = MakeInactive("Interpret", null, "Interpret");
            InterpreterScript interpreter = interpreterObject.AddComponent<InterpreterScript>();

            // ---- the top band: home, level shown, errors, settings ----
            Button homeButton = At(Button("HomeButton", canvas, null), 60f, 1030f, 90f, 70f);
            At(Text("LevelLabel", canvas, "Niveau"), 190f, 1030f, 120f, 50f);
            Text selectedLevel = At(Text("SelectedLevel", canvas, "01"), 270f, 1030f, 60f, 50f);
            At(Text("ErrorsTotalLabel", canvas, "Erreurs"), 1480f, 1030f, 140f, 50f);
            Text errorsTotal = At(Text("ErrorsTotal", canvas, "0"), 1570f, 1030f, 60f, 50f);
            GameObject levelErrors = Badge("LevelErrors", canvas, 1680f, 1030f);
            levelErrors.SetActive(false);
            Button settingsButton = At(Button("SettingsButton", canvas, null), 1860f, 1030f, 90f, 70f);
            Image quartImage = At(Image("QuartImage", canvas, null), 300f, 130f, 200f, 200f);

            // ---- the home window: the level selector ----
            GameObject homeWindow = Scenes.Window("HomePopupWindow", canvas, null, 1500f, 1000f);
            At(Text("HomePopupWindowTitle", homeWindow, "Niveaux"), 960f, 980f, 600f, 60f);
            Sprite normalLevel = Sprite("NormalLevel");
            Sprite selectedLevelSprite = Sprite("SelectedLevel");
            Sprite levelClear = Sprite("LevelClear");
            Sprite levelMistake = Sprite("LevelMistake");
            Sprite selectedClearedLevel = Sprite("SelectedClearedLevel");
            Sprite selectedMistakeLevel = Sprite("SelectedMistakeLevel");

            GameObject[] menuBtns = new GameObject[Levels];
            GameObject[] caches = new GameObject[Levels];
            GameObject[] erreurs = new GameObject[Levels];
            // The buttons call the selector once it exists (the lambdas read it when pressed).
            LevelSelectorScript selector = null;
            for (int i = 0; i < Levels; i++)
            {
                int level = i;
                float x = LevelX(i), y = LevelY(i);
                Button levelButton = At(Button("Level" + (i + 1), homeWindow, () => selector.OnClick(level)), x, y, 61.2f, 61.2f);
                levelButton.GetComponent<Image>().sprite = normalLevel;
                levelButton.interactable = false;
                At(Text("Level" + (i + 1) + "Text", levelButton.gameObject, (i + 1).ToString()), x, y, 61.2f, 61.2f);
                menuBtns[i] = levelButton.gameObject;

                // The cover over a level not done yet (removed once it is); reached levels are clickable through it.
                Button cover = At(Button("Cover" + (i + 1), homeWindow, () => selector.OnClick(level)), x, y, 64f, 64f);
                cover.interactable = false;
                caches[i] = cover.gameObject;

                // The level's error badge, shown when it was done with errors.
                erreurs[i] = Badge("Errors" + (i + 1), homeWindow, x + 32f, y + 32f);
                erreurs[i].SetActive(false);
            }

            GameObject[] btnsAide = new GameObject[6];
            UnityEngine.Events.UnityAction[] aides =
            {
                () => selector.afficherAide1(), () => selector.afficherAide2(), () => selector.afficherAide3(),
                () => selector.afficherAide4(), () => selector.afficherAide5(), () => selector.afficherAide6()
            };
            // Help n sits before the first level it explains: levels 1, 5, 9, 13, 17 and 19.
            int[] helpLevels = { 0, 4, 8, 12, 16, 18 };
            for (int i = 0; i < btnsAide.Length; i++)
            {
                btnsAide[i] = At(Button("Help" + (i + 1), homeWindow, aides[i]),
                                 LevelX(helpLevels[i]) - 70f, LevelY(helpLevels[i]) - 45f, 50f, 40f).gameObject;
                btnsAide[i].SetActive(false);
            }

            Image[] images = new Image[Illustrations];
            Image[] playImages = new Image[Illustrations];
            Sprite[] gifs = new Sprite[Illustrations * FramesPerIllustration];
            for (int i = 0; i < gifs.Length; i++)
            {
                gifs[i] = Sprite("Gif" + (i / FramesPerIllustration + 1) + "-" + (i % FramesPerIllustration + 1).ToString("000"));
            }
            Sprite playIcon = Sprite("PlayIcon");
            for (int i = 0; i < Illustrations; i++)
            {
                int group = i;
                float y = LevelY(4 * i);
                Button illustration = At(Button("Illustration" + (i + 1), homeWindow, () => selector.GifStart(group)),
                                         1250f, y, 160f, 110f);
                images[i] = illustration.GetComponent<Image>();
                images[i].sprite = gifs[i * FramesPerIllustration];
                playImages[i] = At(Image("PlayIcon" + (i + 1), illustration.gameObject, playIcon), 1250f, y, 40f, 40f);
            }
            At(Button("Link", homeWindow, () => selector.OpenUrl(LinkUrl)), 760f, 100f, 200f, 50f);
            Button openSettings = At(Button("OpenSettings", homeWindow, null), 1160f, 100f, 200f, 50f);
            Button closeHome = At(Button("CloseHome", homeWindow, null), 1660f, 1000f, 60f, 60f);

            // ---- the instruction window (help), with its two ready buttons (one per player) ----
            GameObject instructionWindow = Scenes.Window("PopupInstructionWindow", canvas, null, 1300f, 850f);
            Text instructionTitle = At(Text("PopupInstructionTitle", instructionWindow), 960f, 900f, 1000f, 60f);
            Text instructionText = At(Text("PopupInstructionText", instructionWindow), 960f, 620f, 1200f, 420f);
            GameObject instructionImage = Make("PopupInstructionImage", instructionWindow);
            instructionImage.AddComponent<RectTransform>();
            instructionImage.AddComponent<RawImage>();
            At(instructionImage.transform, 960f, 300f, 500f, 220f);
            GameObject ready1 = At(Button("Ready1", instructionWindow, () => selector.rdyButton1Pressed()), 420f, 200f, 200f, 70f).gameObject;
            GameObject ready2 = At(Button("Ready2", instructionWindow, () => selector.rdyButton2Pressed()), 1500f, 200f, 200f, 70f).gameObject;
            At(Button("CloseInstructions", instructionWindow, () => selector.hidePopupInstructionWindow()), 1570f, 920f, 60f, 60f);

            // ---- the victory window (every level done, or a better score) ----
            GameObject victoryWindow = Scenes.Window("VictoirePopupWindow", canvas, null, 1000f, 600f);
            Text victoryText = At(Text("VictoirePopupWindowText", victoryWindow), 960f, 600f, 900f, 300f);
            At(Button("VictoryLink", victoryWindow, () => selector.OpenUrl(LinkUrl)), 760f, 330f, 200f, 60f);
            At(Button("CloseVictory", victoryWindow, () => selector.hidePopupVictoire()), 1160f, 330f, 200f, 60f);

            // ---- the menu window (opened when a level, or a group of four in progressive navigation, is done) ----
            GameObject menuPopup = Scenes.Window("MenuPopup", canvas, null, 900f, 500f);
            At(Text("MenuPopupText", menuPopup, "Bravo ! Continuez avec le niveau suivant ou choisissez un niveau."),
               960f, 620f, 800f, 150f);
            Button menuLevels = At(Button("MenuLevels", menuPopup, null), 760f, 380f, 240f, 60f);
            At(Button("CloseMenu", menuPopup, () => menuPopup.SetActive(false)), 1160f, 380f, 240f, 60f);

            // ---- the settings code window (a field of SettingsButtonScript the scripts never open) ----
            GameObject settingsCodeWindow = Scenes.Window("SettingsCodePopupWindow", canvas, null, 700f, 400f);
            Text settingsCodeStar = At(Text("SettingsCodeStarText", settingsCodeWindow, "*"), 960f, 600f, 400f, 60f);
            At(Button("CloseSettingsCode", settingsCodeWindow, () => settingsCodeWindow.SetActive(false)), 960f, 420f, 200f, 60f);

            homeWindow.SetActive(false);
            instructionWindow.SetActive(false);
            victoryWindow.SetActive(false);
            menuPopup.SetActive(false);
            settingsCodeWindow.SetActive(false);

            // ---- the level selector and the home button, on one object ----
            GameObject selectorObject = MakeInactive("LevelSelector");
            selector = selectorObject.AddComponent<LevelSelectorScript>();
            HomeButton home = selectorObject.AddComponent<HomeButton>();
            home.homePopupWindow = homeWindow;
            selector.popupInstructionWindow = instructionWindow;
            selector.popupInstructionTitle = instructionTitle.gameObject;
            selector.popupInstructionText = instructionText.gameObject;
            selector.popupInstructionImage = instructionImage;
            selector.popupInstructionButtons = new[] { ready1, ready2 };
            selector.selectedLevelText = selectedLevel.gameObject;
            selector.menuPopup = menuPopup;
            selector.images = images;
            selector.playImages = playImages;
            selector.gifs = gifs;
            selector.caches = caches;
            selector.erreurs = erreurs;
            selector.btnsAide = btnsAide;
            selector.homePopupWindow = homeWindow;
            selector.victoirePopupWindow = victoryWindow;
            selector.victoirePopupWindowText = victoryText.gameObject;
            selector.menuBtns = menuBtns;
            selector.levelClear = levelClear;
            selector.levelMistake = levelMistake;
            selector.normalLevel = normalLevel;
            selector.selectedLevel = selectedLevelSprite;
            selector.selectedClearedLevel = selectedClearedLevel;
            selector.selectedMistakeLevel = selectedMistakeLevel;
            selector.interpreterScript = interpreter;
            selector.nbErreursNiveau = levelErrors;
            closeHome.onClick.AddListener(home.closeHomePopupWindow);
            homeButton.onClick.AddListener(home.OnHomeButtonClick);
            menuLevels.onClick.AddListener(() =>
            {
                menuPopup.SetActive(false);
                home.OnHomeButtonClick();
            });
            selectorObject.SetActive(true);

            // ---- the settings button ----
            GameObject settingsObject = MakeInactive("Settings");
            SettingsButtonScript settings = settingsObject.AddComponent<SettingsButtonScript>();
            settings.settingsCodePopupWindow = settingsCodeWindow;
            settings.settingsCodeStarText = settingsCodeStar.gameObject;
            settingsButton.onClick.AddListener(settings.OnSettingsButtonClick);
            openSettings.onClick.AddListener(settings.openSettings);
            settingsObject.SetActive(true);

            // ---- the code block, last: its Awake loads the current level ----
            string[] files = new string[Levels];
            Sprite[] quarts = new Sprite[Levels];
            for (int i = 0; i < Levels; i++)
            {
                files[i] = (i + 1).ToString();
                quarts[i] = Sprite("Quart" + (i + 1));
            }
            interpreter.filesToLoad = files;
            interpreter.shapesToLoad = (string[])Shapes.Clone();
            interpreter.spritesQuartImages = quarts;
            interpreter.quartImages = quartImage;
            interpreter.NBNIVEAUX = Levels;
            interpreter.DefaultLineColor = DefaultLine;
            interpreter.CurrentLineColor = CurrentLine;
            interpreter.FailedLineColor = FailedLine;
            interpreter.SucceedLineColor = SucceedLine;
            interpreter.GridScript = grid;
            interpreter.SquareDetector = detector;
            interpreter.PatternController = pattern;
            interpreter.levelSelectorScript = selector;
            interpreter.nbErreurTotalText = errorsTotal;
            interpreter.nbErreursNiveau = levelErrors;
            grid.Interpreter = interpreter;
            interpreterObject.SetActive(true);
        }

        // ---- helpers ----

        /// <summary>Level i's button in the home window: a row per group of four levels, top to bottom.</summary>
        static float LevelX(int i)
        {
            return 560f + (i % 4) * 130f;
        }

        static float LevelY(int i)
        {
            return 860f - (i / 4) * 150f;
        }

        /// <summary>An error badge: an image holding a text NAME + "Text" (the scripts write the count in its first Text).</summary>
        static GameObject Badge(string name, GameObject parent, float x, float y)
        {
            Image badge = At(Image(name, parent, Sprite("ErrorBadge")), x, y, 36f, 36f);
            At(Text(name + "Text", badge.gameObject, "0"), x, y, 36f, 36f);
            return badge.gameObject;
        }
    }
}
