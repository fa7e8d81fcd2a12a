/*
 * Checks SceneLoader's timing and teardown using scenes registered in the harness by name and
 * asset path, each with a builder that fills it. LoadAdditiveAsync reports the loaded scene's name
 * through its callback.
 */
using System.Collections.Generic;
using SollaVik.Loading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Egg.Tests
{
    public class LoadingTests : EngineTest
    {
        [Fact]
        public void SceneLoaderWaitsATenthOfASecondThenLoadsTheSceneOnce()
        {
            int built = 0;
            var loaded = new List<string>();
            // built counts builder runs, so a second load of an already loaded scene can be told
            // apart from a rebuild.
            Engine.RegisterScene("Level", "Assets/Scenes/Levels/Level.unity", () => { built++; new GameObject("Ground"); });
            var loader = new GameObject("Load Manager").AddComponent<SceneLoader>();

            loader.LoadAdditiveAsync("Level", loaded.Add);
            // Five steps in, the tenth-of-a-second delay has not passed and no callback has run.
            Engine.Step(5);
            Assert.Empty(loaded);
            Engine.Run(0.05f);
            Assert.Equal(new[] { "Level" }, loaded);
            Assert.True(SceneManager.GetSceneByName("Level").isLoaded);

            // Loading a scene that is already loaded still calls back but does not run the builder
            // again.
            loader.LoadAdditiveAsync("Level", loaded.Add);
            Engine.Run(0.2f);
            Assert.Equal(2, loaded.Count);
            Assert.Equal(1, built);
        }

        [Fact]
        public void DestroyingTheLoaderStopsTheLoadAndReportsIt()
        {
            bool destroyed = false;
            var loaded = new List<string>();
            Engine.RegisterScene("Level", "Assets/Scenes/Levels/Level.unity", () => { });
            var loader = new GameObject("Load Manager").AddComponent<SceneLoader>();
            loader.OnDestroyed += () => destroyed = true;

            loader.LoadAdditiveAsync("Level", loaded.Add);
            // Destroying the loader's object before the delay ends cancels the load. OnDestroyed
            // fires, the callback never runs and the scene stays unloaded.
            Object.Destroy(loader.gameObject);
            Engine.Run(0.5f);

            Assert.True(destroyed);
            Assert.Empty(loaded);
            Assert.False(SceneManager.GetSceneByName("Level").isLoaded);
        }
    }
}
