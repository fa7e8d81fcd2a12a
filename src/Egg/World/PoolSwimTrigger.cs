using Egg.Messages;
using SollaVik;
using UnityEngine;

namespace Egg.World
{
    /// <summary>
    /// The puke of a DynamicPukePool the player swims in: while the player's body is in this
    /// trigger it is told so each step with the height of the wave where it is (NPlayerHitPool),
    /// and told when it leaves.
    /// </summary>
    public class PoolSwimTrigger : MonoBehaviour
    {
        private static NPlayerHitPool _hitPoolMsg = new NPlayerHitPool();

        private DynamicPukePool _pool;

        void Awake()
        {
            _pool = GetComponentInParent<DynamicPukePool>();
        }

        void OnTriggerEnter2D(Collider2D other) { Send(other, false); }
        void OnTriggerStay2D(Collider2D other) { Send(other, false); }
        void OnTriggerExit2D(Collider2D other) { Send(other, true); }

        private void Send(Collider2D other, bool exit)
        {
            if (!other.CompareTag(Egg.Characters.Enemy.PLAYER_TAG)) return;

            _hitPoolMsg.exit = exit;
            _hitPoolMsg.surfaceWaveHeight = exit ? 0f : _pool.GetSurfaceWaveHeight(other.transform.position);
            Messenger.Dispatch(_hitPoolMsg);
        }
    }
}
