// Stand-in for the Unity engine's Time (UnityEngine): advanced by the Engine loop, Engine.FrameTime per frame scaled
// by timeScale, so runs are deterministic; realtimeSinceStartup counts unscaled frame time.
namespace UnityEngine
{
    public static class Time
    {
        static double s_Time;
        static double s_UnscaledTime;
        static float s_DeltaTime;
        internal static int s_FrameCount;

        public static float time => (float)s_Time;

        public static float deltaTime => s_DeltaTime;

        public static float timeScale { get; set; } = 1f;

        public static float realtimeSinceStartup => (float)s_UnscaledTime;

        internal static void BeginFrame()
        {
            s_FrameCount++;
            s_DeltaTime = Engine.FrameTime * timeScale;
            s_Time += s_DeltaTime;
            s_UnscaledTime += Engine.FrameTime;
        }

        internal static void Reset()
        {
            s_Time = 0;
            s_UnscaledTime = 0;
            s_DeltaTime = 0f;
            s_FrameCount = 0;
            timeScale = 1f;
        }
    }
}
