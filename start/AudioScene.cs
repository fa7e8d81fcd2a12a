using Fabric;
using UnityEngine;

namespace Start
{
    /// <summary>
    /// The Audio scene: the Fabric manager with its mixing groups. The settings panel mutes the group
    /// named "Music" for music and every other group for sound.
    /// </summary>
    public static class AudioScene
    {
        public static void Build()
        {
            var fabric = Make.Add<FabricManager>("Fabric");
            foreach (string group in new[] { "Music", "SFX", "GUI" }) Make.Add<GroupComponent>(group, fabric.transform);
        }
    }
}
