/*
 * Makes buttons that must be pressed in order: a button touched by the player or an egg bullet
 * activates and fires OnActivate only when its earlierBlock is absent or already active. Touching
 * one out of order instead deactivates it and, through the earlierBlock chain, every button before
 * it, so the sequence restarts; Respawn does the same.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Egg
{
    public class NumberedButton : MonoBehaviour, IRespawnable
    {
        public NumberedButton earlierBlock;
        public bool activated;
        public UnityEvent OnActivate;
        
        Animator _animator;

        void Start()
        {
            _animator = GetComponentInChildren<Animator>(true);
            if (_animator != null)
            {
                _animator.SetTrigger("FlipOff");
            }
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            // An active button ignores further touches until something deactivates it.
            if (activated) return;
            if (!other.CompareTag("Player") && !other.CompareTag("Eggbullet"))
            {
                return;
            }
            // Example where C's earlierBlock is B and B's is A: touching C while B is inactive
            // switches C, B and A off.
            if (earlierBlock == null || earlierBlock.activated)
            {
                Activate();
            }
            else
            {
                Deactivate();
            }
        }

        void Activate()
        {
            activated = true;
            if (_animator != null)
            {
                _animator.SetTrigger("FlipOn");
            }
            
            OnActivate.Invoke();
        }

        void Deactivate()
        {
            activated = false;
            if (_animator != null && _animator.isInitialized)
            {
                _animator.SetTrigger("FlipOff");
            }
            if (earlierBlock != null)
            {
                // Recursion stops at the first button without an earlierBlock, so these references
                // must form a chain rather than a loop.
                earlierBlock.Deactivate();
            }
        }

		public void Respawn ()
		{
			Deactivate();
		}
	}
}
