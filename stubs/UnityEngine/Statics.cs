// Stand-in for the Unity engine: static services (Debug, Screen, Input, Touch, Handheld, Caching, Resources)
// and UnityException. A console has no screen, touch panel, movie player or asset cache: each of these
// answers as an idle phone would (no keys down, a ready cache) and remembers what it was told; the
// touches are the ones the host's touch commands put on the screen.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>Writes "[Debug] message" to the engine log (Engine.LogWriter, standard output unless the Player redirects it).</summary>
        public static void Log(object message)
        {
            Engine.Log("[Debug] " + (message == null ? "Null" : message.ToString()));
        }

        /// <summary>Writes the exception to the engine log.</summary>
        public static void LogException(Exception exception)
        {
            Engine.LogException(exception);
        }
    }

    public static class Screen
    {
        private static int s_width = 1080;
        private static int s_height = 1920;

        /// <summary>Screen width in pixels (1080 unless the Player sets another size).</summary>
        public static int width => s_width;

        /// <summary>Screen height in pixels (1920 unless the Player sets another size).</summary>
        public static int height => s_height;

        /// <summary>SleepTimeout.NeverSleep, SystemSetting, or seconds. Only remembered.</summary>
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public struct Touch
    {
        /// <summary>Screen position of the finger, in pixels from the bottom left.</summary>
        public Vector2 position { get; set; }
    }

    public static class Input
    {
        private static Touch[] s_touches = new Touch[0];

        /// <summary>The fingers on the screen: none, unless the host's touch commands (the user's hand) put them there.</summary>
        public static int touchCount => s_touches.Length;

        public static Touch[] touches => s_touches;

        /// <summary>The host's hand: the fingers now on the screen, at these screen positions (none lifts them all).</summary>
        public static void SetTouches(params Vector2[] positions)
        {
            s_touches = Array.ConvertAll(positions, p => new Touch { position = p });
        }

        public static bool multiTouchEnabled { get; set; } = true;

        public static bool GetMouseButton(int button) => false;

        public static bool GetKey(KeyCode key) => false;
    }

    public static class Handheld
    {
        /// <summary>The last movie asked for, or null.</summary>
        public static string lastMoviePath { get; private set; }

        /// <summary>There is no movie player: logs the request, remembers the path and returns at once.</summary>
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
        {
            lastMoviePath = path;
            Engine.Log("[Handheld] PlayFullScreenMovie " + path + " (" + controlMode + ")");
            return true;
        }
    }

    public static class Caching
    {
        /// <summary>The asset bundle cache is always ready.</summary>
        public static bool ready => true;

        /// <summary>Cache size limit in bytes. Only remembered.</summary>
        public static long maximumAvailableDiskSpace { get; set; } = long.MaxValue;

        /// <summary>
        /// Empties Unity's own asset bundle cache. Bundles are not cached by the stand-in (the game keeps
        /// its downloaded files itself), so there is nothing to delete: returns true.
        /// </summary>
        public static bool CleanCache()
        {
            return true;
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> s_builtin = new Dictionary<string, Object>();

        /// <summary>
        /// A built-in asset (such as the Arial font) by its file name: a blank asset of the asked type
        /// named after the file. The same name and type give the same object each time.
        /// </summary>
        public static Object GetBuiltinResource(Type type, string path)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }
            string key = type.FullName + "|" + path;
            lock (s_builtin)
            {
                Object asset;
                if (!s_builtin.TryGetValue(key, out asset))
                {
                    asset = (Object)Activator.CreateInstance(type);
                    asset.name = Path.GetFileNameWithoutExtension(path ?? string.Empty);
                    s_builtin[key] = asset;
                }
                return asset;
            }
        }

        /// <summary>Nothing is held that could be unloaded: an operation that is already done.</summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation operation = new AsyncOperation();
            operation.SetDone();
            return operation;
        }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message)
        {
        }
    }
}
