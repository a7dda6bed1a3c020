// Stand-in for Unity's UnityEngine.Time (engine not available here): advances one fixed step per frame.
namespace UnityEngine
{
    public static class Time
    {
        private static float s_timeScale = 1f;
        private static double s_time;
        private static double s_unscaledTime;

        public static float timeScale
        {
            get { return s_timeScale; }
            set { s_timeScale = value < 0f ? 0f : value; }
        }

        public static float deltaTime { get; private set; } = PlayerLoop.FrameStep;
        public static float unscaledDeltaTime { get; private set; } = PlayerLoop.FrameStep;
        public static int frameCount { get; private set; }

        public static float time
        {
            get { return (float)s_time; }
        }

        public static float realtimeSinceStartup
        {
            get { return (float)s_unscaledTime; }
        }

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            deltaTime = step * s_timeScale;
            s_time += deltaTime;
            s_unscaledTime += step;
        }

        internal static void Reset()
        {
            s_timeScale = 1f;
            s_time = 0;
            s_unscaledTime = 0;
            frameCount = 0;
            deltaTime = unscaledDeltaTime = PlayerLoop.FrameStep;
        }
    }
}
