// Stands in for the Unity engine (UnityEngine): see README.md.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        static string _dataFolder;
        // The levels asked for during the frame, in order, each with whether it is added to the scene.
        static readonly Queue<KeyValuePair<string, bool>> _pending = new Queue<KeyValuePair<string, bool>>();
        // The levels by their build index; the player names the first.
        internal static readonly List<string> levels = new List<string>();
        // Fills a level that is loaded: set by the player, which knows what each scene holds.
        internal static Action<string> sceneLoader;
        internal static bool quitRequested;

        // The run's data folder: PLAYER_DATA_DIR, or .run/ at the root of the repository.
        internal static string dataFolder
        {
            get
            {
                if (_dataFolder == null)
                {
                    _dataFolder = Environment.GetEnvironmentVariable("PLAYER_DATA_DIR");
                    if (string.IsNullOrEmpty(_dataFolder)) _dataFolder = Path.Combine(rootFolder, ".run");
                    Directory.CreateDirectory(_dataFolder);
                }
                return _dataFolder;
            }
        }

        // The root of the repository: the nearest folder above the program that holds Game.sln.
        internal static string rootFolder
        {
            get
            {
                for (string dir = AppContext.BaseDirectory; dir != null; dir = Path.GetDirectoryName(dir))
                    if (File.Exists(Path.Combine(dir, "Game.sln"))) return dir;
                return Directory.GetCurrentDirectory();
            }
        }

        public static string persistentDataPath { get { return dataFolder; } }

        public static string temporaryCachePath
        {
            get { return Directory.CreateDirectory(Path.Combine(dataFolder, "cache")).FullName; }
        }

        public static bool isEditor { get { return false; } }

        public static bool isPlaying { get { return true; } }

        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        // The player has no network but the loopback; only a test's own call puts it on one.
        public static NetworkReachability internetReachability { get; internal set; } = NetworkReachability.NotReachable;

        public static int targetFrameRate { get; set; } = -1;

        public static int loadedLevel { get; private set; }

        public static string loadedLevelName { get; private set; } = "";

        public static void LoadLevel(string name) { Load(name, false); }

        public static void LoadLevel(int index) { Load(index < levels.Count ? levels[index] : index.ToString(), false); }

        public static void LoadLevelAdditive(string name) { Load(name, true); }

        static void Load(string name, bool additive)
        {
            _pending.Enqueue(new KeyValuePair<string, bool>(name, additive));
        }

        // The levels asked for during the frame are loaded at its end, in the order they were asked for.
        internal static void LoadPending()
        {
            while (_pending.Count > 0) LoadNext(_pending.Dequeue());
        }

        static void LoadNext(KeyValuePair<string, bool> level)
        {
            string name = level.Key;
            if (!level.Value)
            {
                Scene.Unload();
                if (!levels.Contains(name)) levels.Add(name);
                loadedLevel = levels.IndexOf(name);
                loadedLevelName = name;
                Time.levelLoadTime = Time.time;
            }
            sceneLoader?.Invoke(name);
        }

        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

        public static void CaptureScreenshot(string filename) { }

        public static void Quit() { quitRequested = true; }
    }
}
