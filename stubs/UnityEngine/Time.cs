// Stand-in for the engine's UnityEngine.Time: frame time, advanced by a fixed 1/60 s per frame so runs repeat exactly.
namespace UnityEngine
{
    /// <summary>
    /// Frame time. Each PlayerLoop.RunFrame advances it by one frame of 1/60 s (scaled by timeScale for the scaled values).
    /// </summary>
    public static class Time
    {
        private const float kFrameSeconds = 1f / 60f;

        private static double s_time;
        private static double s_unscaledTime;
        private static int s_frameCount;
        private static float s_timeScale = 1f;

        public static float deltaTime
        {
            get { return kFrameSeconds * s_timeScale; }
        }

        public static float time
        {
            get { return (float)s_time; }
        }

        /// <summary>The unscaled time: equal to time while timeScale is 1.</summary>
        public static float realtimeSinceStartup
        {
            get { return (float)s_unscaledTime; }
        }

        public static float unscaledDeltaTime
        {
            get { return kFrameSeconds; }
        }

        public static float unscaledTime
        {
            get { return (float)s_unscaledTime; }
        }

        public static int frameCount
        {
            get { return s_frameCount; }
        }

        public static float timeScale
        {
            get { return s_timeScale; }
            set { s_timeScale = value; }
        }

        internal static void advance()
        {
            s_frameCount++;
            s_time += deltaTime;
            s_unscaledTime += kFrameSeconds;
        }

        internal static void reset()
        {
            s_time = 0;
            s_unscaledTime = 0;
            s_frameCount = 0;
            s_timeScale = 1f;
        }
    }
}
