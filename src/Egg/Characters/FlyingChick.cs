/*
 * Enemy that moves along a Patroller path instead of with the character controller, which
 * Initialise disables. Update only turns it to face its horizontal travel, and Kill stops the
 * Patroller and plays Death.
 */
using UnityEngine;
using Egg.Helpers;

namespace Egg.Characters {

    [RequireComponent(typeof(Patroller))]
	public class FlyingChick : Enemy
	{

		private Patroller _patroller;
        private Vector3 _prevPosition = Vector3.zero;

		public override void Initialise()
		{
			base.Initialise();
			_patroller = GetComponent<Patroller>();
			_controller.enabled = false;
			Enable();
        }

		protected override void Enable() 
		{
			base.Enable();
			// Without a path the chick plays Idle and stays in place.
			if (_patroller.path == null)
			{
				D.Err("No path is registered to the given character, the character will not be moving => " + this, this);
				SetTrigger(CharacterStates.Idle);
				return;
			}
			SetTrigger(CharacterStates.Run);
		}

		protected override void Update()
		{
			// Facing is left unchanged while x stays the same, so purely vertical movement keeps
			// the last direction.
			if(transform.position.x != _prevPosition.x) {
                SetMoveDirection(transform.position.x < _prevPosition.x);
            }
            _prevPosition = transform.position;
		}

		public override void Kill()
		{
			if (_isDead)
			{
				return;
			}
			base.Kill();
            _patroller.active = false;
			SetTrigger(CharacterStates.Death);
		}
    }
}
