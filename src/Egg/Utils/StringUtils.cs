/*
 * Turns seconds into "mm:ss" or "mm:ss:fff" text and parses it back: 75.5 gives "01:15" or
 * "01:15:500", and "01:15:500" with fractions gives 75.5.
 */
using UnityEngine;

namespace Egg.Utils {
  public static class StringUtils {

    public static string FormatTimeToString(this float time, bool isUsingFractions = false) {
      int minutes = Mathf.FloorToInt(time / 60);
      // Minutes are not wrapped into hours, so 3600 gives "60:00".
      int seconds = Mathf.FloorToInt(time % 60);

      if(isUsingFractions) {
        int fraction = Mathf.FloorToInt(time * 1000) % 1000;
        return string.Format("{0:00}:{1:00}:{2:000}", minutes, seconds, fraction);
      }

      return string.Format("{0:00}:{1:00}", minutes, seconds);
    }

		public static float StringTimeToFloat(string value, char delim=':', bool isUsingFractions = false) {
      string[] split = value.Split(delim);
      int minutes = int.Parse(split[0]);
      int seconds = int.Parse(split[1]);
      int fraction = 0;
      if (isUsingFractions) {
        // A missing or non-numeric third part leaves the fraction at 0.
        try {
          fraction = int.Parse(split[2]);
        }
        catch(System.Exception) {

        }
      }

      return minutes*60 + seconds + fraction/1000f;
		}

  }
}
