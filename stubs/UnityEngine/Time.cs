// Stand-in for the Unity engine: frame time, advanced by EngineLoop.RunFrame.
namespace UnityEngine
{
    /// <summary>
    /// Advance adds each step scaled by timeScale with no cap, unlike Unity, which limits deltaTime
    /// to maximumDeltaTime.
    /// </summary>
    public static class Time
    {
        internal static float s_Time, s_DeltaTime, s_UnscaledDeltaTime, s_Unscaled, s_FixedTime;
        internal static int s_FrameCount;

        public static float time { get { return s_Time; } }
        public static float deltaTime { get { return s_DeltaTime; } }
        public static float realtimeSinceStartup { get { return s_Unscaled; } }
        public static float fixedTime { get { return s_FixedTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get { return s_FrameCount; } }

        internal static void Advance(float dt)
        {
            s_FrameCount++;
            s_UnscaledDeltaTime = dt;
            s_Unscaled += dt;
            s_DeltaTime = dt * timeScale;
            s_Time += s_DeltaTime;
        }
    }
}
