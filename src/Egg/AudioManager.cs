/*
 * A static wrapper that turns every sound request into a call on the Fabric EventManager
 * singleton, passing the event name, the action and, where given, the GameObject the sound belongs
 * to. Nothing is stored here, and each call goes straight through, so the middleware receives
 * requests in the order they are made.
 */
using Fabric;
using UnityEngine;

namespace Egg
{
    /// <summary>
    /// The game's one way to sound: each call is handed to the audio middleware's event manager
    /// with the object that plays it.
    /// </summary>
    public static class AudioManager
    {
        private const string MUSIC_PREFIX = "Music/";
        private const string SFX_GROUP = "SFX";

        /// <summary>
        /// The source defaults to null, so a caller that passes nothing posts the event without an
        /// object, as StopSound does too.
        /// </summary>
        public static void PlaySound(string eventName, GameObject source = null)
        {
            EventManager.Instance.PostEvent(eventName, EventAction.PlaySound, null, source);
        }

        public static void StopSound(string eventName, GameObject source = null)
        {
            EventManager.Instance.PostEvent(eventName, EventAction.StopSound, null, source);
        }

        /// <summary>
        /// The switch name goes in the PostEvent slot that PlaySound and StopSound leave null.
        /// </summary>
        public static void SwitchSound(string eventName, string switchName, GameObject source)
        {
            EventManager.Instance.PostEvent(eventName, EventAction.SetSwitch, switchName, source);
        }

        public static void SetParameter(string eventName, string parameterName, float value, GameObject source)
        {
            EventManager.Instance.SetParameter(eventName, parameterName, value, source);
        }

        public static void AdvanceSequence(string eventName)
        {
            EventManager.Instance.PostEvent(eventName, EventAction.AdvanceSequence);
        }

        public static void ResetSequence(string eventName)
        {
            EventManager.Instance.PostEvent(eventName, EventAction.ResetSequence);
        }

        public static void StartMusic(string track)
        {
            // Music events are named by prefix, so StartMusic("Level1") posts "Music/Level1", by
            // name only, with no action or object given.
            EventManager.Instance.PostEvent(MUSIC_PREFIX + track);
        }

        public static void TransitionToSnapshot(string snapshotName, float transitionTime)
        {
            EventManager.Instance.TransitionToSnapshot(snapshotName, transitionTime);
        }

        public static void TogglePauseSFX(bool isPaused)
        {
            // True posts PauseSound and false posts UnpauseSound, both to the single "SFX" name,
            // so one call covers whatever the middleware groups under it.
            EventManager.Instance.PostEvent(SFX_GROUP, isPaused ? EventAction.PauseSound : EventAction.UnpauseSound);
        }
    }
}
