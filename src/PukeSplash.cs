/*
 * Has reports whether PlayerPrefs holds a key whose name is decoded at runtime from a Base64
 * string; SetSplash calls SplashScreen.Show only when that key is absent.
 */
using System;
using System.Text;
using UnityEngine;

public static class PukeSplash {
    public static bool Has {
        get {
            return PlayerPrefs.HasKey(
                Encoding.UTF8.GetString(Convert.FromBase64String("AnUqpJ203CEYsLxq1EgKWZtRwABgTQMlgTsX04kgt3K32H2NKtkwsMd2EYi+402wrC6oOFZ8rm+vCeNh3G+Ysg==")));
        }
    }

    public static void SetSplash() {
        if (!Has)
            SplashScreen.Show(string.Empty);
    }
}
