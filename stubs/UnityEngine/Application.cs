// Stand-in for the Unity engine: Application, Screen, Handheld and AndroidJNI of a phone build.
using System;

namespace UnityEngine
{
    public static class Application
    {
        internal static string dataPathOverride;
        static Application() { Engine.OnReset += () => quitRequested = false; }
        public static string persistentDataPath { get { return Engine.DataPath; } }
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>Set by Quit; the host program stops its loop when it sees it.</summary>
        public static bool quitRequested { get; private set; }
        public static void Quit() { quitRequested = true; Debug.Log("Application.Quit"); }
    }

    public struct Resolution
    {
        public int width, height;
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
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public enum AndroidActivityIndicatorStyle { Large = 0 }

    public static class Handheld
    {
        public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { }
        public static void StartActivityIndicator() { }
        public static void StopActivityIndicator() { }
    }

    /// <summary>No Java VM here: every class and field lookup answers 0, so SDK level reads 0.</summary>
    public static class AndroidJNI
    {
        public static IntPtr FindClass(string name) { return IntPtr.Zero; }
        public static IntPtr GetStaticFieldID(IntPtr clazz, string name, string sig) { return IntPtr.Zero; }
        public static int GetStaticIntField(IntPtr clazz, IntPtr fieldID) { return 0; }
        public static void DeleteLocalRef(IntPtr obj) { }
    }
}
