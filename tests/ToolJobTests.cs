/*
 * Drives whole scenes through the test host's typed commands (touch, release, wait, frames, press,
 * select, type) and checks the text Show returns, what the code logs, or the files written to the
 * host's temporary StreamingAssets and PersistentData copies. Helpers turn foot positions into
 * command scripts: Hold keeps fingers still, Moving re-places them every 5 frames, SlidingFoot
 * swings one foot, and each ends by lifting the fingers and running 2 frames. Positions are
 * written with N so the commands read the same under any culture. Some facts start a second
 * Session afterwards; it runs on the same folders, because the engine paths the host set are
 * static, and shows what the program kept.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using EngineStandIn;
using Host;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The jobs that run in a scene of their own (calibration, menu, log viewer, capture, tracking,
    /// recognition test), driven through the example host's typed commands and checked on what `show`
    /// prints or on the files the program writes.
    /// </summary>
    public class ToolJobTests
    {
        /// <summary>
        /// Up to two decimals with a point as separator, whatever the current culture: 3.2 gives
        /// "3.2", 10.0 gives "10", 1/3 gives "0.33".
        /// </summary>
        static string N(double v) => v.ToString("0.##", CultureInfo.InvariantCulture);

        /// <summary>Fingers 0.. put on the points, held still for the seconds given, then lifted.</summary>
        static string[] Hold(double seconds, params (double x, double y)[] feet)
        {
            // Each foot's finger number is its index in feet.
            var commands = feet.Select((f, i) => $"touch {i} {N(f.x)} {N(f.y)}").ToList();
            commands.Add("wait " + N(seconds));
            commands.AddRange(feet.Select((f, i) => "release " + i));
            commands.Add("frames 2");
            return commands.ToArray();
        }

        /// <summary>Fingers 0.. put on the points for the seconds given, moved to the offset given for (step, finger) every 5 frames, then lifted.</summary>
        static string[] Moving(double seconds, Func<int, int, (int dx, int dy)> offset, params (double x, double y)[] feet)
        {
            var commands = new List<string>();
            // One step per 0.1 s, each of 5 frames, so 13 s give 130 steps and 650 frames,
            // matching 50 frames a second; the offset is added to the base position each step, so
            // offsets never build up.
            for (int k = 0; k < seconds / 0.1; k++)
            {
                commands.AddRange(feet.Select((f, i) => (f, d: offset(k, i))).Select((p, i) => $"touch {i} {N(p.f.x + p.d.dx)} {N(p.f.y + p.d.dy)}"));
                commands.Add("frames 5");
            }
            commands.AddRange(feet.Select((f, i) => "release " + i));
            commands.Add("frames 2");
            return commands.ToArray();
        }

        /// <summary>
        /// Corners in order round the square, starting from (x − side/2, y − side/2).
        /// </summary>
        static (double, double)[] SquareAround(double x, double y, double side) => new[]
        {
            (x - side / 2, y - side / 2), (x + side / 2, y - side / 2), (x + side / 2, y + side / 2), (x - side / 2, y + side / 2)
        };

        /// <summary>The player preferences the program saved, read from the persistent copy.</summary>
        static Dictionary<string, string> Prefs(TestHost h)
        {
            string file = Path.Combine(h.PersistentData, "PlayerPrefs.txt");
            // Only lines of exactly three tab-separated fields count; fields 2 and 3 are
            // URI-unescaped into key and value, and a repeated key would make ToDictionary throw.
            return File.ReadAllLines(file).Select(l => l.Split('\t')).Where(p => p.Length == 3)
                       .ToDictionary(p => Uri.UnescapeDataString(p[1]), p => Uri.UnescapeDataString(p[2]));
        }

        /// <summary>Collects what the code logs while the commands run (Unity's own log event).</summary>
        static List<string> Logged(Action run)
        {
            var messages = new List<string>();
            UnityEngine.Application.LogCallback listen = (message, stack, type) => messages.Add(message);
            UnityEngine.Application.logMessageReceived += listen;
            // Removing the listener in finally keeps a failing run from leaving it on the static
            // event, collecting later messages.
            try { run(); }
            finally { UnityEngine.Application.logMessageReceived -= listen; }
            return messages;
        }

        // ---------------------------------------------------------------- 1 calibration then check

        [Fact]
        public void Calibration_FourCornersSaveTheSidesThenASquareAtTheCentreLeadsToTheMenu()
        {
            var h = new TestHost("calibration");
            string screen = h.Run("frames 2");
            double[] sides = { 100, 100, 100, 120 };
            foreach (double side in sides)
            {
                // Each target box is read from the screen, and a square of the next side is held
                // on its centre for 3.2 s.
                Match box = Regex.Match(screen, @"calibration target \((\d+), (\d+)\)-\((\d+), (\d+)\)");
                Assert.True(box.Success, screen);
                double cx = (int.Parse(box.Groups[1].Value) + int.Parse(box.Groups[3].Value)) / 2.0;
                double cy = (int.Parse(box.Groups[2].Value) + int.Parse(box.Groups[4].Value)) / 2.0;
                screen = h.Run(Hold(3.2, SquareAround(cx, cy, side)));
            }
            using (var saved = JsonDocument.Parse(File.ReadAllText(Path.Combine(h.StreamingAssets, "calibration.json"))))
            {
                // Sides 100, 100, 100, 120 give minimum 100, maximum 120 and precision 20, here
                // equal to 120 − 100.
                JsonElement entry = saved.RootElement.GetProperty("1920x1080");
                Assert.Equal(100, entry.GetProperty("Minimum").GetDouble(), 3);
                Assert.Equal(120, entry.GetProperty("Maximum").GetDouble(), 3);
                Assert.Equal(20, entry.GetProperty("Precision").GetDouble(), 3);
            }
            // (960, 540) is the middle of 1920x1080.
            Assert.Contains("calibration check centre (960, 540)", screen);
            string checkText = Regex.Match(screen, "text IndicationText .*").Value;
            Assert.Contains("Calibration terminée", checkText);
            // A square of 110, between minimum and maximum, held 1.5 s keeps the calibration
            // scene; held 3.2 s it opens the menu.
            Assert.StartsWith("scene calibration", h.Run(Hold(1.5, SquareAround(960, 540, 110))));
            Assert.StartsWith("scene menu", h.Run(Hold(3.2, SquareAround(960, 540, 110))));

            // The program started again on the same files: already calibrated, straight to the check.
            var again = new Session("calibration");
            again.Execute("frames 2");
            screen = again.Show();
            Assert.Contains(checkText, screen);
            Assert.Contains("calibration check centre", screen);
            Assert.DoesNotContain("calibration target", screen);
        }

        // ---------------------------------------------------------------- 2 menu

        [Fact]
        public void Menu_SettingsWindowsClearScoresAndPlay()
        {
            // niveauCourant and reussiteParNiveau0 are stored beforehand so the score deletion
            // below has keys to remove.
            var h = new TestHost("menu", ("niveauCourant", "3"), ("reussiteParNiveau0", "1"));
            string screen = h.Run("frames 2", "select InteractionTypeDropdown 1", "select NavigationTypeDropdown 1",
                                  "select AideVisuelleCodeTypeDropdown 0", "select GameModeDropdown 2", "type SessionIdInputField s42");
            Assert.Contains("rawimage Image: texture clavier", screen);
            Assert.Contains("rawimage Image: texture tactile", h.Run("select InteractionTypeDropdown 2"));
            // Back to option 1, so the saved interaction_type is that option's text.
            h.Run("select InteractionTypeDropdown 1");
            var prefs = Prefs(h);
            // Preferences hold each option's display text, not its index.
            Assert.Equal("Ordinateur - clavier-souris", prefs["interaction_type"]);
            Assert.Equal("Accès à tous les niveaux", prefs["navigation_type"]);
            Assert.Equal("Facile", prefs["aide_visuelle_code"]);
            Assert.Equal("Correction", prefs["game_mode"]);
            Assert.Equal("s42", prefs["sessionId"]);

            // Each window appears on its opening button and goes on its closing one; the last pair
            // confirms the score deletion.
            foreach (var (open, close, window) in new[]
                     {
                         ("AideButton", "FermerAideButton", "AidePopup"), ("AProposButton", "FermerAProposButton", "AProposPopup"),
                         ("QuitterButton", "AnnulerQuitterButton", "QuitterAppPopup"),
                         ("SupprScoresButton", "AnnulerSupprScoresButton", "SupprScoresPopup"),
                         ("SupprScoresButton", "ConfirmerSupprScoresButton", "SupprScoresPopup")
                     })
            {
                Assert.Contains("window " + window, h.Run("press " + open));
                Assert.DoesNotContain("window " + window, h.Run("press " + close));
            }
            // Confirming removed both score keys but kept sessionId.
            prefs = Prefs(h);
            Assert.False(prefs.ContainsKey("niveauCourant"));
            Assert.False(prefs.ContainsKey("reussiteParNiveau0"));
            Assert.Equal("s42", prefs["sessionId"]);

            Assert.StartsWith("scene grid", h.Run("press PlayButton", "frames 2"));
        }

        // ---------------------------------------------------------------- 12 log viewer

        [Fact]
        public void LogViewer_ShowsWhatTheCodeLogsInEachScene()
        {
            var h = new TestHost("menu");
            // The entry count shown at start is read first; selecting a navigation type logs
            // exactly one more, that option's text.
            int before = int.Parse(Regex.Match(h.Run("frames 2"), @"logviewer Reporter shown (\d+)").Groups[1].Value);
            Assert.Contains($"logviewer Reporter shown {before + 1} last \"Accès à tous les niveaux\"",
                            h.Run("select NavigationTypeDropdown 1"));

            h = new TestHost("test");
            // The test scene starts with none, and LancerTest adds two, the last giving the number
            // of shapes found.
            Assert.Contains("logviewer Reporter shown 0", h.Run("frames 2"));
            Assert.Matches("logviewer Reporter shown 2 last \"Nb de forme trouve = \\d+\"", h.Run("press LancerTest"));
        }

        // ---------------------------------------------------------------- 13 capture

        /// <summary>The seven spots of the capture, in order, on a 1920x1080 screen.</summary>
        static readonly (double x, double y)[] Spots = { (960, 540), (1440, 540), (1790, 130), (130, 130), (480, 540), (130, 950), (1790, 950) };

        /// <summary>A three-foot piece with a right angle (sides 80 and 60 by default) whose feet's centre is at the spot.</summary>
        static (double, double)[] Piece((double x, double y) at, double width = 80, double height = 60) => new[]
        {
            (at.x - width / 3, at.y - height / 3), (at.x + 2 * width / 3, at.y - height / 3), (at.x - width / 3, at.y + 2 * height / 3)
        };

        /// <summary>The shape file's number, and its feet checked against the piece's feet around (0, 0) to within 1 px.</summary>
        static void AssertSavedFeet(string file, int numero, (double, double)[] expected)
        {
            using (var saved = JsonDocument.Parse(File.ReadAllText(file)))
            {
                JsonElement root = saved.RootElement;
                Assert.Equal("1920x1080", root.GetProperty("resolution").GetString());
                Assert.Equal(numero, root.GetProperty("numero").GetInt32());
                // pied is the number of feet.
                Assert.Equal(expected.Length, root.GetProperty("pied").GetInt32());
                var feet = root.GetProperty("sommets").EnumerateArray()
                               .Select(s => (x: s.GetProperty("x").GetDouble(), y: s.GetProperty("y").GetDouble())).ToArray();
                // Feet are compared in order, each coordinate within 1 px.
                for (int i = 0; i < expected.Length; i++)
                {
                    Assert.Equal(expected[i].Item1, feet[i].x, 1.0);
                    Assert.Equal(expected[i].Item2, feet[i].y, 1.0);
                }
            }
        }

        /// <summary>
        /// Under the French locale the game is written for: a still piece, saved and read back by the
        /// tracking screen; then after Recommencer a piece with one shaky foot is saved with its own
        /// feet.
        /// </summary>
        [Fact]
        public void Capture_SevenStillSpotsGiveTheShapeSavedToItsFileWithADialogThenRecommencerTakesAnotherPiece()
        {
            // fr-FR writes decimals with a comma; the culture is put back in finally so later
            // tests keep theirs.
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
            try
            {
                var h = new TestHost("capture");
                string screen = h.Run("frames 2");
                // Enregistrer starts disabled, before any capture.
                Assert.Matches(@"button Enregistrer \(.*\) sprite Enregistrer disabled", screen);
                foreach (var spot in Spots)
                {
                    screen = h.Run(Hold(10.2, Piece(spot)));
                }
                // After all seven spots, Informations reports 7, Enregistrer loses its disabled
                // mark and the capture texture has painted pixels.
                Assert.Contains("text Informations (910, 440): \"forme :7 prec (4)\"", screen);
                Assert.Matches(@"button Enregistrer \(.*\) sprite Enregistrer\r?\n", screen);
                Assert.Matches(@"rawimage Capture: texture \(unnamed\) \(1920x1080\) painted [1-9]", screen);
                Assert.Contains("\"Precision suffisante.\"", h.Run("press Ajuster"));

                // Dropdown index 3 saves shape number 4 as forme_4.json; index 4 later gives 5.
                screen = h.Run("select ChoixObjet 3", "press Enregistrer");
                string file = Path.Combine(h.StreamingAssets, "forme", "forme_4.json");
                Assert.Contains("dialog \"Enregistrement terminé\": \"Le fichier \\n" + file, screen);
                // Feet are saved about their centre: Piece((0, 0)) is about (−26.67, −20), (53.33,
                // −20), (−26.67, 40), whose x offsets −w/3, 2w/3, −w/3 sum to 0, and likewise y.
                AssertSavedFeet(file, 4, Piece((0, 0)));

                // Recommencer, then a piece whose foot 0 jumps 12 px and back: less steady than the
                // tolerance the first shape was given.
                Assert.Contains("painted 0", h.Run("press HFTDialogOK", "press Recommencer"));
                foreach (var spot in Spots)
                {
                    // 12·(k % 2) puts foot 0 12 px right on odd steps and back on even ones; this
                    // piece is 100 by 70.
                    h.Run(Moving(13, (k, i) => (i == 0 ? 12 * (k % 2) : 0, 0), Piece(spot, 100, 70)));
                }
                h.Run("select ChoixObjet 4", "press Enregistrer");
                // The second shape is still saved with its unshaken feet, within 1 px.
                AssertSavedFeet(Path.Combine(h.StreamingAssets, "forme", "forme_5.json"), 5, Piece((0, 0), 100, 70));

                // A tracking session on the same folders names an 80 by 60 piece as shape 4, the
                // first one saved, while its touches are still down.
                var tracking = new Session("tracking");
                foreach (var (foot, i) in Piece((800, 500)).Select((f, i) => (f, i)))
                {
                    tracking.Execute($"touch {i} {N(foot.Item1)} {N(foot.Item2)}");
                }
                tracking.Execute("frames 2");
                Assert.Contains(": \"Obj 4 pt:3 ", tracking.Show());
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        /// <summary>A piece trembling by 1 px at its model's own heading: its seven copies are all found.</summary>
        [Fact]
        public void Capture_APieceTremblingBy1PxIsFoundAtAllSevenSpots()
        {
            var h = new TestHost("capture");
            h.Run("frames 2");
            // Seed 1 makes the tremor repeat on every run; Next(2) gives 0 or 1 px per axis per
            // step.
            var tremor = new Random(1);
            string screen = "";
            foreach (var spot in Spots)
            {
                screen = h.Run(Moving(13, (k, i) => (tremor.Next(2), tremor.Next(2)), Piece(spot)));
            }
            Assert.Contains("text Informations (910, 440): \"forme :7 prec (", screen);

            // Avancer once all seven are done starts a new capture at the first spot.
            Assert.Contains("text Centre (960, 540): \"ici\"", h.Run("press Avancer"));
        }

        /// <summary>The piece at the spot, foot 0 sliding 60 px back and forth along x alone for 520 samples, then lifted.</summary>
        static string[] SlidingFoot((double x, double y) spot)
        {
            var feet = Piece(spot);
            var commands = feet.Select((f, i) => $"touch {i} {N(f.Item1)} {N(f.Item2)}").ToList();
            // 260 rounds of two positions with 2 frames each give 520 samples over 1040 frames,
            // foot 0 switching between its spot and 60 px right.
            for (int k = 0; k < 260; k++)
            {
                commands.Add($"touch 0 {N(feet[0].Item1 + 60)} {N(feet[0].Item2)}");
                commands.Add("frames 2");
                commands.Add($"touch 0 {N(feet[0].Item1)} {N(feet[0].Item2)}");
                commands.Add("frames 2");
            }
            commands.AddRange(new[] { "release 0", "release 1", "release 2", "frames 2" });
            return commands.ToArray();
        }

        /// <summary>The first spot is judged too: when it drifts, it is taken again, not skipped.</summary>
        [Fact]
        public void Capture_TheFirstSpotWithDriftIsTakenAgain()
        {
            var h = new TestHost("capture");
            h.Run("frames 2");
            string screen = h.Run(SlidingFoot(Spots[0]));
            // The drift message shows, and the first spot, the centre, is asked for again.
            Assert.Contains("Dérive trop importante !!", screen);
            Assert.Contains("text Centre (960, 540): \"ici\"", screen);
        }

        /// <summary>The sample shape the TestJson button writes is read back by TestLecture.</summary>
        [Fact]
        public void Capture_TheShapeWrittenByTheTestButtonIsReadBack()
        {
            var h = new TestHost("capture");
            h.Run("frames 2");
            Assert.Contains("dialog \"Enregistrement terminé\"", h.Run("press TestJson"));
            // Only messages logged during TestLecture are caught: a header, the vertex count and
            // the three vertices in order.
            var logged = Logged(() => h.Run("press TestLecture"));
            Assert.Equal(new[] { "precision 0.01, numero 1, resolution 1920x1080", "Nb sommet 3", "x0, y=0", "x6, y=0", "x0, y=8" }, logged);
        }

        // ---------------------------------------------------------------- 14 tracking

        /// <summary>The rotation in shape 1's label, taken between -180 and 180 degrees.</summary>
        static double Rotation(string screen)
        {
            double rotation = double.Parse(Regex.Match(screen, "\"Obj 1 pt:3 ([^\"]+)\"").Groups[1].Value, CultureInfo.InvariantCulture);
            // Adding 540 keeps the left side of % non-negative for labels from −540 up, as C#'s %
            // keeps that side's sign: 359.5 gives 899.5 % 360 − 180 = −0.5, and 60 stays 60.
            return (rotation + 540) % 360 - 180;
        }

        /// <summary>Shipped shape 1 at its model's heading with foot 1 a pixel off, then turned by 60 degrees.</summary>
        [Fact]
        public void Tracking_LabelsAShippedShapeAndTheLoosePoints()
        {
            var h = new TestHost("tracking");
            (double x, double y)[] model;
            using (var file = JsonDocument.Parse(File.ReadAllText(Path.Combine(h.StreamingAssets, "forme", "forme_1.json"))))
            {
                model = file.RootElement.GetProperty("sommets").EnumerateArray()
                            .Select(s => (s.GetProperty("x").GetDouble(), s.GetProperty("y").GetDouble())).ToArray();
            }
            // Foot 1's y is one less than the model's, so the touches are not an exact copy.
            model[1].y -= 1;
            double cx = model.Average(p => p.x), cy = model.Average(p => p.y);
            var commands = model.Select((p, i) => $"touch {i} {N(p.x + 500)} {N(p.y + 500)}").ToList();
            // Two loose touches, whose label sits at their midpoint (1500, 850).
            commands.AddRange(new[] { "touch 9 1500 900", "touch 8 1500 800", "frames 2" });
            string screen = h.Run(commands.ToArray());
            // {0:0} rounds the expected centre to whole pixels.
            Assert.Contains(string.Format(CultureInfo.InvariantCulture, "text label1 ({0:0}, {1:0}): \"Obj 1 pt:{2} ", cx + 500, cy + 500, model.Length), screen);
            Assert.InRange(Rotation(screen), -1, 1);
            Assert.Contains("text label2 (1500, 850): \"inc 2pts\"", screen);

            // Turning the feet 60 degrees about their centre under the same finger numbers keeps
            // the shape followed, its label reading about 60; lifting the loose fingers removes
            // their label.
            double angle = Math.PI / 3;
            commands = model.Select((p, i) => $"touch {i} {N(500 + cx + (p.x - cx) * Math.Cos(angle) - (p.y - cy) * Math.Sin(angle))} "
                                              + N(500 + cy + (p.x - cx) * Math.Sin(angle) + (p.y - cy) * Math.Cos(angle))).ToList();
            commands.AddRange(new[] { "release 9", "release 8", "frames 2" });
            screen = h.Run(commands.ToArray());
            Assert.InRange(Rotation(screen), 59, 61);
            Assert.DoesNotContain("inc ", screen);
            Assert.StartsWith("scene menu", h.Run("press Quit", "frames 1"));
        }

        // ---------------------------------------------------------------- 15 recognition test

        [Fact]
        public void RecognitionTest_LogsTheShapesFoundAndTheTimeOfAThousandDetections()
        {
            var h = new TestHost("test");
            h.Run("frames 2");
            // The sample cloud holds three 6-8-10 triangles: (0,0)(6,0)(0,8), (0,0)(6,0)(6,-8) and (6,0)(12,0)(6,-8).
            Assert.Equal(new[] { "Ok", "Nb de forme trouve = 3" }, Logged(() => h.Run("press LancerTest")));
            // TestRepetition logs one count per detection, 1000 in all, then a timing line.
            var logged = Logged(() => h.Run("press TestRepetition"));
            Assert.Equal(1001, logged.Count);
            Assert.All(logged.Take(1000), m => Assert.Matches("^Nb de forme trouve = \\d+$", m));
            Assert.StartsWith("temps execution = ", logged[1000]);
            // Quit here stops the session.
            h.Session.Execute("press Quit");
            Assert.True(h.Session.Stopped);
        }
    }
}
