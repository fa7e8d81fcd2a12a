using UnityEngine;

namespace Start
{
    /// <summary>
    /// The scenes the game loads, each built as its scene file would hold it: the fewest objects
    /// that the scripts find or read.
    /// </summary>
    public static class Scenes
    {
        /// <summary>The first scene of the build, or null while no scene is registered.</summary>
        public static string FirstScene;

        public static void RegisterAll()
        {
        }
    }
}
