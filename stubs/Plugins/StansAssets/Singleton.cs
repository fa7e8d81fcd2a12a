// Stand-in for Stan's Assets plug-ins: the SA.Pattern MonoBehaviour singleton and next-frame delivery of service answers.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SA.Pattern
{
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        static Singleton() { Engine.OnReset += () => instance = null; }

        /// <summary>The one in the scene, else a new one on its own GameObject kept across scene loads.</summary>
        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>() ?? new GameObject(typeof(T).Name).AddComponent<T>();
                    DontDestroyOnLoad(instance.gameObject);
                }
                return instance;
            }
        }
    }

    /// <summary>Answers from a native service arrive on a later frame; this runs them on the next Engine frame.</summary>
    internal static class NextFrame
    {
        private static readonly List<KeyValuePair<int, Action>> queue = new List<KeyValuePair<int, Action>>();

        static NextFrame()
        {
            Engine.OnReset += queue.Clear;
            Engine.OnFrame += Run;
        }

        public static void Post(Action action) { queue.Add(new KeyValuePair<int, Action>(Time.frameCount, action)); }

        private static void Run()
        {
            var due = queue.FindAll(p => p.Key < Time.frameCount);
            queue.RemoveAll(p => p.Key < Time.frameCount);
            foreach (var p in due)
            {
                try { p.Value(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
