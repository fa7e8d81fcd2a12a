using Egg.Ghost;
using Egg.Managers;
using UnityEngine;

namespace Start
{
    /// <summary>The ghost replays: a GhostManager prefab that the Game scene's GameManager makes after each level load.</summary>
    public static class Ghosts
    {
        /// <summary>The ghost prefab is a sprite in the ghost material (tinted with the level's ghost colour) and an animator.</summary>
        public static GhostManager AddTo(GameManager game)
        {
            GhostManager ghosts = Make.Prefab("GhostManager").AddComponent<GhostManager>();
            ghosts.ghostMaterial = new Material { name = "Ghost" };
            ghosts.ghostPrefab = Make.Prefab("Ghost");
            ghosts.ghostPrefab.AddComponent<SpriteRenderer>().sharedMaterial = ghosts.ghostMaterial;
            ghosts.ghostPrefab.AddComponent<Animator>();
            game.prefabsToLoad.Add(ghosts.gameObject);
            return ghosts;
        }
    

        /// <summary>For look: where each shown ghost is.</summary>
        public static void Print()
        {
            if (!GhostManager.HasInstance) return;
            foreach (GhostManager.Replay replay in GhostManager.instance.replays)
                if (replay.tracker.gameObject.activeInHierarchy) System.Console.WriteLine("ghost at " + replay.tracker.position);
        }
    }
}
