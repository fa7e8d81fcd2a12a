/*
 * Loads a scene additively inside a coroutine on this component and reports the scene name through
 * an optional callback. A scene that is already loaded is not loaded a second time. OnDestroyed
 * lets other code learn when this loader's component is destroyed.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SollaVik.Loading
{
    public class SceneLoader : MonoBehaviour
    {
        public Action OnDestroyed;

        public void LoadAdditiveAsync(string sceneName, Action<string> onSceneLoaded = null)
        {
            StartCoroutine(AdditiveAsync(sceneName, onSceneLoaded));
        }

        private IEnumerator AdditiveAsync(string sceneName, Action<string> onSceneLoaded = null)
        {
            // Waits a tenth of a second before checking whether the scene is loaded.
            yield return new WaitForSeconds(0.1f);

            var scene = SceneManager.GetSceneByName(sceneName);
            // If the scene is already loaded, the callback runs at once and no second copy is
            // loaded.
            if (scene.isLoaded)
            {
                if (onSceneLoaded != null)
                {
                    onSceneLoaded(sceneName);
                }
                yield break;
            }

            var start = DateTime.Now.Ticks;

            AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
            yield return asyncLoad;

            // DateTime ticks are 100 nanoseconds each, so 10,000 ticks make one millisecond. For
            // example, 25,000,000 ticks logs 2500ms.
            D.Log("loaded scene: " + sceneName + " used: " + ((DateTime.Now.Ticks - start) / 10000f) + "ms");

            if (onSceneLoaded != null && asyncLoad != null)
            {
                onSceneLoaded(sceneName);
            }
        }

        private void OnDestroy()
        {
            if (OnDestroyed != null)
                OnDestroyed();
        }
    }
}
