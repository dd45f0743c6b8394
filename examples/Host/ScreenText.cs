// Part of the example host (it plays the engine's part, and draws nothing): the screen printed as plain
// lines for `show`, so that a tester knows what is shown and where to click or touch.
// Line formats (one item a line, pixels are screen pixels, origin bottom left):
//   scene NAME time T frame-size WxH
//   text NAME (X, Y): "TEXT"                      a UI Text (empty ones left out)
//   textmesh NAME (X, Y): "TEXT"                  a TextMesh that is not a code line (empty ones left out)
//   code N COLOURNAME #RRGGBB (X, Y): "TEXT"      the code lines, N from 1, in the order InterpreterScript indexes them
//   window NAME [controls: A, B]                  an open window and the controls in it
//   button NAME (X, Y) [sprite S] [disabled]
//   dropdown NAME (X, Y) = I "OPTION" [options: "A" | "B"] [disabled]
//   input NAME (X, Y) = "TEXT"
//   image NAME: sprite S [fill F] [colour #RRGGBB]
//   rawimage NAME: texture T (WxH) [painted N]     N: pixels drawn on a texture bigger than 1x1
//   piece N cell (C, L) heading H pixel (X, Y)
//   grid columns C lines L first-cell (X, Y) pitch (DX, DY) cell-size S
//   calibration target (X0, Y0)-(X1, Y1) | calibration check centre (X, Y) | calibration fill F
//   dialog "TITLE": "MESSAGE"
//   logviewer NAME shown N last "MESSAGE"
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using EngineStandIn;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class ScreenText
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public static string Describe()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format(Inv, "scene {0} time {1:0.00} frame-size {2}x{3}",
                                        Engine.CurrentScene, Time.time, Screen.width, Screen.height));
            List<GameObject> objects = Engine.AllObjects.Where(o => o != null && o.activeInHierarchy).ToList();

            Texts(sb, objects);
            CodeLines(sb);
            Windows(sb, objects);
            Controls(sb, objects);
            Images(sb, objects);
            Pieces(sb);
            Grid(sb);
            Calibration(sb);
            LogViewer(sb);
            return sb.ToString();
        }

        // ---- texts ----

        static void Texts(StringBuilder sb, List<GameObject> objects)
        {
            foreach (GameObject o in objects)
            {
                Text text = o.GetComponent<Text>();
                if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
                {
                    sb.AppendLine("text " + o.name + " " + UiPixel(o) + ": " + Quote(text.text));
                }
                TextMesh mesh = o.GetComponent<TextMesh>();
                if (mesh != null && o.tag != "CODE" && !string.IsNullOrEmpty(mesh.text))
                {
                    sb.AppendLine("textmesh " + o.name + " " + WorldPixel(o.transform.position) + ": " + Quote(mesh.text));
                }
            }
        }

        static void CodeLines(StringBuilder sb)
        {
            GameObject[] lines = GameObject.FindGameObjectsWithTag("CODE");
            InterpreterScript interpreter = UnityEngine.Object.FindObjectsOfType<InterpreterScript>().FirstOrDefault();
            for (int i = 0; i < lines.Length; i++)
            {
                TextMesh mesh = lines[i].GetComponent<TextMesh>();
                if (mesh == null)
                {
                    continue;
                }
                sb.AppendLine(string.Format(Inv, "code {0} {1} {2} {3}: {4}", i + 1, ColourName(mesh.color, interpreter),
                                            Hex(mesh.color), WorldPixel(lines[i].transform.position), Quote(mesh.text)));
            }
        }

        /// <summary>The interpreter's name for a line colour: default, current, failed, succeed (or other).</summary>
        static string ColourName(Color c, InterpreterScript interpreter)
        {
            if (interpreter == null)
            {
                return "other";
            }
            // Failed and succeed first: they mark the outcome even if two inspector colours are alike.
            if (Same(c, interpreter.FailedLineColor)) return "failed";
            if (Same(c, interpreter.SucceedLineColor)) return "succeed";
            if (Same(c, interpreter.CurrentLineColor)) return "current";
            if (Same(c, interpreter.DefaultLineColor)) return "default";
            return "other";
        }

        // ---- windows ----

        /// <summary>
        /// Windows are the objects the scripts open and close: the public GameObject fields of the scene's
        /// behaviours named like a popup or a window (not their title, text, image or buttons), the objects
        /// named so, and the HFTDialog.
        /// </summary>
        static void Windows(StringBuilder sb, List<GameObject> objects)
        {
            List<GameObject> windows = new List<GameObject>();
            foreach (MonoBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
            {
                foreach (FieldInfo field in behaviour.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (field.FieldType == typeof(GameObject) && IsWindowName(field.Name))
                    {
                        GameObject window = field.GetValue(behaviour) as GameObject;
                        if (window != null && !windows.Contains(window))
                        {
                            windows.Add(window);
                        }
                    }
                }
            }
            foreach (GameObject o in Engine.AllObjects)
            {
                if (o != null && (IsWindowName(o.name) || o.name == "HFTDialog") && !windows.Contains(o))
                {
                    windows.Add(o);
                }
            }
            foreach (GameObject window in windows.Where(w => w != null && w.activeInHierarchy))
            {
                List<string> controls = window.GetComponentsInChildren<Button>()
                                              .Where(b => b.gameObject != window)
                                              .Select(b => b.gameObject.name).ToList();
                sb.AppendLine("window " + window.name + (controls.Count > 0 ? " controls: " + string.Join(", ", controls) : ""));
                if (window.name == "HFTDialog")
                {
                    string[] texts = window.GetComponentsInChildren<Text>().Select(t => t.text).ToArray();
                    sb.AppendLine("dialog " + string.Join(": ", texts.Select(Quote)));
                }
            }
        }

        static bool IsWindowName(string name)
        {
            string lower = name.ToLowerInvariant();
            if (!(lower.Contains("popup") || lower.Contains("window")))
            {
                return false;
            }
            return !(lower.EndsWith("text") || lower.EndsWith("title") || lower.EndsWith("image") || lower.EndsWith("buttons")
                     || lower.EndsWith("button"));
        }

        // ---- controls and images ----

        static void Controls(StringBuilder sb, List<GameObject> objects)
        {
            foreach (GameObject o in objects)
            {
                Button button = o.GetComponent<Button>();
                if (button != null)
                {
                    Image image = o.GetComponent<Image>();
                    string sprite = image != null && image.sprite != null ? " sprite " + image.sprite.name : "";
                    string disabled = !button.enabled || !button.interactable ? " disabled" : "";
                    sb.AppendLine("button " + o.name + " " + UiPixel(o) + sprite + disabled);
                }
                Dropdown dropdown = o.GetComponent<Dropdown>();
                if (dropdown != null)
                {
                    string chosen = dropdown.value >= 0 && dropdown.value < dropdown.options.Count
                        ? " " + Quote(dropdown.options[dropdown.value].text) : "";
                    string options = string.Join(" | ", dropdown.options.Select(opt => Quote(opt.text)));
                    sb.AppendLine("dropdown " + o.name + " " + UiPixel(o) + " = " + dropdown.value + chosen + " options: " + options
                                  + (dropdown.enabled ? "" : " disabled"));
                }
                InputField field = o.GetComponent<InputField>();
                if (field != null)
                {
                    sb.AppendLine("input " + o.name + " " + UiPixel(o) + " = " + Quote(field.text));
                }
            }
        }

        static void Images(StringBuilder sb, List<GameObject> objects)
        {
            foreach (GameObject o in objects)
            {
                Image image = o.GetComponent<Image>();
                if (image != null && image.enabled && image.sprite != null && o.GetComponent<Button>() == null)
                {
                    string fill = image.fillAmount < 1f ? string.Format(Inv, " fill {0:0.00}", image.fillAmount) : "";
                    sb.AppendLine("image " + o.name + ": sprite " + image.sprite.name + fill + " colour " + Hex(image.color));
                }
                RawImage raw = o.GetComponent<RawImage>();
                if (raw != null && raw.texture != null)
                {
                    sb.AppendLine("rawimage " + o.name + ": texture " + (string.IsNullOrEmpty(raw.texture.name) ? "(unnamed)" : raw.texture.name)
                                  + " (" + raw.texture.width + "x" + raw.texture.height + ")" + Painted(raw.texture));
                }
            }
        }

        /// <summary>For a texture the code draws on: how many of its pixels are painted (not the blank
        /// background, which the stand-in texture reads as white).</summary>
        static string Painted(Texture texture)
        {
            Texture2D t = texture as Texture2D;
            if (t == null || t.width * t.height <= 1)
            {
                return "";
            }
            int painted = 0;
            for (int y = 0; y < t.height; y++)
            {
                for (int x = 0; x < t.width; x++)
                {
                    if (t.GetPixel(x, y) != Color.white)
                    {
                        painted++;
                    }
                }
            }
            return " painted " + painted;
        }

        // ---- the game's board ----

        static void Pieces(StringBuilder sb)
        {
            GameObject[] pieces = GameObject.FindGameObjectsWithTag("TangibleObject");
            foreach (GameObject o in pieces)
            {
                TangibleObjectScript piece = o.GetComponent<TangibleObjectScript>();
                if (piece == null)
                {
                    continue;
                }
                string cell = "?";
                GridScript grid = piece.GridScript;
                if (grid != null && piece.OccupiedCell != null && grid.CellsMatrix != null)
                {
                    Vector2 at = grid.getPosition(piece.OccupiedCell);
                    cell = string.Format(Inv, "({0}, {1})", (int)at.x, (int)at.y);
                }
                sb.AppendLine(string.Format(Inv, "piece {0} cell {1} heading {2} pixel {3}", piece.TangibleObjectNumber, cell,
                                            piece._objectRotation, WorldPixel(o.transform.position)));
            }
        }

        static void Grid(StringBuilder sb)
        {
            GridScript grid = UnityEngine.Object.FindObjectsOfType<GridScript>().FirstOrDefault();
            if (grid == null || grid.CellsMatrix == null || grid.CellsMatrix.Count == 0 || grid.CellsMatrix[0].Count == 0)
            {
                return;
            }
            List<List<GameObject>> cells = grid.CellsMatrix;
            Vector3 first = ScreenPoint(cells[0][0].transform.position);
            float dx = 0f, dy = 0f;
            if (cells[0].Count > 1)
            {
                dx = ScreenPoint(cells[0][1].transform.position).x - first.x;
            }
            if (cells.Count > 1)
            {
                dy = ScreenPoint(cells[1][0].transform.position).y - first.y;
            }
            // The cell's size on screen: its sprite is a one-unit square scaled by the cell's scale.
            Vector3 size = ScreenPoint(cells[0][0].transform.position + new Vector3(cells[0][0].transform.lossyScale.x, 0f)) - first;
            if (dx == 0f) dx = size.x;
            if (dy == 0f) dy = size.x;
            sb.AppendLine(string.Format(Inv, "grid columns {0} lines {1} first-cell ({2:0}, {3:0}) pitch ({4:0.#}, {5:0.#}) cell-size {6:0.#}",
                                        grid.Columns, grid.Lines, first.x, first.y, dx, dy, size.x));
        }

        static void Calibration(StringBuilder sb)
        {
            CalibrationScript calibration = UnityEngine.Object.FindObjectsOfType<CalibrationScript>().FirstOrDefault();
            if (calibration == null)
            {
                return;
            }
            GameObject target = calibration.ScanCorner;
            BoxCollider2D box = target != null ? target.GetComponent<BoxCollider2D>() : null;
            if (box != null)
            {
                Bounds b = box.bounds;
                Vector3 min = ScreenPoint(b.min);
                Vector3 max = ScreenPoint(b.max);
                sb.AppendLine(string.Format(Inv, "calibration target ({0:0}, {1:0})-({2:0}, {3:0})",
                                            Mathf.Min(min.x, max.x), Mathf.Min(min.y, max.y), Mathf.Max(min.x, max.x), Mathf.Max(min.y, max.y)));
            }
            else
            {
                Vector3 centre = ScreenPoint(UnityEngine.Camera.main.transform.position);
                sb.AppendLine(string.Format(Inv, "calibration check centre ({0:0}, {1:0})", centre.x, centre.y));
            }
            if (calibration.CenterImage != null)
            {
                sb.AppendLine(string.Format(Inv, "calibration fill {0:0.00}", calibration.CenterImage.fillAmount));
            }
        }

        /// <summary>The log viewer: how many lines it has shown (it prints them itself as "[log] ..."), and the last one.</summary>
        static void LogViewer(StringBuilder sb)
        {
            foreach (Reporter reporter in UnityEngine.Object.FindObjectsOfType<Reporter>())
            {
                string last = reporter.Shown.Count > 0 ? " last " + Quote(reporter.Shown[reporter.Shown.Count - 1]) : "";
                sb.AppendLine("logviewer " + reporter.gameObject.name + " shown " + reporter.Shown.Count + last);
            }
        }

        // ---- helpers ----

        static Vector3 ScreenPoint(Vector3 world)
        {
            UnityEngine.Camera camera = UnityEngine.Camera.main;
            return camera != null ? camera.WorldToScreenPoint(world) : world;
        }

        static string WorldPixel(Vector3 world)
        {
            Vector3 p = ScreenPoint(world);
            return string.Format(Inv, "({0:0}, {1:0})", p.x, p.y);
        }

        /// <summary>UI objects are placed in screen pixels (a screen-space canvas).</summary>
        static string UiPixel(GameObject o)
        {
            Vector3 p = o.transform.position;
            return string.Format(Inv, "({0:0}, {1:0})", p.x, p.y);
        }

        static string Hex(Color c)
        {
            return "#" + Byte(c.r) + Byte(c.g) + Byte(c.b) + (c.a < 1f ? Byte(c.a) : "");
        }

        static string Byte(float v)
        {
            return ((int)Math.Round(Mathf.Clamp01(v) * 255f)).ToString("X2", Inv);
        }

        static bool Same(Color a, Color b)
        {
            return Mathf.Abs(a.r - b.r) < 0.002f && Mathf.Abs(a.g - b.g) < 0.002f && Mathf.Abs(a.b - b.b) < 0.002f
                   && Mathf.Abs(a.a - b.a) < 0.002f;
        }

        static string Quote(string s)
        {
            return "\"" + (s ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "\\r").Replace("\n", "\\n") + "\"";
        }
    }
}
