// Stand-in for the Unity engine: Time, advanced by the Engine loop one fixed frame at a time.
namespace UnityEngine
{
    public static class Time
    {
        private static float _deltaTime, _timeScale = 1f;

        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; }
        public static float fixedTime { get; internal set; }
        public static int frameCount { get; private set; }
        public static float deltaTime { get { return Engine.inFixedStep ? fixedDeltaTime : _deltaTime; } }
        public static float timeScale { get { return _timeScale; } set { _timeScale = Mathf.Max(0f, value); } }

        internal static void ResetClock()
        {
            time = unscaledTime = realtimeSinceStartup = unscaledDeltaTime = fixedTime = _deltaTime = 0f;
            frameCount = 0;
            _timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }

        internal static void Advance(float frame)
        {
            frameCount++;
            unscaledDeltaTime = frame;
            unscaledTime += frame;
            // realtimeSinceStartup follows the simulated frames here, not the wall clock as in
            // Unity.
            realtimeSinceStartup += frame;
            _deltaTime = frame * _timeScale;
            time += _deltaTime;
        }
    }
}
