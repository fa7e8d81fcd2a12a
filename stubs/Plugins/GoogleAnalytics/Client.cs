// Stand-in for the Google Analytics plug-in: the hit client, which logs each hit (nothing is sent).
using UnityEngine;

namespace GoogleAnalytics
{
    /// <summary>
    /// Writes each hit to the Unity log and sends nothing, unlike the real tracking client.
    /// </summary>
    public static class Client
    {
        public static void StartTracking() { Debug.Log("GoogleAnalytics: tracking started"); }

        public static void SendEventHit(string category, string action, string label = "", int value = -1, bool nonInteraction = false)
        {
            Send("event " + category + "/" + action + "/" + label + "/" + value + (nonInteraction ? " (non-interaction)" : ""));
        }

        public static void SendUserTimingHit(string category, string variable, int milliseconds, string label)
        {
            Send("timing " + category + "/" + variable + "/" + milliseconds + "/" + label);
        }

        public static void SendScreenHit(string screenName) { Send("screen " + screenName); }

        private static void Send(string hit)
        {
            Debug.Log("GoogleAnalytics: " + hit);
        }
    }
}
