// Stand-in for the Unity engine: the legacy Animation component and AnimationState, playing clips and their events.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AnimationState
    {
        internal AnimationClip _clip;
        internal bool playing, fresh;

        public string name { get; set; }
        public float time { get; set; }
        public float length { get { return _clip.length; } }
        public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }
    }

    public class Animation : Behaviour
    {
        public AnimationClip clip;
        private List<AnimationState> states = new List<AnimationState>();
        private bool autoPlayed;

        public AnimationState this[string name] { get { return State(name); } }
        public bool isPlaying { get { return states.Exists(s => s.playing); } }

        public void AddClip(AnimationClip clip, string newName)
        {
            AnimationState s = states.Find(x => x.name == newName);
            if (s == null) states.Add(new AnimationState { name = newName, _clip = clip }); else s._clip = clip;
        }

        public bool Play() { return clip != null && Play(clip.name); }

        /// <summary>Stops the others; a state already playing goes on from where it is.</summary>
        public bool Play(string animation)
        {
            AnimationState s = State(animation);
            if (s == null) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
            foreach (AnimationState o in states) if (o != s && o.playing) { o.playing = false; o.time = 0f; }
            if (!s.playing) { s.playing = true; s.fresh = true; }
            return true;
        }

        // The default clip has a state of its name even when it was not added.
        private AnimationState State(string name)
        {
            AnimationState s = states.Find(x => x.name == name);
            if (s == null && clip != null && clip.name == name) states.Add(s = new AnimationState { name = name, _clip = clip });
            return s;
        }

        internal override void EngineUpdate()
        {
            // The default clip starts on the first update whenever it is set. Unity's component
            // has a playAutomatically switch that can turn this off.
            if (!autoPlayed) { autoPlayed = true; if (clip != null && !isPlaying) Play(); }
            foreach (AnimationState s in states.ToArray())
            {
                if (!s.playing) continue;
                float from = s.time;
                bool inclusive = s.fresh;
                // Time always advances at speed 1, because this AnimationState has no speed,
                // wrapMode or weight.
                s.time += Time.deltaTime;
                s.fresh = false;
                s._clip.Fire(gameObject, from, s.time, inclusive, () => s.playing && !destroyed);
                if (s.playing && !s._clip.isLooping && s.time >= s.length) { s.playing = false; s.time = 0f; }
            }
        }
    }
}
