/*
 * A MonoBehaviour that subscribes to level-start and respawn messages on Awake; its static Init
 * only sets a one-time flag, so every call after the first returns at once.
 */
using Egg.Characters;
using Egg.Characters.Player;
using Egg.Managers;
using Egg.Messages;
using Egg.Utils;
using SollaVik;
using UnityEngine;

namespace Egg.Managers
{
    public class GifManager : MonoBehaviour
    {
        private static bool initialized = false;

        public static void Init()
        {
            if (initialized)
                return;

            initialized = true;
        }

        private void Awake()
        {
            Messenger.AddListener<NLevelStarted>(OnLevelStarted);
            Messenger.AddListener<CRestoreStartPositions>(OnPlayerRespawned);
        }

        private void OnPlayerRespawned(CRestoreStartPositions msg)
        {
        }

        private void OnLevelStarted(NLevelStarted msg)
        {
        }
    }
}
