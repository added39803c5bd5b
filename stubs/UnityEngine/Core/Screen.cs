// Stand-in for the Unity engine: UnityEngine.Screen and Time (fed by the player's frame loop).
using System.Diagnostics;

namespace UnityEngine
{
    public enum FullScreenMode
    {
        ExclusiveFullScreen = 0,
        FullScreenWindow = 1,
        MaximizedWindow = 2,
        Windowed = 3
    }

    /// <summary>Size of the game window, set by the player.</summary>
    public static class Screen
    {
        internal static int s_nWidth = 1280;
        internal static int s_nHeight = 720;

        public static int width { get { return s_nWidth; } }
        public static int height { get { return s_nHeight; } }
        public static bool fullScreen { get; set; }

        /// <summary>Takes the new size at once.</summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            s_nWidth = width;
            s_nHeight = height;
            fullScreen = fullscreen;
        }

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
        {
            SetResolution(width, height, fullscreenMode != FullScreenMode.Windowed);
        }
    }

    /// <summary>Frame time: real time between the player's frames (at most 1/3 s a frame).</summary>
    public static class Time
    {
        private static readonly Stopwatch s_watch = Stopwatch.StartNew();
        private static double s_dLastFrame;
        private static float s_fTime;
        private static float s_fDeltaTime;
        private static int s_nFrameCount;

        public static float time { get { return s_fTime; } }
        public static float deltaTime { get { return s_fDeltaTime * timeScale; } }
        public static float realtimeSinceStartup { get { return (float)s_watch.Elapsed.TotalSeconds; } }
        public static int frameCount { get { return s_nFrameCount; } }
        public static float timeScale { get; set; } = 1f;

        internal static void BeginFrame()
        {
            double now = s_watch.Elapsed.TotalSeconds;
            float dt = s_nFrameCount == 0 ? 0.02f : (float)(now - s_dLastFrame);
            if (dt > 1f / 3f) dt = 1f / 3f;
            s_dLastFrame = now;
            s_fDeltaTime = dt;
            s_fTime += dt * timeScale;
            s_nFrameCount++;
        }
    }
}
