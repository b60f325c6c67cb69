// Stand-in for UnityEngine.Time (Unity engine): the simulated clock the engine advances by 1/60 s per frame.
namespace UnityEngine
{
    public static class Time
    {
        internal static double now, levelLoadTime;
        internal static int frames;
        internal const float FrameStep = 1f / 60f;

        public static float time => (float)now;
        public static float deltaTime => FrameStep;
        public static float realtimeSinceStartup => (float)now;
        public static float timeSinceLevelLoad => (float)(now - levelLoadTime);
        public static int frameCount => frames;
    }
}
