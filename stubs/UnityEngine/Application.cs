// Stand-in for the Unity engine: Application (paths, version, platform, language, network state, URL
// opening, quitting) and PlayerPrefs (kept in a JSON file under Application.persistentDataPath).
// The values come from the Player's settings through Application.Configure; without it, the stand-in
// uses a folder under the temp directory, the nearest Assets/StreamingAssets, version 1.0.0 and Japanese.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Application
    {
        private static readonly object s_lock = new object();
        private static string s_persistentDataPath;
        private static string s_streamingAssetsPath;
        private static string s_temporaryCachePath;
        private static string s_version = "1.0.0";
        private static SystemLanguage s_systemLanguage = SystemLanguage.Japanese;
        private static NetworkReachability s_internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>
        /// Sets the values a phone would give (called by the Player, or by a test, before the game starts).
        /// A null argument keeps the current value (or the default). The data folder is created if missing;
        /// temporaryCachePath defaults to "cache" inside it.
        /// </summary>
        public static void Configure(string persistentDataPath, string streamingAssetsPath, string version = null,
            SystemLanguage? language = null, string temporaryCachePath = null)
        {
            lock (s_lock)
            {
                if (persistentDataPath != null)
                {
                    s_persistentDataPath = Path.GetFullPath(persistentDataPath);
                    if (temporaryCachePath == null)
                    {
                        s_temporaryCachePath = null;
                    }
                }
                if (streamingAssetsPath != null)
                {
                    s_streamingAssetsPath = Path.GetFullPath(streamingAssetsPath);
                }
                if (version != null)
                {
                    s_version = version;
                }
                if (language.HasValue)
                {
                    s_systemLanguage = language.Value;
                }
                if (temporaryCachePath != null)
                {
                    s_temporaryCachePath = Path.GetFullPath(temporaryCachePath);
                }
            }
        }

        /// <summary>Sets what internetReachability reports (the Player's "offline" setting).</summary>
        public static void SetInternetReachability(NetworkReachability reachability)
        {
            s_internetReachability = reachability;
        }

        /// <summary>The app's writable data folder (exists once asked for, as on a phone).</summary>
        public static string persistentDataPath
        {
            get
            {
                lock (s_lock)
                {
                    if (s_persistentDataPath == null)
                    {
                        s_persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-standin", "persistent");
                    }
                    Directory.CreateDirectory(s_persistentDataPath);
                    return s_persistentDataPath;
                }
            }
        }

        /// <summary>
        /// The data the app ships with. Unless configured: the first Assets/StreamingAssets found going up
        /// from the program's folder, then from the working folder.
        /// </summary>
        public static string streamingAssetsPath
        {
            get
            {
                lock (s_lock)
                {
                    if (s_streamingAssetsPath == null)
                    {
                        s_streamingAssetsPath = FindStreamingAssets(AppContext.BaseDirectory)
                            ?? FindStreamingAssets(Directory.GetCurrentDirectory())
                            ?? Path.Combine(Path.GetTempPath(), "unity-standin", "StreamingAssets");
                    }
                    return s_streamingAssetsPath;
                }
            }
        }

        /// <summary>A writable cache folder ("cache" in the data folder unless configured).</summary>
        public static string temporaryCachePath
        {
            get
            {
                string path;
                lock (s_lock)
                {
                    path = s_temporaryCachePath;
                }
                if (path == null)
                {
                    path = Path.Combine(persistentDataPath, "cache");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string version => s_version;

        public static RuntimePlatform platform => RuntimePlatform.Android;

        public static SystemLanguage systemLanguage => s_systemLanguage;

        public static NetworkReachability internetReachability => s_internetReachability;

        /// <summary>Frames per second the game asks for; -1 (the platform's default) unless set.</summary>
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>The last URL the game asked to open, or null.</summary>
        public static string lastOpenedURL { get; private set; }

        /// <summary>Every URL the game asked to open, in order.</summary>
        public static readonly List<string> openedURLs = new List<string>();

        /// <summary>Opens nothing (no browser): logs the URL and remembers it.</summary>
        public static void OpenURL(string url)
        {
            lock (s_lock)
            {
                lastOpenedURL = url;
                openedURLs.Add(url);
            }
            Engine.Log("[Application] OpenURL " + url);
        }

        /// <summary>True once the game has called Quit; the Player then stops running frames.</summary>
        public static bool isQuitRequested { get; private set; }

        /// <summary>Raised when the game calls Quit.</summary>
        public static event Action quitRequested;

        public static void Quit()
        {
            isQuitRequested = true;
            Engine.Log("[Application] Quit");
            quitRequested?.Invoke();
        }

        private static string FindStreamingAssets(string start)
        {
            try
            {
                for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    string candidate = Path.Combine(dir.FullName, "Assets", "StreamingAssets");
                    if (Directory.Exists(candidate))
                    {
                        return candidate;
                    }
                }
            }
            catch (Exception)
            {
                // An unreadable folder on the way up: no default found there.
            }
            return null;
        }
    }

    /// <summary>
    /// Unity's key-value store. Kept in persistentDataPath/playerprefs.json, read on first use (and again
    /// whenever persistentDataPath has changed since) and written on every Set. A key holds one type at a
    /// time: asking for it as another type gives the default, as in Unity.
    /// </summary>
    public static class PlayerPrefs
    {
        private const string FileName = "playerprefs.json";

        private sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        private static readonly JsonSerializerOptions s_json = new JsonSerializerOptions
        {
            WriteIndented = true,
            NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowNamedFloatingPointLiterals,
        };
        private static readonly object s_lock = new object();
        private static Store s_store;
        private static string s_path;

        /// <summary>The file in use for the current persistentDataPath.</summary>
        public static string filePath => Path.Combine(Application.persistentDataPath, FileName);

        public static int GetInt(string key) => GetInt(key, 0);

        public static int GetInt(string key, int defaultValue)
        {
            lock (s_lock)
            {
                int value;
                return Current().ints.TryGetValue(key, out value) ? value : defaultValue;
            }
        }

        public static void SetInt(string key, int value)
        {
            lock (s_lock)
            {
                Store store = Current();
                store.floats.Remove(key);
                store.strings.Remove(key);
                store.ints[key] = value;
                Write();
            }
        }

        public static float GetFloat(string key, float defaultValue)
        {
            lock (s_lock)
            {
                float value;
                return Current().floats.TryGetValue(key, out value) ? value : defaultValue;
            }
        }

        public static void SetFloat(string key, float value)
        {
            lock (s_lock)
            {
                Store store = Current();
                store.ints.Remove(key);
                store.strings.Remove(key);
                store.floats[key] = value;
                Write();
            }
        }

        public static string GetString(string key) => GetString(key, "");

        public static string GetString(string key, string defaultValue)
        {
            lock (s_lock)
            {
                string value;
                return Current().strings.TryGetValue(key, out value) ? value : defaultValue;
            }
        }

        public static void SetString(string key, string value)
        {
            lock (s_lock)
            {
                Store store = Current();
                store.ints.Remove(key);
                store.floats.Remove(key);
                store.strings[key] = value ?? "";
                Write();
            }
        }

        // The store for the current data folder: read from its file when the folder is new to us.
        private static Store Current()
        {
            string path = filePath;
            if (s_store == null || s_path != path)
            {
                s_path = path;
                s_store = Read(path);
            }
            return s_store;
        }

        private static Store Read(string path)
        {
            if (!File.Exists(path))
            {
                return new Store();
            }
            try
            {
                Store store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path), s_json);
                if (store == null)
                {
                    return new Store();
                }
                store.ints = store.ints ?? new Dictionary<string, int>();
                store.floats = store.floats ?? new Dictionary<string, float>();
                store.strings = store.strings ?? new Dictionary<string, string>();
                return store;
            }
            catch (JsonException)
            {
                // A damaged file counts as empty, as Unity treats unreadable prefs.
                Engine.LogError("PlayerPrefs: unreadable " + path + ", starting empty");
                return new Store();
            }
        }

        private static void Write()
        {
            string temp = s_path + ".tmp";
            File.WriteAllText(temp, JsonSerializer.Serialize(s_store, s_json));
            File.Move(temp, s_path, true);
        }
    }
}
