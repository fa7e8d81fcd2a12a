// Stand-in for the Google Analytics plug-in: the hit client, which logs each hit and keeps it in memory (nothing is sent).
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace GoogleAnalytics
{
    public static class Client
    {
        private static readonly List<string> hits = new List<string>();
        private static readonly ReadOnlyCollection<string> readOnlyHits = hits.AsReadOnly();

        static Client() { Engine.OnReset += () => { hits.Clear(); IsTracking = false; }; }

        /// <summary>Stand-in only: every hit since Engine.Reset, e.g. "event Level/level1/Complete/-1", "screen Egg.UI.Panels.SettingsPanel".</summary>
        public static ReadOnlyCollection<string> Hits { get { return readOnlyHits; } }
        public static bool IsTracking { get; private set; }

        public static void StartTracking() { IsTracking = true; Debug.Log("GoogleAnalytics: tracking started"); }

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
            hits.Add(hit);
            Debug.Log("GoogleAnalytics: " + hit);
        }
    }
}
