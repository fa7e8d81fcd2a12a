using UnityEngine;

namespace Start
{
    /// <summary>
    /// The scenes the game loads, each built as its scene file would hold it: the fewest objects
    /// that the scripts find or read.
    /// </summary>
    public static class Scenes
    {
        /// <summary>The first scene of the build.</summary>
        public static string FirstScene = "Main";

        public static void RegisterAll()
        {
            Engine.RegisterScene("Main", "Assets/Scenes/Main.unity", MainScene.Build);
            Engine.RegisterScene("UI", "Assets/Scenes/UI.unity", UiScene.Build);
            Engine.RegisterScene("Audio", "Assets/Scenes/Audio.unity", AudioScene.Build);
            Engine.RegisterScene("Game", "Assets/Scenes/Game.unity", GameScene.Build);
            LevelScenes.RegisterAll();
        }

        /// <summary>Starts the game as the player does: the scenes registered, the first one loaded.</summary>
        public static void Boot()
        {
            RegisterAll();
            UnityEngine.SceneManagement.SceneManager.LoadScene(FirstScene);
        }
    }
}
