// Stands in for UnityEngine.Application: the data and save folders, platform, language and version of the player.
// streamingAssetsPath is data/StreamingAssets (data/ found by DataPaths); persistentDataPath is GAME_SAVE_DIR.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7,
        Danish = 8, Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15,
        Greek = 16, Hebrew = 17, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23,
        Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30,
        SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37,
        Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42, Hungarian = 18
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        public static bool isPlaying { get { return true; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        // Reachable while GAME_HTTP_BASE points the game's requests at a loopback address (HttpStandIn), else not.
        public static NetworkReachability internetReachability
        {
            get
            {
                Uri local;
                string baseUrl = Environment.GetEnvironmentVariable("GAME_HTTP_BASE");
                return !string.IsNullOrEmpty(baseUrl) && Uri.TryCreate(baseUrl, UriKind.Absolute, out local) && local.IsLoopback
                    ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
            }
        }
        // This build's version (the player settings' bundle version): the one the game shows, CommonConf's GooglePlay.
        public static string version { get { return "1.46.3"; } }
        public static string identifier { get { return "game.host"; } }

        public static string dataPath { get { return DataPaths.DataDir; } }
        public static string streamingAssetsPath { get { return Path.Combine(DataPaths.DataDir, "StreamingAssets"); } }

        public static string persistentDataPath
        {
            get
            {
                string dir = DataPaths.SaveDir;
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        // Nothing leaves this machine: the address is only remembered (EngineHost.OpenedUrls).
        public static void OpenURL(string url) { PlayerLoop.s_OpenedUrls.Add(url); }

        public static void Quit() { PlayerLoop.Quit(); }

        public static void CaptureScreenshot(string filename) { }
        public static void CaptureScreenshot(string filename, int superSize) { }

        // The player has no advertising identifier: the callback is not called.
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod) { return false; }
    }
}
