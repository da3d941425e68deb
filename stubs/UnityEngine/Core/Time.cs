// Stands in for UnityEngine.Time: the clock of the player loop, advanced by a fixed step each frame so runs repeat exactly.
namespace UnityEngine
{
    public static class Time
    {
        internal static float s_Step = 1f / 30f;
        internal static float s_Time, s_UnscaledTime, s_DeltaTime, s_UnscaledDeltaTime, s_LevelLoadTime;
        internal static int s_FrameCount;
        private static float s_TimeScale = 1f;

        public static float deltaTime { get { return s_DeltaTime; } }
        public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
        public static float time { get { return s_Time; } }
        public static float unscaledTime { get { return s_UnscaledTime; } }
        public static float realtimeSinceStartup { get { return s_UnscaledTime; } }
        public static float timeSinceLevelLoad { get { return s_Time - s_LevelLoadTime; } }
        public static int frameCount { get { return s_FrameCount; } }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }

        internal static void Advance()
        {
            s_FrameCount++;
            s_UnscaledDeltaTime = s_Step;
            s_UnscaledTime += s_Step;
            s_DeltaTime = s_Step * s_TimeScale;
            s_Time += s_DeltaTime;
        }

        internal static void Reset()
        {
            s_Time = s_UnscaledTime = s_DeltaTime = s_UnscaledDeltaTime = s_LevelLoadTime = 0f;
            s_FrameCount = 0;
            s_TimeScale = 1f;
            s_Step = 1f / 30f;
        }

        static Time() { Reset(); }
    }
}
