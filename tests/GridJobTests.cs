using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using EngineStandIn;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The jobs of the grid scene: each
    /// starts at the menu, chooses there as a player does, plays through the host's typed input and
    /// reads back what `show` prints, trace.xml (StreamingAssets copy) or PlayerPrefs.txt (persistent copy).
    /// </summary>
    public class GridJobTests
    {
        // Menu dropdown options (GameModeManager's dictionaries, in order).
        private const int Tangibles = 0, ClavierSouris = 1, Tactile = 2;
        private const int Progressif = 0, Libre = 1;
        private const int ErreursPermises = 0, PasAPas = 1, Correction = 2, ModeLibre = 3;

        // Level loading.
        [Fact]
        public void LevelOneLoadsItsScriptGridAndPiece()
        {
            var h = Play(ClavierSouris);
            var screen = h.Run("frames 2", "show");

            var lines = File.ReadAllText(Path.Combine(h.StreamingAssets, "1.tsc")).Split('\n');
            for (var i = 0; i < lines.Length; i++)
                Assert.Matches($"^code {i + 1} default .*: " + Regex.Escape("\"" + lines[i] + "\"") + "$", Line(screen, $"code {i + 1} "));
            Assert.Contains("grid columns 5 lines 4", screen);
            Assert.Contains("piece 1 cell (0, 1) heading 0", screen);
            Assert.Matches("<type>Debut niveau 0</type>.*<comment>.*1\\(4\\)</comment>", Trace(h));
        }

        // Keyboard and mouse: right moves turn their line green; the last one stores the score and loads the next level.
        [Fact]
        public void KeyboardRightMovesTurnLinesGreenAndFinishingStoresScoreAndLoadsNextLevel()
        {
            var h = Play(ClavierSouris);
            var screen = h.Run(Select(PiecePixel(h.Run(), 1)).Concat(new[] { "key UpArrow", "frames 3", "show" }).ToArray());
            Assert.StartsWith("code 1 succeed", Line(screen, "code 1 "));
            Assert.StartsWith("code 2 default", Line(screen, "code 2 "));
            Assert.Contains("piece 1 cell (1, 1) heading 0", screen);

            // The rest of level 1: forward 2, turn left (two 45° steps), forward 1.
            screen = h.Run("key UpArrow", "frames 3", "key UpArrow", "frames 3", "key LeftArrow", "frames 3",
                           "key LeftArrow", "frames 3", "key UpArrow", "frames 3", "wait 5", "show");
            Assert.Contains("text SelectedLevel (270, 1030): \"02\"", screen);
            Assert.Contains("\"" + File.ReadAllText(Path.Combine(h.StreamingAssets, "2.tsc")).Split('\n')[0] + "\"", Line(screen, "code 1 "));
            var prefs = File.ReadAllText(Path.Combine(h.PersistentData, "PlayerPrefs.txt"));
            Assert.Contains("reussiteParNiveau0\t1", prefs);
            Assert.Contains("nbErreurParNiveau0\t0", prefs);
            Assert.Contains("niveauCourant\t1", prefs);
        }

        // Keyboard and mouse: a wrong move counts an error, turns the line red and is undone.
        [Fact]
        public void KeyboardWrongMoveCountsErrorTurnsLineRedAndIsUndone()
        {
            var h = Play(ClavierSouris);
            var screen = h.Run(Select(PiecePixel(h.Run(), 1)).Concat(new[] { "key LeftArrow", "frames 3", "show" }).ToArray());
            Assert.StartsWith("code 1 failed", Line(screen, "code 1 "));
            Assert.Contains("text LevelErrorsText (1680, 1030): \"1\"", screen);
            Assert.Contains("piece 1 cell (0, 1) heading 45", screen);

            screen = h.Run("wait 3", "show");
            Assert.Contains("piece 1 cell (0, 1) heading 0", screen);
            Assert.Contains("<type>Erreur</type>", Trace(h));
        }

        // Touch play: tap the piece, tap ahead of it (it steps), twist two fingers (it turns).
        [Fact]
        public void TouchTapStepsThePieceAndTwoFingerTwistTurnsIt()
        {
            var h = Play(Tactile);
            var (x, y) = PiecePixel(h.Run(), 1);
            // Ahead: 150 px to the right (heading 0), beyond the selection distance, within the pick radius.
            var screen = h.Run($"touch 0 {x} {y}", "frames 1", "release 0", "frames 3",
                               $"touch 0 {x + 150} {y}", "frames 1", "release 0", "frames 3", "show");
            Assert.Contains("piece 1 cell (1, 1) heading 0", screen);
            Assert.StartsWith("code 1 succeed", Line(screen, "code 1 "));

            // Two fingers far from the piece, turned a quarter turn.
            screen = h.Run("touch 0 1500 800", "touch 1 1500 1000", "frames 2",
                           "touch 0 1400 900", "touch 1 1600 900", "frames 2", "release 0", "release 1", "frames 3", "show");
            Assert.Matches("piece 1 cell \\(1, 1\\) heading (45|315) ", screen);
        }

        // Calibrated table: a four-foot square set on the cell ahead of a piece moves it.
        [Fact]
        public void CalibratedTableSquareOnCellAheadMovesThePiece()
        {
            var h = Play(ClavierSouris, before: _ =>
                CalibrationManager.SaveConfiguration(new CalibrationConfiguration(50f, 80f, 30f)));
            var screen = h.Run();
            screen = h.Run(SquareAhead(screen).Append("frames 5").ToArray());
            Assert.Contains("piece 1 cell (1, 1) heading 0", screen);
            Assert.StartsWith("code 1 succeed", Line(screen, "code 1 "));
        }

        // Tangible pieces: the level loads, the licence refuses the detector, no piece is detected.
        [Fact]
        public void TangiblePiecesLoadTheLevelButDetectNoPiece()
        {
            var h = Play(Tangibles);
            var screen = h.Run();
            Assert.Contains("piece 1 cell (0, 1) heading 0", screen);
            screen = h.Run(SquareAhead(screen).Append("frames 10").ToArray());
            Assert.Contains("piece 1 cell (0, 1) heading 0", screen);
            Assert.StartsWith("code 1 default", Line(screen, "code 1 "));
        }

        // The game mode chosen in the menu is played; Correction performs the first instruction itself.
        [Fact]
        public void CorrectionChosenInMenuPlaysTheFirstInstructionItself()
        {
            var h = Play(ClavierSouris, mode: Correction);
            var screen = h.Run("wait 1", "show");
            Assert.StartsWith("code 1 succeed", Line(screen, "code 1 "));
            Assert.DoesNotContain("piece 1 cell (0, 1)", screen);
            Assert.Contains("Jeu en mode Automatic", Trace(h));
        }

        // Pas à pas rewinds every move since the restart; Libre checks no move.
        [Fact]
        public void StepByStepRewindsEveryMoveAndFreeModeChecksNone()
        {
            var h = Play(ClavierSouris, mode: PasAPas);
            var screen = h.Run(Select(PiecePixel(h.Run(), 1)).Concat(new[] { "key UpArrow", "frames 3", "key LeftArrow", "frames 3", "show" }).ToArray());
            Assert.StartsWith("code 1 succeed", Line(screen, "code 1 "));
            Assert.Contains("text LevelErrorsText (1680, 1030): \"1\"", screen);
            screen = h.Run("wait 3", "show");
            Assert.Contains("piece 1 cell (0, 1) heading 0", screen);

            h = Play(ClavierSouris, mode: ModeLibre);
            screen = h.Run(Select(PiecePixel(h.Run(), 1)).Concat(new[] { "key LeftArrow", "frames 3", "wait 3", "show" }).ToArray());
            Assert.Contains("piece 1 cell (0, 1) heading 45", screen);
            Assert.StartsWith("code 1 default", Line(screen, "code 1 "));
            Assert.DoesNotContain("LevelErrorsText", screen);
        }

        // Level selector: the help opens on level 1's first visit and both ready buttons close it;
        // free navigation reaches any level.
        [Fact]
        public void LevelSelectorHelpClosesWithBothReadyButtonsAndFreeNavigationReachesAnyLevel()
        {
            var h = Play(ClavierSouris, navigation: Libre, closeHelp: false);
            Assert.Contains("window PopupInstructionWindow", h.Run());
            Assert.Contains("window PopupInstructionWindow", h.Run("press Ready1"));
            Assert.DoesNotContain("window PopupInstructionWindow", h.Run("press Ready2"));

            var screen = h.Run("press HomeButton", "press Level20", "frames 2", "show");
            Assert.DoesNotContain("window HomePopupWindow", screen);
            Assert.Contains("text SelectedLevel (270, 1030): \"20\"", screen);
            Assert.Contains("\"" + File.ReadAllText(Path.Combine(h.StreamingAssets, "20.tsc")).Split('\n')[0] + "\"", Line(screen, "code 1 "));
            Assert.Contains("piece 3 cell (4, 0) heading 90", screen);
        }

        // A help seen on a level done stays reachable by its help button after a restart.
        [Fact]
        public void HelpButtonOfADoneLevelStaysReachableAfterARestart()
        {
            var h = Play(ClavierSouris, before: _ =>
            {
                for (var i = 0; i <= 4; i++)
                    UnityEngine.PlayerPrefs.SetInt("reussiteParNiveau" + i, 1);
            });
            var screen = h.Run("press HomeButton");
            Assert.Contains("button Help2 ", screen);
            Assert.DoesNotContain("button Help3 ", screen);
        }

        // Home and settings buttons.
        [Fact]
        public void HomeWindowOpensAndClosesAndSettingsEndsSessionAndGoesToMenu()
        {
            var h = Play(ClavierSouris, session: "S42");
            Assert.Contains("window HomePopupWindow", h.Run("press HomeButton"));
            Assert.DoesNotContain("window HomePopupWindow", h.Run("press CloseHome"));

            var screen = h.Run("press SettingsButton", "frames 2", "show");
            Assert.StartsWith("scene menu", screen);
            Assert.Contains("<type>Fin Session S42</type>", Trace(h));
        }

        // Trace: the events are appended to trace.xml, after what it held.
        [Fact]
        public void TraceAppendsTheGameEvents()
        {
            var h = Play(ClavierSouris, before: t => File.WriteAllText(Path.Combine(t.StreamingAssets, "trace.xml"), "<event>earlier</event>\r\n"));
            h.Run(Select(PiecePixel(h.Run(), 1)).Concat(new[] { "key UpArrow", "frames 3", "key LeftArrow", "frames 3" }).ToArray());
            var types = Regex.Matches(Trace(h), "<type>([^<]*)</type>").Select(m => m.Groups[1].Value).ToList();
            Assert.StartsWith("<event>earlier</event>", Trace(h));
            Assert.Equal(new[] { "Debut Session ", "Debut niveau 0", "Instruction reussie", "Erreur" }, types);
        }

        // Every level done, a replay with more errors reports no improvement.
        [Fact]
        public void ReplayWithMoreErrorsReportsNoImprovement()
        {
            var h = Play(ClavierSouris, before: _ =>
            {
                for (var i = 0; i < 20; i++)
                {
                    UnityEngine.PlayerPrefs.SetInt("reussiteParNiveau" + i, 1);
                    UnityEngine.PlayerPrefs.SetInt("nbErreurParNiveau" + i, 0);
                }
            }, closeHelp: false);
            var piece = PiecePixel(h.Run(), 1);
            // One wrong move (rewound), then level 1 played right to its end.
            h.Run(Select(piece).Concat(new[] { "key LeftArrow", "frames 3", "wait 3" }).Concat(Select(piece))
                  .Concat(new[] { "key UpArrow", "frames 3", "key UpArrow", "frames 3", "key UpArrow", "frames 3",
                                  "key LeftArrow", "frames 3", "key LeftArrow", "frames 3", "key UpArrow", "frames 3", "wait 5" }).ToArray());
            var selector = Behaviour<LevelSelectorScript>();
            // The improvement path (scoreAmeliore) was not taken: its one-time victory window is still unused.
            Assert.True(selector.showVictoryPopup);
            Assert.Contains("<type>Fin niveau 0</type>", Trace(h));
            // The stored best count stays.
            Assert.Contains("nbErreurParNiveau0\t0", File.ReadAllText(Path.Combine(h.PersistentData, "PlayerPrefs.txt")));
        }

        // The last level passed while the first is not done leads to the first.
        [Fact]
        public void LastLevelPassedLeadsBackToTheFirst()
        {
            var h = Play(ClavierSouris, navigation: Libre, mode: Correction);
            h.Run("press HomeButton", "press Level20", "wait 12");
            Assert.Matches("<type>Fin niveau 19</type>.*\r\n<event><type>Debut niveau 0</type>", Trace(h));
        }

        // Two seconds after a move, the occupied cell shows the faded colour.
        [Fact]
        public void CellTwoSecondsAfterAMoveShowsTheFadedColour()
        {
            var h = Play(ClavierSouris);
            h.Run(Select(PiecePixel(h.Run(), 1)).Concat(new[] { "key UpArrow", "frames 3", "wait 2" }).ToArray());
            var piece = Behaviour<TangibleObjectScript>();
            var colour = piece.OccupiedCell.GetComponent<UnityEngine.SpriteRenderer>().color;
            Assert.Equal(0.5f, colour.a, 2);
        }

        // ---- helpers ----

        /// <summary>
        /// Starts at the menu and chooses there as a player does, types the session id, then plays:
        /// the grid's level 1.
        /// </summary>
        private static TestHost Play(int interaction, int navigation = Progressif, int mode = ErreursPermises,
                                     string session = null, Action<TestHost> before = null, bool closeHelp = true)
        {
            var h = new TestHost("menu");
            h.Run("frames 2");
            h.Run("select InteractionTypeDropdown " + interaction, "select NavigationTypeDropdown " + navigation,
                  "select GameModeDropdown " + mode);
            if (session != null)
                h.Run("type SessionIdInputField " + session);
            before?.Invoke(h);
            var screen = h.Run("press PlayButton", "frames 5");
            Assert.StartsWith("scene grid", screen);
            if (closeHelp && screen.Contains("window PopupInstructionWindow"))
                h.Run("press Ready1", "press Ready2");
            return h;
        }

        /// <summary>A four-foot square of 60 px held on the cell ahead of piece 1 (facing +x).</summary>
        private static string[] SquareAhead(string screen)
        {
            var (x, y) = PiecePixel(screen, 1);
            var ahead = x + Pitch(screen);
            return new[] { $"touch 0 {ahead - 30} {y - 30}", $"touch 1 {ahead + 30} {y - 30}",
                           $"touch 2 {ahead + 30} {y + 30}", $"touch 3 {ahead - 30} {y + 30}" };
        }

        /// <summary>A click on the piece (it is selected).</summary>
        private static string[] Select((int x, int y) piece) => new[] { $"click {piece.x} {piece.y}", "frames 2" };

        private static string Line(string screen, string prefix) =>
            screen.Split('\n').Select(l => l.TrimEnd('\r')).FirstOrDefault(l => l.StartsWith(prefix));

        private static (int x, int y) PiecePixel(string screen, int number)
        {
            var m = Regex.Match(screen, $"piece {number} cell .* pixel \\((-?\\d+), (-?\\d+)\\)");
            Assert.True(m.Success, "no piece " + number + " shown");
            return (int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value));
        }

        private static int Pitch(string screen)
        {
            var m = Regex.Match(screen, "pitch \\(([\\d.]+),");
            return (int)Math.Round(float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture));
        }

        private static string Trace(TestHost h)
        {
            var file = Path.Combine(h.StreamingAssets, "trace.xml");
            return File.Exists(file) ? File.ReadAllText(file) : "";
        }

        private static T Behaviour<T>() where T : UnityEngine.Component =>
            Engine.AllObjects.Where(o => o != null).Select(o => o.GetComponent<T>()).First(c => c != null);
    }
}
