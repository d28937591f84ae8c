// Stand-in for Unity's UnityEngine.Time: frame time driven by StandIn.RunFrame (fixed frames of StandIn.FrameSeconds).
namespace UnityEngine
{
    public static class Time
    {
        private static float s_Time;
        private static float s_UnscaledTime;
        private static int s_FrameCount;
        private static float s_TimeScale = 1f;
        private static float s_FixedTime;
        private static bool s_InFixedStep;

        /// <summary>Runs the fixed steps that fit up to the frame's time (FixedUpdate; deltaTime is fixedDeltaTime meanwhile).</summary>
        internal static void RunFixedSteps(System.Action step)
        {
            if (fixedDeltaTime <= 0f) return;
            while (s_FixedTime + fixedDeltaTime <= s_Time + 1e-5f)
            {
                s_FixedTime += fixedDeltaTime;
                s_InFixedStep = true;
                try { step(); }
                finally { s_InFixedStep = false; }
            }
        }

        public static float time { get { return s_Time; } }
        public static float unscaledTime { get { return s_UnscaledTime; } }
        public static float deltaTime { get { return s_InFixedStep ? fixedDeltaTime : StandIn.FrameSeconds * s_TimeScale; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float unscaledDeltaTime { get { return StandIn.FrameSeconds; } }
        public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = value; } }
        public static int frameCount { get { return s_FrameCount; } }

        /// <summary>The frames' unscaled time (the stand-in's clock is its frames, so runs are repeatable).</summary>
        public static float realtimeSinceStartup { get { return s_UnscaledTime; } }

        internal static void Advance(float frameSeconds)
        {
            s_Time += frameSeconds * s_TimeScale;
            s_UnscaledTime += frameSeconds;
            s_FrameCount++;
        }

        internal static void Reset()
        {
            s_Time = 0f;
            s_UnscaledTime = 0f;
            s_FrameCount = 0;
            s_TimeScale = 1f;
            s_FixedTime = 0f;
            fixedDeltaTime = 0.02f;
        }
    }
}
