/*
 * Forwards player contacts from a child trigger collider to the PunkerGuy above it, labelled with
 * which part was touched. A contact counts only if the other collider has the player tag and a
 * BodyCollider component. The PunkerGuy is looked up once, on first use, and then decides whether
 * the sawblade kills the player or the body can be stomped.
 */
using UnityEngine;
using Egg.Characters.Player;
#region Egg
namespace Egg.Characters.Punker
{ 
    public class PunkerGuySubCollider : MonoBehaviour
    {
        public enum ColliderType
        {
            None,
            Sawblade,
            Body
        }
        private PunkerGuy _parent;
        /// <summary>
        /// Left at None, the parent's SubColliderHit does nothing for contacts from this collider,
        /// because it acts only on Sawblade or Body.
        /// </summary>
        public PunkerGuySubCollider.ColliderType colliderType = global::Egg.Characters.Punker.PunkerGuySubCollider.ColliderType.None;

        #region Properties
        PunkerGuy parent
        {
            get
            {
                if (_parent == null)
                {
                    _parent = GetComponentInParent<PunkerGuy>();
                }

                return _parent;
            }
        }
        #endregion

        #region Collision
        void OnTriggerEnter2D(Collider2D other)
        {
            if (other.gameObject.tag != Enemy.PLAYER_TAG) return;

            var bodyCollider = other.GetComponent<BodyCollider>();

            if (bodyCollider == null) return;

            PlayerController player = other.GetComponentInParent<PlayerController>();

            parent.SubColliderHit(this, player);
        }
        #endregion
    }
}
#endregion
