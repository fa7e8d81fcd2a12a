// Stand-in for the Unity engine: Application, Screen, QualitySettings, Handheld and AndroidJNI of a phone build.
using System;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        internal static string dataPathOverride;
        static Application() { Engine.OnReset += () => quitRequested = false; }
        public static string persistentDataPath { get { return Engine.DataPath; } }
        public static string dataPath { get { return AppContext.BaseDirectory; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return true; } }
        public static string version { get { return "1.0"; } }
        public static string identifier { get { return "no.sollavik.eggggg"; } }
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        /// <summary>Set by Quit; the host program stops its loop when it sees it.</summary>
        public static bool quitRequested { get; private set; }
        public static void Quit() { quitRequested = true; Debug.Log("Application.Quit"); }
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }
    }

    public struct Resolution
    {
        public int width, height, refreshRate;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
        public static float dpi { get { return 320f; } }
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
        public static int antiAliasing { get; set; }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) { }
    }

    public enum AndroidActivityIndicatorStyle { DontShow = -1, Large = 0, Inversed = 1, Small = 2, InversedSmall = 3 }

    public static class Handheld
    {
        public static bool activityIndicatorShown { get; private set; }
        public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { }
        public static void StartActivityIndicator() { activityIndicatorShown = true; }
        public static void StopActivityIndicator() { activityIndicatorShown = false; }
        public static void Vibrate() { }
    }

    /// <summary>No Java VM here: every class and field lookup answers 0, so SDK level reads 0.</summary>
    public static class AndroidJNI
    {
        public static IntPtr FindClass(string name) { return IntPtr.Zero; }
        public static IntPtr GetStaticFieldID(IntPtr clazz, string name, string sig) { return IntPtr.Zero; }
        public static int GetStaticIntField(IntPtr clazz, IntPtr fieldID) { return 0; }
    }
}
