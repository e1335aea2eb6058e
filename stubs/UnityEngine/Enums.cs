// Stand-in for the Unity engine: the enums (and enum-like constants) that src/ uses, with only the
// members src/ names (plus the few the stand-in itself returns), numbered as in Unity, since some
// values are cast to int and sent to the server.
namespace UnityEngine
{
    public enum SystemLanguage
    {
        English = 10,
        French = 14,
        German = 15,
        Italian = 21,
        Japanese = 22,
        Korean = 23,
        Portuguese = 28,
        Russian = 30,
        Spanish = 34,
        Thai = 36,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
    }

    public enum RuntimePlatform
    {
        Android = 11,
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        // What the stand-in reports unless the Player says otherwise.
        ReachableViaLocalAreaNetwork = 2,
    }

    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        LowerLeft = 6,
        LowerCenter = 7,
        LowerRight = 8,
    }

    public enum KeyCode
    {
        Escape = 27,
    }

    public enum FullScreenMovieControlMode
    {
        CancelOnInput = 2,
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        // The format of a texture made with new Texture2D(width, height).
        RGBA32 = 4,
    }

    /// <summary>Values for Screen.sleepTimeout.</summary>
    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }
}
