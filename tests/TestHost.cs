using System;
using System.IO;
using System.Linq;
using EngineStandIn;
using Host;

namespace Tests
{
    /// <summary>
    /// Starts the program through the example host, as its start command does, on fresh copies of
    /// the shipped StreamingAssets and an empty persistent data folder, and drives it with the
    /// host's typed commands.
    /// </summary>
    public sealed class TestHost
    {
        public readonly Session Session;
        public readonly string StreamingAssets;
        public readonly string PersistentData;
        public readonly StringWriter Output = new StringWriter();

        public TestHost(string scene, params (string key, string value)[] playerPrefs)
        {
            var root = Directory.CreateTempSubdirectory("tangible-").FullName;
            StreamingAssets = Path.Combine(root, "StreamingAssets");
            PersistentData = Path.Combine(root, "PersistentData");
            CopyFolder(Path.Combine(AppContext.BaseDirectory, "StreamingAssets"), StreamingAssets);
            Engine.StreamingAssetsPath = StreamingAssets;
            Engine.PersistentDataPath = PersistentData;
            // A new process stores GameModeManager's default settings from its static constructor,
            // once; these fresh PlayerPrefs get the same defaults.
            GameModeManager.CurrentGameModeValue = GameModeManager.ModeNameDictionary.Keys.First();
            GameModeManager.CurrentInteractionTypeValue = GameModeManager.InteractionTypeNameDictionary.Keys.First();
            GameModeManager.CurrentNavigationTypeValue = GameModeManager.NavigationTypeNameDictionary.Keys.First();
            GameModeManager.CurrentAideVisuellesCodeTypeValue = GameModeManager.AideVisuelleCodeTypeNameDictionary.Keys.Last();
            foreach (var (key, value) in playerPrefs)
                UnityEngine.PlayerPrefs.SetString(key, value);
            Session = new Session(scene, Output);
        }

        /// <summary>Runs each command line in turn; returns what `show` prints after them.</summary>
        public string Run(params string[] commands)
        {
            foreach (var command in commands)
                Session.Execute(command);
            return Session.Show();
        }

        static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(to, Path.GetRelativePath(from, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
        }
    }
}
