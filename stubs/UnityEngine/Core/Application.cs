// Stand-in for the Unity engine: UnityEngine.Application (paths set by the player, Quit ends its loop).
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>Application paths, state and quitting.</summary>
    public static class Application
    {
        internal static string s_strDataPath = Path.Combine(Directory.GetCurrentDirectory(), "Assets").Replace('\\', '/');
        internal static string s_strPersistentDataPath = Path.Combine(Path.GetTempPath(), "MinoLix").Replace('\\', '/');
        internal static string s_strStreamingAssetsPath = s_strDataPath + "/StreamingAssets";
        internal static bool s_bQuitRequested;

        public static string dataPath { get { return s_strDataPath; } }
        public static string streamingAssetsPath { get { return s_strStreamingAssetsPath; } }
        public static string persistentDataPath { get { return s_strPersistentDataPath; } }

        /// <summary>Always true: the code runs in the player.</summary>
        public static bool isPlaying { get { return true; } }

        /// <summary>Ends the player's frame loop after the current frame.</summary>
        public static void Quit()
        {
            s_bQuitRequested = true;
        }

        /// <summary>No browser here: the URL is logged.</summary>
        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
        }
    }
}
