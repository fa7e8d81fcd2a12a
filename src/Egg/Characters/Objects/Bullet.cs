/*
 * The base for pooled projectiles. OnEnable resets the state, and Update moves the bullet along
 * its local x axis until its lifetime ends. Kill disables the collider, plays "Death" and starts a
 * HitDespawnTime timer, after which Update calls Despawn. Despawn invokes OnDespawn, clears the
 * handler and stops all updating.
 */
using System;
using Egg.Characters.Player;
using Egg.CameraSystem;
using Egg.Messages;
using Egg.Utils;
using SollaVik;
using UnityEngine;

namespace Egg.Characters.Objects
{
    [RequireComponent(typeof(Collider2D))]
    [RequireComponent(typeof(Animator))]
    [RequireComponent(typeof(Rigidbody2D))]
    public abstract class Bullet : MonoBehaviour
    {
        public bool killOnLifetimeEnd;
        /// <summary>
        /// Shared by the lifetime timer and, after Kill, the hit timer.
        /// </summary>
        protected float startTime;
        public LayerMask collisionMask;

        protected Collider2D _collider;
        protected Animator _animator;
        
        protected bool hit;

        public float speed = 5f;
        public float lifetime = 3f;
        public float HitDespawnTime = 2f;
        
        /// <summary>
        /// Starts as a no-op so it can be invoked without a null check. Despawn resets it, so each
        /// assigned handler runs once.
        /// </summary>
        public Action<Bullet> OnDespawn = t => { };

        protected bool updating = true;

        /// <summary>
        /// One static instance is shared by every bullet; senders overwrite its fields before each
        /// dispatch.
        /// </summary>
        protected static CTriggerPlayerDeath _msgPlayerDeath = new CTriggerPlayerDeath();

        protected virtual void Awake()
        {
            // Kinematic, so physics never moves it; only Translate in Update does.
            GetComponent<Rigidbody2D>().isKinematic = true;
            _collider = GetComponent<Collider2D>();
            _animator = GetComponent<Animator>();
        }

        public virtual void Begin()
        {
            
        }

        protected virtual void OnEnable()
        {
            updating = true;

            _collider.enabled = true;
            hit = false;
            startTime = Time.time;

            if (_animator != null)
            {
                _animator.SetTrigger("Reset");
            }
        }

        protected virtual void Update()
        {
            if (!updating) return;

            if (hit)
            {
                if (Time.time - startTime >= HitDespawnTime)
                {
                    Despawn();
                }

                return;
            }

            // Space.Self makes the z rotation set the direction, with speed in units per second.
            transform.Translate(new Vector3(speed * Time.deltaTime, 0), Space.Self);

            if (Time.time - startTime >= lifetime)
            {
                if (killOnLifetimeEnd) Kill();
                else Despawn();
            }
        }

        protected abstract void OnTriggerEnter2D(Collider2D collider);

        public virtual void Kill()
        {
            // Stops a second Kill from restarting the death animation and timer.
            if (hit) return;
            _collider.enabled = false;
            _animator.SetTrigger("Death");
            hit = true;
            startTime = Time.time;
        }

        public virtual void Despawn()
        {
            OnDespawn(this);

            OnDespawn = t => { };

            updating = false;
        }
    }
}
