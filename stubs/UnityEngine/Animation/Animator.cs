// Stand-in for the Unity engine: Animator with states, triggers and clip events that the host gives it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
    }

    public class Animator : Behaviour
    {
        [Serializable] internal class State { public string name, next; public AnimationClip clip; }
        [Serializable] internal class Transition { public string trigger, to; }

        private RuntimeAnimatorController _controller;
        private List<State> states = new List<State>();
        private List<Transition> transitions = new List<Transition>();
        private List<string> triggers = new List<string>();
        private int current = -1, epoch;
        private float time;
        private bool fresh;

        // ---- stand-in only: the host builds the state machine ----

        /// <summary>A state with its own clip; a non-looping state goes to next when it ends. The first state is the default.</summary>
        public void AddState(string name, float length, bool loop = false, string next = null)
        {
            states.Add(new State { name = name, next = next, clip = new AnimationClip { name = name, length = length, isLooping = loop } });
        }

        /// <summary>An event on the state's clip: SendMessage(functionName, argument) on this object when the state's time passes time.</summary>
        public void AddEvent(string state, float time, string functionName, object argument = null)
        {
            int i = Index(state);
            if (i < 0) throw new ArgumentException("No state " + state);
            states[i].clip.AddEvent(time, functionName, argument);
        }

        /// <summary>A trigger that moves from any state to toState.</summary>
        public void AddTransition(string trigger, string toState) { transitions.Add(new Transition { trigger = trigger, to = toState }); }

        // ---- Unity API ----

        public bool isInitialized { get { return awoken && isActiveAndEnabled; } }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return _controller; }
            set { _controller = value; Rebind(); }
        }

        public void Rebind() { current = -1; time = 0f; triggers.Clear(); }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            int i = Index(stateName);
            if (i < 0) { Debug.LogWarning("Animator.GotoState: State could not be found: " + stateName); return; }
            if (!float.IsNegativeInfinity(normalizedTime)) Enter(i, normalizedTime);
            else if (i != current) Enter(i, 0f);
        }

        public void SetTrigger(string name) { if (!triggers.Contains(name)) triggers.Add(name); }
        public void ResetTrigger(string name) { triggers.Remove(name); }
        public void SetBool(string name, bool value) { }
        public void SetInteger(string name, int value) { }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            return Ready() ? new[] { new AnimatorClipInfo { clip = ClipOf(states[current]) } } : new AnimatorClipInfo[0];
        }

        // ---- running ----

        private int Index(string name) { return states.FindIndex(s => s.name == name || "Base Layer." + s.name == name); }

        // An override controller swaps a state's clip for the one it maps the clip's name to.
        private AnimationClip ClipOf(State s) { return (_controller as AnimatorOverrideController)?.Override(s.clip.name) ?? s.clip; }

        // The default state is entered when the animator first needs a state.
        private bool Ready()
        {
            if (states.Count == 0) return false;
            if (current < 0) Enter(0, 0f);
            return true;
        }

        private void Enter(int index, float normalizedTime)
        {
            current = index;
            time = normalizedTime * ClipOf(states[index]).length;
            fresh = true;
            epoch++;
        }

        internal override void EngineUpdate()
        {
            if (!Ready()) return;
            for (int i = 0; i < triggers.Count; i++)
            {
                string trigger = triggers[i];
                Transition tr = transitions.Find(x => x.trigger == trigger);
                int to = Index(tr != null ? tr.to : trigger);
                if (to < 0) continue;
                triggers.RemoveAt(i);
                Enter(to, 0f);
                return;
            }
            State s = states[current];
            AnimationClip clip = ClipOf(s);
            float from = time;
            bool inclusive = fresh;
            time += Time.deltaTime;
            fresh = false;
            int mark = epoch;
            clip.Fire(gameObject, from, time, inclusive, () => epoch == mark && !destroyed);
            if (epoch == mark && !clip.isLooping && time >= clip.length && s.next != null)
            {
                int n = Index(s.next);
                if (n >= 0) Enter(n, 0f);
            }
        }
    }
}
