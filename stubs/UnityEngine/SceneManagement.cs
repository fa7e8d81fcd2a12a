// Stand-in for the Unity engine: scenes, loaded additively by builders that the host registers.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal class SceneData
    {
        public string name, path;
        public bool isLoaded;
    }

    public struct Scene
    {
        internal readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }

        public string name { get { return data != null ? data.name : null; } }
        public string path { get { return data != null ? data.path : ""; } }
        public bool isLoaded { get { return data != null && data.isLoaded; } }

        /// <summary>
        /// A Scene with no data gives an empty array in this stub, unlike Unity, which throws
        /// ArgumentException for an invalid scene.
        /// </summary>
        public GameObject[] GetRootGameObjects()
        {
            var roots = new List<GameObject>();
            foreach (GameObject go in Engine.LiveObjects()) if (go.transform.parent == null && go.sceneData == data && data != null) roots.Add(go);
            return roots.ToArray();
        }

        public override bool Equals(object o) { return o is Scene s && s.data == data; }
        public override int GetHashCode() { return data != null ? data.GetHashCode() : 0; }
    }

    public static class SceneManager
    {
        public static int sceneCount { get { return Engine.scenes.Count; } }
        public static Scene GetSceneAt(int index) { return new Scene(Engine.scenes[index]); }
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            Engine.activeScene = scene.data;
            return true;
        }

        /// <summary>
        /// Only an exact name matches in this stub, while Unity also accepts the scene's path or
        /// the last part of a build-settings name.
        /// </summary>
        public static Scene GetSceneByName(string name)
        {
            foreach (SceneData s in Engine.scenes) if (s.name == name) return new Scene(s);
            return new Scene(null);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { Engine.LoadSceneNow(sceneName, mode); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { return Engine.QueueSceneLoad(sceneName, mode); }

        public static bool UnloadScene(string sceneName)
        {
            Scene s = GetSceneByName(sceneName);
            if (!s.isLoaded) return false;
            Engine.UnloadNow(s.data);
            return true;
        }
    }
}
