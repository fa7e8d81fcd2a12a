using System.Collections.Generic;
using System.IO;
using Egg.Managers;
using SollaVik;

namespace Egg.Manager
{
    /// <summary>
    /// Ghost exchange with the game's server: submitting the local best and downloading others' ghosts.
    /// </summary>
    public partial class GhostFileManager
    {
        /// <summary>
        /// Sends the level's local ghost file with its time to the server.
        /// </summary>
        public static void SubmitReplay(string levelID, float time)
        {
            string filePath = folderPath + levelID + "/local.ggg";
            if (!File.Exists(filePath))
                return;

            var headers = new Dictionary<string, string>
            {
                { "level", levelID },
                { "time", time.ToString(System.Globalization.CultureInfo.InvariantCulture) }
            };
            GameServerManager.BackendCall("submitGhost", headers, File.ReadAllBytes(filePath));
        }

        /// <summary>
        /// Asks the server where a ghost is and who made it, then fetches and stores it.
        /// </summary>
        public static void DownloadReplay(string ghostID, string levelID)
        {
            var headers = new Dictionary<string, string> { { "ghost", ghostID } };
            GameServerManager.BackendCall("getGhost", headers, null, response =>
            {
                if (response["code"].AsInt != 200)
                    return;

                CoroutineHelper.instance.StartCoroutine(GetGhostDataRoutine(levelID, response["friendID"], ghostID, response["url"]));
            });
        }
    }
}
