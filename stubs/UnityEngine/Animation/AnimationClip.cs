// Stand-in for the Unity engine: AnimationClip with its events, RuntimeAnimatorController and AnimatorOverrideController.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class AnimationEvent
    {
        public float time;
        public string functionName = "";
        internal object argument;
    }

    public class AnimationClip : Object
    {
        private AnimationEvent[] _events = new AnimationEvent[0];

        // Unity reads these from the clip asset; here the host sets them.
        public float length { get; set; }
        public bool isLooping { get; set; }

        public void AddEvent(AnimationEvent evt) { _events = _events.Concat(new[] { evt }).OrderBy(e => e.time).ToArray(); }

        /// <summary>Stand-in only: an event that sends functionName with the argument (or, with none, the AnimationEvent).</summary>
        public void AddEvent(float time, string functionName, object argument = null)
        {
            AddEvent(new AnimationEvent { time = time, functionName = functionName, argument = argument });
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

    public class RuntimeAnimatorController : Object { }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        private readonly Dictionary<string, AnimationClip> overrides = new Dictionary<string, AnimationClip>();

        /// <summary>The overriding clip for the original clip of that name.</summary>
        public AnimationClip this[string name] { set { overrides[name] = value; } }

        internal AnimationClip Override(string name)
        {
            AnimationClip c;
            return overrides.TryGetValue(name, out c) && c != null ? c : null;
        }
    }
}
