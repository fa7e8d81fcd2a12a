using System;
using Egg.CameraSystem;
using Egg.Helpers;
using Egg.Managers;
using Egg.Player;
using Egg.Puke;
using UnityEngine;

namespace Start
{
    /// <summary>
    /// The Game scene, loaded under each level: the game manager with its puke database, the touch
    /// input, the camera rig that follows the player and the audio listener that follows the camera.
    /// </summary>
    public static class GameScene
    {
        public static void Build()
        {
            GameManager game = Make.Add<GameManager>("GameManager");
            game.pukeDatabase = ScriptableObject.CreateInstance<PukeDatabase>();
            foreach (PukeType type in Enum.GetValues(typeof(PukeType)))
            {
                if (type == PukeType.None) continue;
                game.pukeDatabase.pukeData.Add(new PukeDatabase.PukeData { type = type, groundMaterial = new Material { name = type + " puke" }, poolMaterial = new Material { name = type + " pool" } });
            }
            Ghosts.AddTo(game);

            Make.Add<PlayerInputController>("PlayerInputController");

            CameraController rig = Make.Add<CameraController>("Camera Rig");
            rig.transform.position = new Vector3(0f, 0f, -10f);
            rig.offset = new Vector2(0f, 2f);
            Camera camera = Make.Add<Camera>("Camera", rig.transform);
            camera.gameObject.tag = "MainCamera";
            camera.orthographicSize = 8f;

            Make.Add<AudioListenerHelper>("Audio Listener").gameObject.AddComponent<AudioListener>();
        }
    }
}
