/*
 * Reads the Android SDK level through JNI and maps it to a device quality tier, which Init uses
 * once to choose a 30 or 60 frame-rate target.
 */
using System;
using Egg.UI;
using Egg.UI.Panels;
using UnityEngine;

namespace Egg.Managers
{

    public static class QualityManager
    {
        public enum DeviceQuality
        { 
            Shit,
            Low = 5,
            Medium = 10,
            High = 20
        }

        private static bool isInited = false;
        public static DeviceQuality Quality
        {
            get
            {
                // Thresholds are exclusive: above 23 is High, exactly 23 Medium, 20 to 22 Low, and
                // 19 or below Shit. For example, SDK 21 gives Low.
                int sdkLevelLow = 19;
                int sdkLevelMedium = 22;
                int sdkLevelHigh = 23;
                // Each read of Quality makes a fresh JNI call, so Init queries the SDK level more
                // than once.
                int sdkLevel = GetSDKLevel();
                if (sdkLevel > sdkLevelHigh)
                        return DeviceQuality.High;
                    else if (sdkLevel > sdkLevelMedium)
                        return DeviceQuality.Medium;
                    else if (sdkLevel > sdkLevelLow)
                        return DeviceQuality.Low;
                    else
                        return DeviceQuality.Shit;
                
                   
            }
        }

        public static int GetSDKLevel()
        {
            // Reads the static Build.VERSION.SDK_INT field, then releases the local class
            // reference.
            IntPtr clazz = AndroidJNI.FindClass("android.os.Build$VERSION");
            IntPtr fieldID = AndroidJNI.GetStaticFieldID(clazz, "SDK_INT", "I");
            int sdkVersion = AndroidJNI.GetStaticIntField(clazz, fieldID);
            AndroidJNI.DeleteLocalRef(clazz);
            return sdkVersion;
        }


        public static void Init()
        {
            if (isInited)
                return;

            isInited = true;

            // Tiers below Medium get 30 FPS; for example, SDK 23 maps to Medium and gets 60.
            if (Quality < DeviceQuality.Medium)
            {
                Application.targetFrameRate = 30;
            }
            else
            {
                Application.targetFrameRate = 60;
            }

            D.Log("Device quality is set to " + Quality + ". FPS set to " + Application.targetFrameRate + " and resolution: " + Screen.currentResolution.width + "x" + Screen.currentResolution.height);
        }
    }

}
