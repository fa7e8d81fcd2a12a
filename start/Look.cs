using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Start
{
    /// <summary>Prints what a player would see: the loaded scenes and the active objects.</summary>
    public static class Look
    {
        public static void Print()
        {
            Console.WriteLine("time " + Time.time.ToString("0.00") + "s");
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                Scene scene = SceneManager.GetSceneAt(i);
                Console.WriteLine("scene " + scene.name + ": " + string.Join(", ", Array.ConvertAll(scene.GetRootGameObjects(), go => go.name)));
            }
        }
    }
}
