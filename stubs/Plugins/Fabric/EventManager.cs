// Stand-in for the Fabric audio middleware: the event manager, which keeps the audio state events set and logs each call (no sound).
using System.Collections.Generic;
using UnityEngine;

namespace Fabric
{
    public enum EventAction { PlaySound, StopSound, PauseSound, UnpauseSound, SetSwitch, AdvanceSequence, ResetSequence }

    /// <summary>
    /// State: events playing (name and object; a one-shot stays listed until stopped or its object is destroyed,
    /// a new track under "Music/" stops the last). Cleared by Engine.Reset.
    /// </summary>
    public class EventManager
    {
        private static EventManager instance;

        private readonly List<KeyValuePair<string, GameObject>> playing = new List<KeyValuePair<string, GameObject>>();

        static EventManager() { Engine.OnReset += () => instance = null; }

        public static EventManager Instance { get { return instance ?? (instance = new EventManager()); } }

        public bool PostEvent(string eventName) { return PostEvent(eventName, EventAction.PlaySound, null, null); }
        public bool PostEvent(string eventName, GameObject parentGameObject) { return PostEvent(eventName, EventAction.PlaySound, null, parentGameObject); }

        /// <summary>The parameter is the switch name for SetSwitch; a null object means every object for StopSound.</summary>
        public bool PostEvent(string eventName, EventAction action, object parameter = null, GameObject parentGameObject = null)
        {
            Debug.Log("Fabric: " + (action == EventAction.PlaySound ? "PostEvent" : action.ToString()) + " " + eventName
                + (parameter != null ? " " + parameter : "") + (parentGameObject != null ? " on " + parentGameObject.name : ""));
            switch (action)
            {
                case EventAction.PlaySound:
                    if (eventName.StartsWith("Music/")) playing.RemoveAll(p => p.Key.StartsWith("Music/"));
                    if (!IsPlaying(eventName, parentGameObject)) playing.Add(new KeyValuePair<string, GameObject>(eventName, parentGameObject));
                    break;
                case EventAction.StopSound:
                    playing.RemoveAll(p => p.Key == eventName && (parentGameObject == null || p.Value == parentGameObject));
                    break;
            }
            return true;
        }

        public void SetParameter(string eventName, string parameterName, float value, GameObject parentGameObject)
        {
            Debug.Log("Fabric: SetParameter " + eventName + " " + parameterName + "=" + value + (parentGameObject != null ? " on " + parentGameObject.name : ""));
        }

        public void SetGlobalParameter(string parameterName, float value)
        {
            Debug.Log("Fabric: SetGlobalParameter " + parameterName + "=" + value);
        }

        /// <summary>Moves the mix to a named snapshot (e.g. "Paused", "Unpaused", "Muted") over the given seconds.</summary>
        public void TransitionToSnapshot(string snapshotName, float transitionTime)
        {
            Debug.Log("Fabric: TransitionToSnapshot " + snapshotName + " in " + transitionTime + "s");
        }

        // ---- stand-in only: reading the state ----

        public bool IsPlaying(string eventName, GameObject parentGameObject = null)
        {
            playing.RemoveAll(p => !ReferenceEquals(p.Value, null) && p.Value == null);
            return playing.Exists(p => p.Key == eventName && (parentGameObject == null || p.Value == parentGameObject));
        }
    }
}
