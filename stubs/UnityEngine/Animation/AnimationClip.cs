// Stand-in for the Unity engine: AnimationClip with its events, RuntimeAnimatorController and AnimatorOverrideController.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class AnimationEvent
    {
        public float time;
        public string functionName = "", stringParameter = "";
        public float floatParameter;
        public int intParameter;
        public Object objectReferenceParameter;
        internal object argument;
    }

    public class AnimationClip : Object
    {
        private AnimationEvent[] _events = new AnimationEvent[0];

        // Unity reads these from the clip asset; here the host sets them.
        public float length { get; set; }
        public bool isLooping { get; set; }

        public AnimationEvent[] events
        {
            get { return (AnimationEvent[])_events.Clone(); }
            set { _events = (value ?? new AnimationEvent[0]).OrderBy(e => e.time).ToArray(); }
        }

        public void AddEvent(AnimationEvent evt) { events = _events.Concat(new[] { evt }).ToArray(); }

        /// <summary>Stand-in only: an event that sends functionName with the argument (or, with none, the AnimationEvent).</summary>
        public void AddEvent(float time, string functionName, object argument = null)
        {
            var e = new AnimationEvent { time = time, functionName = functionName, argument = argument };
            if (argument is string s) e.stringParameter = s;
            else if (argument is float f) e.floatParameter = f;
            else if (argument is int || argument is Enum) e.intParameter = Convert.ToInt32(argument);
            else if (argument is Object o) e.objectReferenceParameter = o;
            AddEvent(e);
        }

        /// <summary>Sends the events in (from, to] - [from, to] when inclusive - on each loop when looping, while still() holds.</summary>
        internal void Fire(GameObject target, float from, float to, bool inclusive, Func<bool> still)
        {
            if (_events.Length == 0 || to < from) return;
            int first = 0, last = 0;
            if (isLooping && length > 0f) { first = (int)Math.Floor(from / length); last = Math.Min((int)Math.Floor(to / length), first + 1000); }
            for (int k = first; k <= last; k++)
                foreach (AnimationEvent e in _events)
                {
                    float t = k * length + e.time;
                    if (!(t > from || (inclusive && t == from)) || t > to) continue;
                    target.SendMessage(e.functionName, e.argument ?? e, SendMessageOptions.DontRequireReceiver);
                    if (!still()) return;
                }
        }
    }

    public class RuntimeAnimatorController : Object
    {
        /// <summary>Stand-in only: the clips the host gives the controller.</summary>
        public List<AnimationClip> clips = new List<AnimationClip>();

        public virtual AnimationClip[] animationClips { get { return clips.ToArray(); } }
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        private readonly Dictionary<string, AnimationClip> overrides = new Dictionary<string, AnimationClip>();

        public AnimatorOverrideController() { }
        public AnimatorOverrideController(RuntimeAnimatorController controller) { runtimeAnimatorController = controller; }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        /// <summary>The overriding clip for the original clip of that name, else the original.</summary>
        public AnimationClip this[string name]
        {
            get { return Override(name) ?? runtimeAnimatorController?.animationClips.FirstOrDefault(c => c != null && c.name == name); }
            set { overrides[name] = value; }
        }
        public AnimationClip this[AnimationClip clip] { get { return this[clip.name]; } set { this[clip.name] = value; } }

        public override AnimationClip[] animationClips
        {
            get { return runtimeAnimatorController == null ? new AnimationClip[0] : runtimeAnimatorController.animationClips.Select(c => Override(c.name) ?? c).ToArray(); }
        }

        internal AnimationClip Override(string name)
        {
            AnimationClip c;
            return overrides.TryGetValue(name, out c) && c != null ? c : null;
        }
    }
}
