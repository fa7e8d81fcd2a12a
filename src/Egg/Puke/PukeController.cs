using System.Collections.Generic;
using Egg.Managers;
using Egg.Messages;
using Egg.World;
using Puke;
using SollaVik;
using UnityEngine;

namespace Egg.Puke
{
    /// <summary>
    /// The player's puke: its particle system emits while the player pukes, and each particle
    /// that hits a collider becomes an NPukeCollision, dispatched with the hit object as filter
    /// (for PukeTriggers) and handed to the pool or world puke parent that was hit.
    /// </summary>
    [RequireComponent(typeof(ParticleSystem))]
    public class PukeController : MonoBehaviour
    {
        ParticleSystem _particles;
        PukeType _pukeType = PukeType.Normal;
        List<ParticleCollisionEvent> _collisionEvents = new List<ParticleCollisionEvent>();
        NPukeCollision _collisionMsg = new NPukeCollision();

        ParticleSystem particles
        {
            get { return _particles ?? (_particles = GetComponent<ParticleSystem>()); }
        }

        public void InitListeners()
        {
            Messenger.AddListener<NTogglePlayerPuke>(OnTogglePuke);
            Messenger.AddListener<NPukeCollision>(OnPukeCollision);
        }

        void OnDestroy()
        {
            Messenger.RemoveListener<NTogglePlayerPuke>(OnTogglePuke);
            Messenger.RemoveListener<NPukeCollision>(OnPukeCollision);
        }

        void OnTogglePuke(NTogglePlayerPuke msg)
        {
            if (!msg.isStarting)
            {
                // Puke already in the air still lands.
                particles.Stop();
                return;
            }

            _pukeType = msg.pukeType;
            ParticleSystemRenderer r = GetComponent<ParticleSystemRenderer>();
            if (r != null)
            {
                r.sharedMaterial = GameManager.instance.pukeDatabase[_pukeType].groundMaterial;
            }
            particles.Play();
        }

        void OnParticleCollision(GameObject other)
        {
            int count = particles.GetCollisionEvents(other, _collisionEvents);
            for (int i = 0; i < count; i++)
            {
                ParticleCollisionEvent e = _collisionEvents[i];
                Collider2D collider = e.colliderComponent as Collider2D;
                if (collider == null)
                {
                    continue;
                }

                _collisionMsg.pukeType = _pukeType;
                _collisionMsg.system = particles;
                _collisionMsg.position = e.intersection;
                _collisionMsg.velocity = e.velocity;
                _collisionMsg.normal = e.normal;
                _collisionMsg.collider = collider;
                Messenger.Dispatch(_collisionMsg, collider.gameObject);
            }
        }

        /// <summary>
        /// Takes every NPukeCollision, the player's grab puke too, to the pool or the stained
        /// world that was hit.
        /// </summary>
        void OnPukeCollision(NPukeCollision msg)
        {
            if (msg.collider == null)
            {
                return;
            }

            DynamicPukePool pool = msg.collider.GetComponentInParent<DynamicPukePool>();
            if (pool != null)
            {
                pool.OnPukeCollide(msg);
                return;
            }

            WorldPukeParent worldPuke = msg.collider.GetComponentInParent<WorldPukeParent>();
            if (worldPuke != null)
            {
                worldPuke.AddPuke(msg);
            }
        }
    }
}
