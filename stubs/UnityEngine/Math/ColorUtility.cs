// Stand-in for the Unity engine: ColorUtility.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Only parsing is offered here; Unity's ColorUtility also formats colors with ToHtmlStringRGB
    /// and ToHtmlStringRGBA.
    /// </summary>
    public static class ColorUtility
    {
        static readonly Dictionary<string, string> names = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            {"red", "FF0000"}, {"cyan", "00FFFF"}, {"blue", "0000FF"}, {"darkblue", "0000A0"}, {"lightblue", "ADD8E6"},
            {"purple", "800080"}, {"yellow", "FFFF00"}, {"lime", "00FF00"}, {"fuchsia", "FF00FF"}, {"white", "FFFFFF"},
            {"silver", "C0C0C0"}, {"grey", "808080"}, {"black", "000000"}, {"orange", "FFA500"}, {"brown", "A52A2A"},
            {"maroon", "800000"}, {"green", "008000"}, {"olive", "808000"}, {"navy", "000080"}, {"teal", "008080"},
            {"aqua", "00FFFF"}, {"magenta", "FF00FF"},
        };

        public static bool TryParseHtmlString(string html, out Color color)
        {
            color = new Color(1f, 1f, 1f, 1f);
            if (string.IsNullOrEmpty(html)) return false;
            string hex;
            if (html[0] == '#') hex = html.Substring(1);
            else if (!names.TryGetValue(html, out hex)) return false;
            if (hex.Length == 3 || hex.Length == 4)
            {
                var sb = new System.Text.StringBuilder();
                foreach (char ch in hex) sb.Append(ch).Append(ch);
                hex = sb.ToString();
            }
            if (hex.Length == 6) hex += "FF";
            if (hex.Length != 8 || !uint.TryParse(hex, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out uint v)) return false;
            color = new Color32((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
            return true;
        }
    }
}
