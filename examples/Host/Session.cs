// Part of the example host (it plays the engine's part): one run of the program. It registers the scene
// builders and the prefabs, loads the start scene, and turns typed commands into the engine's input and frames.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using EngineStandIn;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Runs one session from text commands. The constructor resets the engine, registers the scene
    /// builders and prefabs, checks the start scene name and loads that scene. Execute splits each
    /// line into words, dispatches on the lowercased first word to engine input and frame calls or
    /// to the control helpers, and writes results and errors to the output writer. Run feeds lines
    /// to Execute until the input ends or the session stops. The shared _stopped flag is set by
    /// quit or by the engine's quit request, and from then on every Execute returns false at once.
    /// </summary>
    public class Session
    {
        /// <summary>The scenes the program knows, in the order the help lists them.</summary>
        public static readonly string[] SceneNames = { "calibration", "menu", "grid", "capture", "tracking", "test" };

        readonly TextWriter _output;
        bool _stopped;

        /// <summary>True once quit was typed or the game called Application.Quit.</summary>
        public bool Stopped => _stopped;

        public Session(string scene = "calibration", TextWriter output = null)
        {
            // A null writer becomes TextWriter.Null, so later writes need no null check and their
            // output is discarded.
            _output = output ?? TextWriter.Null;
            Engine.Reset();
            Engine.RegisterScene("calibration", Scenes.Calibration);
            Engine.RegisterScene("menu", Scenes.Menu);
            Engine.RegisterScene("grid", GridScene.Build);
            Engine.RegisterScene("capture", Scenes.Capture);
            Engine.RegisterScene("tracking", Scenes.Tracking);
            Engine.RegisterScene("test", Scenes.Test);
            Prefabs.Register();
            // The name is checked only after everything is registered, so an unknown name throws
            // from the constructor with no scene loaded. Contains compares ordinally, so "Menu" is
            // rejected.
            if (!SceneNames.Contains(scene))
            {
                throw new ArgumentException("unknown scene '" + scene + "' (scenes: " + string.Join(", ", SceneNames) + ")");
            }
            Engine.LoadScene(scene);
        }

        /// <summary>
        /// Runs one command line. Returns false once the session is stopped (quit, or Application.Quit).
        /// </summary>
        public bool Execute(string commandLine)
        {
            if (_stopped)
            {
                return false;
            }
            // A null line counts as empty. Blank lines and lines starting with # change nothing
            // and keep the session going.
            string line = (commandLine ?? "").Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                return true;
            }
            // A null separator array splits on any whitespace, and RemoveEmptyEntries drops runs
            // of it. Because the trimmed line is not empty, words[0] always exists.
            string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            string command = words[0].ToLowerInvariant();
            // Usage errors arrive as CommandException and print their message alone. Every other
            // exception prints with its type name, so a failing command never ends the session,
            // and the quit check below still runs afterwards.
            try
            {
                switch (command)
                {
                    case "frames":
                        Need(words, 2, "frames N");
                        Engine.RunFrames(ParseInt(words[1]));
                        break;
                    case "wait":
                        Need(words, 2, "wait SECONDS");
                        Engine.RunSeconds(ParseFloat(words[1]));
                        break;
                    case "click":
                        Need(words, 3, "click X Y");
                        Engine.Click(new Vector2(ParseFloat(words[1]), ParseFloat(words[2])));
                        break;
                    case "key":
                        Need(words, 2, "key NAME");
                        KeyCode key;
                        // Enum.TryParse also accepts numeric strings such as "13", so the second
                        // test rejects them. Only KeyCode names pass, in any letter case.
                        if (!Enum.TryParse(words[1], true, out key) || int.TryParse(words[1], out _))
                        {
                            throw new CommandException("unknown key '" + words[1] + "' (a KeyCode name such as UpArrow)");
                        }
                        Engine.PressKey(key);
                        break;
                    case "scroll":
                        Need(words, 2, "scroll DELTA");
                        Engine.Scroll(ParseFloat(words[1]));
                        break;
                    case "touch":
                        Need(words, 4, "touch ID X Y");
                        Engine.SetTouch(ParseInt(words[1]), new Vector2(ParseFloat(words[2]), ParseFloat(words[3])));
                        break;
                    case "release":
                        Need(words, 2, "release ID");
                        Engine.ReleaseTouch(ParseInt(words[1]));
                        break;
                    case "press":
                        Need(words, 2, "press CONTROL");
                        // The control name is the rest of the line, so names with spaces work:
                        // "press Start Game" presses "Start Game".
                        Press(RestOfLine(line, 1));
                        break;
                    case "select":
                        Need(words, 3, "select DROPDOWN INDEX");
                        Select(words[1], ParseInt(words[2]));
                        break;
                    case "type":
                        Need(words, 2, "type FIELD TEXT");
                        // Need asks for only two words, so TEXT may be empty. Given "type name Ann
                        // Lee", the field is "name" and the text is "Ann Lee".
                        TypeText(words[1], RestOfLine(line, 2));
                        break;
                    case "show":
                        _output.Write(Show());
                        break;
                    case "quit":
                        // Quit returns here, which skips the QuitRequested check below.
                        _stopped = true;
                        _output.WriteLine("quit");
                        return false;
                    case "help":
                        _output.Write(Help);
                        break;
                    default:
                        throw new CommandException("unknown command '" + words[0] + "' (type help)");
                }
            }
            catch (CommandException e)
            {
                _output.WriteLine("error: " + e.Message);
            }
            catch (Exception e)
            {
                _output.WriteLine("error: " + e.GetType().Name + ": " + e.Message);
            }
            // This check runs after every command, failed ones included, so an Application.Quit
            // raised during frames or a control's callback also stops the session.
            if (Engine.QuitRequested)
            {
                _stopped = true;
                _output.WriteLine("quit (Application.Quit)");
                return false;
            }
            return true;
        }

        /// <summary>Runs each line of the reader until its end or until the session stops.</summary>
        public void Run(TextReader input)
        {
            string line;
            // _stopped is tested before reading, so no line after a quit is consumed from the
            // reader.
            while (!_stopped && (line = input.ReadLine()) != null)
            {
                Execute(line);
            }
        }

        public const string Help =
            "commands:\n" +
            "  frames N              run N frames\n" +
            "  wait S                run S seconds of frames\n" +
            "  click X Y             mouse button 0 down at pixel X Y during the next frame\n" +
            "  key NAME              key NAME (KeyCode name, e.g. UpArrow) down during the next frame\n" +
            "  scroll D              mouse wheel D during the next frame\n" +
            "  touch ID X Y          finger ID on the screen at X Y from the next frame on\n" +
            "  release ID            finger ID lifted\n" +
            "  press CONTROL         click the button named CONTROL (then one frame runs)\n" +
            "  select DROPDOWN INDEX pick option INDEX of the dropdown (then one frame runs)\n" +
            "  type FIELD TEXT       enter TEXT in the input field and end the edit (then one frame runs)\n" +
            "  show                  print the screen as text\n" +
            "  quit                  stop\n";

        // ---- controls ----

        /// <summary>The active objects of that name holding a component T, in creation order.</summary>
        static List<T> FindControls<T>(string name) where T : Component
        {
            // Null entries and inactive objects are skipped before GetComponent, and objects
            // without a T are dropped after it.
            return Engine.AllObjects
                         .Where(o => o != null && o.name == name && o.activeInHierarchy)
                         .Select(o => o.GetComponent<T>())
                         .Where(c => c != null)
                         .ToList();
        }

        static T FindControl<T>(string name, string kind) where T : Component
        {
            List<T> found = FindControls<T>(name);
            if (found.Count > 0)
            {
                // When several active controls share the name, the first in AllObjects order wins.
                return found[0];
            }
            // With no active match, the objects are searched again with activeness ignored. This
            // tells an inactive control apart from a missing one in the error message.
            bool hidden = Engine.AllObjects.Any(o => o != null && o.name == name && o.GetComponent<T>() != null);
            throw new CommandException(hidden
                ? "the " + kind + " '" + name + "' is not shown now (inactive)"
                : "no " + kind + " named '" + name + "' in scene " + Engine.CurrentScene);
        }

        void Press(string name)
        {
            Button button = FindControl<Button>(name, "button");
            // The component must be both enabled and interactable. Otherwise the command throws
            // before anything is printed or invoked.
            if (!button.enabled || !button.interactable)
            {
                throw new CommandException("the button '" + name + "' is disabled");
            }
            // "pressed" is written before onClick runs, so anything the listeners print comes
            // after it. Exactly one frame then runs, as the help text states.
            _output.WriteLine("pressed " + name);
            button.onClick.Invoke();
            Engine.RunFrame();
        }

        void Select(string name, int index)
        {
            Dropdown dropdown = FindControl<Dropdown>(name, "dropdown");
            if (!dropdown.enabled)
            {
                throw new CommandException("the dropdown '" + name + "' is disabled");
            }
            // With three options, indexes 0 to 2 are accepted. An index of 3 reports "has no
            // option 3 (it has 3)".
            if (index < 0 || index >= dropdown.options.Count)
            {
                throw new CommandException("the dropdown '" + name + "' has no option " + index + " (it has " + dropdown.options.Count + ")");
            }
            _output.WriteLine("selected " + name + " " + index + " \"" + dropdown.options[index].text + "\"");
            // As the engine's dropdown does: choosing another option sets the value, which calls onValueChanged.
            dropdown.value = index;
            Engine.RunFrame();
        }

        void TypeText(string name, string text)
        {
            InputField field = FindControl<InputField>(name, "input field");
            _output.WriteLine("typed " + name + " \"" + text + "\"");
            // The text is assigned before onEndEdit is invoked with the same string, so a listener
            // that reads field.text sees the new value.
            field.text = text;
            field.onEndEdit.Invoke(text);
            Engine.RunFrame();
        }

        // ---- show ----

        /// <summary>The text `show` prints: the screen, line by line.</summary>
        public string Show()
        {
            return ScreenText.Describe();
        }

        // ---- parsing ----

        static void Need(string[] words, int count, string usage)
        {
            // Only a minimum word count is enforced, and extra words are ignored: "frames 3 x"
            // runs 3 frames.
            if (words.Length < count)
            {
                throw new CommandException("usage: " + usage);
            }
        }

        /// <summary>The line after its first n words (spaces inside kept).</summary>
        static string RestOfLine(string line, int n)
        {
            // Each pass trims leading whitespace, then cuts up to and including the first space or
            // tab. For "type  name  Ann Lee" with n = 2, the first pass leaves "  name  Ann Lee"
            // and the second leaves " Ann Lee", which the final Trim turns into "Ann Lee". Running
            // out of words yields "".
            string rest = line;
            for (int i = 0; i < n; i++)
            {
                rest = rest.TrimStart();
                int space = rest.IndexOfAny(new[] { ' ', '\t' });
                rest = space < 0 ? "" : rest.Substring(space + 1);
            }
            return rest.Trim();
        }

        static int ParseInt(string word)
        {
            int value;
            // With the invariant culture and NumberStyles.Integer, surrounding whitespace and a
            // sign are allowed. Group separators ("1,000") and values outside the int range are
            // rejected.
            if (!int.TryParse(word, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                throw new CommandException("not a whole number: '" + word + "'");
            }
            return value;
        }

        static float ParseFloat(string word)
        {
            float value;
            // With the invariant culture, "." is the decimal point whatever the system locale.
            // NumberStyles.Float accepts exponents such as "1e3" and rejects "0,5".
            if (!float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                throw new CommandException("not a number: '" + word + "'");
            }
            return value;
        }

        /// <summary>
        /// Marks a user error whose message Execute prints as it stands, without the exception type
        /// name added for other failures.
        /// </summary>
        class CommandException : Exception
        {
            public CommandException(string message) : base(message) { }
        }
    }
}
