// Stand-in for Unity's UnityEngine.Time: advances a fixed 1/60 s per frame; real time also moves during a frame, as Unity's does.
namespace UnityEngine
{
    public static class Time
    {
        static float s_TimeScale = 1f;
        public static float time { get; private set; }
        public static double timeAsDouble => time;
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static double unscaledTimeAsDouble => unscaledTime;
        public static float unscaledDeltaTime { get; private set; }
        // the frame clock at the frame's start, plus the real time that the frame has taken since
        public static float realtimeSinceStartup => (float)realtimeSinceStartupAsDouble;
        public static double realtimeSinceStartupAsDouble => unscaledTime + s_FrameClock.Elapsed.TotalSeconds;
        static readonly System.Diagnostics.Stopwatch s_FrameClock = System.Diagnostics.Stopwatch.StartNew();
        public static float smoothDeltaTime => deltaTime;
        public static float timeSinceLevelLoad => time - s_LevelLoadTime;
        public static float fixedTime => time;
        public static float fixedUnscaledTime => unscaledTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedUnscaledDeltaTime => fixedDeltaTime;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static int frameCount { get; private set; }
        public static int renderedFrameCount => frameCount;
        public static int captureFramerate { get; set; }
        public static bool inFixedTimeStep => false;
        public static float timeScale
        {
            get => s_TimeScale;
            set { if (value < 0f) { Debug.LogError("Time.timeScale is out of range."); return; } s_TimeScale = value; }
        }
        static float s_LevelLoadTime;

        internal static void Advance()
        {
            frameCount++;
            s_FrameClock.Restart();
            unscaledDeltaTime = EngineHost.FrameTime;
            unscaledTime += EngineHost.FrameTime;
            deltaTime = EngineHost.FrameTime * s_TimeScale;
            time += deltaTime;
        }
        internal static void LevelLoaded() => s_LevelLoadTime = time;
        internal static void Reset()
        {
            s_TimeScale = 1f; time = 0f; deltaTime = 0f; unscaledTime = 0f; unscaledDeltaTime = 0f; frameCount = 0; s_LevelLoadTime = 0f;
            s_FrameClock.Restart();
            fixedDeltaTime = 0.02f; maximumDeltaTime = 0.3333333f; captureFramerate = 0;
        }
    }
}
