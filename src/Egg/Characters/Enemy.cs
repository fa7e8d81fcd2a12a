/*
 * Runs a ground enemy each frame. Once initialised, and once triggered if it has a
 * TriggerByPlayerDistance, Update asks DetermineState for the next state and calls SetTrigger when
 * SetState reports a change. It then applies smoothed horizontal velocity and gravity through the
 * character controller. DetermineState runs either a timed jump cycle or a patrol that turns at
 * patrol points, walls and ledges; InvokeIdle and the IdleComplete coroutine handle the turn and
 * share the isPatrolling flag. Touching the player's body collider either bounces the player and
 * kills the enemy, or sends a player-death message. Kill, Respawn and Awake send static, reused
 * messages through Messenger.
 */
using System.Collections;
using UnityEngine;
using Egg.CharacterController;
using Egg.Managers;
using Egg.Messages;
using SollaVik;
using Utils;
using Egg.Characters.Player;

namespace Egg.Characters {

    public class Enemy : Character, ITriggerable {

        /// <summary>
        /// Passed to SetMoveDirection on Initialise and Respawn to set the starting direction.
        /// </summary>
        public bool isStartWalkDirectionLeft = true;

        [Space]
        public bool isJumping;
        [ShowIf("isJumping")]
        public float jumpHeight = 4.5f;
        [ShowIf("isJumping")]
        public float jumpWaitTimeBetweenJumps = 1f;
		/// <summary>
		/// Set on landing (JumpEnd); the next jump starts only after more than
		/// jumpWaitTimeBetweenJumps seconds of Time.time have passed.
		/// </summary>
		bool _isWaitingBetweenJumps;
		float _jumpWaitStartTime;

        [HideIf("isJumping")] [Space]
		public bool isPatrolling = true;
        [ShowIf("isPatrollingActive")]
		public float patrolTurnDelayMin = 0.5f;
        [ShowIf("isPatrollingActive")]
		public float patrolTurnDelayMax = 0.5f;
        [ShowIf("isPatrollingActive")]
        public Transform maxLeftPatrollPoint;
        [ShowIf("isPatrollingActive")]
        public Transform maxRightPatrollPoint;

		/// <summary>
		/// Set by ActivateTrigger; while false and a TriggerByPlayerDistance is present, Update
		/// does nothing.
		/// </summary>
		protected bool _isTriggered;
		private bool _hasTrigger ;
		/// <summary>
		/// Keeps the inspector value of isPatrolling, because InvokeIdle and IdleComplete toggle
		/// isPatrolling at run time and Respawn must restore it.
		/// </summary>
		protected bool _isPatrollingEnabled ;
        
		protected Vector3 _leftLedge = Vector3.zero;
		protected Vector3 _rightLedge = Vector3.zero;

        protected BoxCollider2D _collider;

        public KillType killType;

        /// <summary>
        /// Also looked up by name from the ShowIf attributes above.
        /// </summary>
        protected bool isPatrollingActive
        {
            get { return !isJumping && isPatrolling; }
        }

        protected override void Awake () {
            base.Awake();
            _collider = GetComponent<BoxCollider2D>();
            _isPatrollingEnabled = isPatrolling;
            // Each enemy announces itself once as a Completionist element when it wakes.
            RegisterElement();
        }

		public override void Initialise () {
			base.Initialise();
			// Looked up once here, so a trigger component added later has no effect until
			// Initialise runs again.
			_hasTrigger = GetComponent<TriggerByPlayerDistance>() != null ;
            SetMoveDirection(isStartWalkDirectionLeft);
            // Jumpers start without horizontal movement; patrollers start walking.
            _isMovingHorisontally = isPatrollingActive;
			
		}

		/// <summary>
		/// Unity calls Reset when the component is added or reset in the editor, so this only seeds
		/// the inspector default.
		/// </summary>
		void Reset()
		{
			killDisableTimer = 4f;
		}

		protected override void Update () {
			if (!_isInitialised)
			{
				return;
			}

			if (_hasTrigger && !_isTriggered)
			{
				return;
			}
            var state = DetermineState();
			var stateChange = SetState(state);

			if (stateChange)
			{
				SetTrigger(state);
			}

			// A dead enemy still gets its Death state above but no longer moves.
			if (_isDead)
			{
				return;
			}

			if (_isMovingHorisontally)
			{
				float targetVelocityX = _walkDirection * moveSpeed;
				// SmoothDamp eases toward walkDirection times moveSpeed (e.g. -1 × 3 gives -3),
				// with a different smoothing time on the ground and in the air.
				_velocity.x = Mathf.SmoothDamp(_velocity.x, targetVelocityX, ref _velocityXSmoothing, (_controller.collisions.below) ? accelerationTimeGrounded : accelerationTimeAirborne);
			}
			else
			{
				_velocity.x = 0;
			}

			_velocity.y += _gravity * Time.deltaTime;
			if (_isMovingHorisontally || _isMovingVertically)
			{
				_controller.Move(_velocity * Time.deltaTime, Vector2.right * _walkDirection);
			}

			// Clearing y on landing matters for the jump cycle: the next DetermineState sees
			// _velocity.y at zero rather than negative, so a grounded JumpMid moves on to JumpEnd
			// instead of staying JumpMid.
			if (_controller.collisions.above || (_controller.collisions.below && _velocity.y < 0))
			{
				_velocity.y = 0;
			}
    }

		public virtual void ActivateTrigger()
		{
			_isTriggered = true;
		}

		public override void Respawn(bool resetAnimator)
		{
			base.Respawn(resetAnimator);
			// Cleared so that an enemy with a distance trigger waits for the player again.
			_isTriggered = false;
			isPatrolling = _isPatrollingEnabled;
			SetMoveDirection(isStartWalkDirectionLeft);
			_isMovingHorisontally = isPatrollingActive;
            _isWaitingBetweenJumps = false;

			_msgEnemyRespawned.enemy = this;
			Messenger.Dispatch(_msgEnemyRespawned);
		}

		public override void Kill()
		{
			if (_isDead)
			{
				return;
			}
			base.Kill();
			_msgEnemyKilled.enemy = this;
			Messenger.Dispatch(_msgEnemyKilled);
		}

		/// <summary>
		/// None means no new state this frame. The jump cycle goes Idle, JumpStart (None while
		/// rising), JumpMid once falling, JumpEnd on landing, then None until the wait ends, and
		/// Idle again.
		/// </summary>
		protected override CharacterStates DetermineState()
		{
			if (_isDead)
			{
				return CharacterStates.Death;
			}

            if (isJumping)
            {
                // The first frame only settles into Idle; the jump starts from Idle on a later
                // frame.
                if (_currentState == CharacterStates.None)
                {
                    return CharacterStates.Idle;
                }

                // If it's waiting wait until we are allowed to jump again
                if (_isWaitingBetweenJumps)
                {
                    float _jumpWaitTime = Time.time - _jumpWaitStartTime;
                    if (_jumpWaitTime > jumpWaitTimeBetweenJumps)
                    {
                        _isWaitingBetweenJumps = false;
						return CharacterStates.Idle;
					}
                }
                else
                {
                    if (_currentState == CharacterStates.Idle)
                    {
                        // Launch speed v = sqrt(-2·g·h) reaches height h under a negative gravity
                        // g; with g = -20 and h = 4.5, v = sqrt(180) ≈ 13.4. A negative jumpHeight
                        // flips the launch downward.
                        _velocity.y = Mathf.Sqrt(-2f * _gravity * Mathf.Abs(jumpHeight)) * Mathf.Sign(jumpHeight);
                        return CharacterStates.JumpStart;
                    }
                    else if (_velocity.y < 0)
                    {
                        return CharacterStates.JumpMid;
                    }
                    else if (_currentState == CharacterStates.JumpMid && _controller.collisions.below)
                    {
                        _jumpWaitStartTime = Time.time;
                        _isWaitingBetweenJumps = true;
                        return CharacterStates.JumpEnd;
                    }
                }

                return CharacterStates.None;
            }

            // While InvokeIdle has paused it, the enemy stands still until IdleComplete re-enables
            // patrolling.
            if (!isPatrolling)
			{
				_isMovingHorisontally = false;
				return CharacterStates.Idle;
			}

            // The checks run in order: patrol bounds, then a wall on the walking side, then a
            // ledge under a grounded enemy. The first hit starts a turn through InvokeIdle.
            bool isMovingLeft = _walkDirection == -1;
            if (isMovingLeft && maxLeftPatrollPoint != null) {
                if (this.transform.position.x <= maxLeftPatrollPoint.position.x) {
                    return InvokeIdle();
                }
            }

            if (!isMovingLeft && maxRightPatrollPoint != null) {
                if (this.transform.position.x >= maxRightPatrollPoint.position.x) {
                    return InvokeIdle();
                }
            }

            if (_controller.collisions.left && isMovingLeft)
            {
                return InvokeIdle();
            }
            else 
            if (_controller.collisions.right && !isMovingLeft)
            {
                return InvokeIdle();
            }
            else
            if (_controller.collisions.below && _controller.collisions.atLedge)
            {
                return InvokeIdle();
            }
            else
            if (_controller.collisions.below)
            {
                StopCoroutine("IdleComplete");
                _isMovingHorisontally = true;
                return CharacterStates.Run;
            }

            // Airborne with no bound or wall hit: keep the current state.
            return CharacterStates.None;

		}

		/// <summary>
		/// Only the first call per stop does the work; while already Idle it returns None, so one
		/// IdleComplete coroutine is started per turn.
		/// </summary>
		protected virtual CharacterStates InvokeIdle()
		{
			if (_currentState == CharacterStates.Idle)
			{
				return CharacterStates.None;
			}
			_velocity.x = 0;
			_velocity.y = 0;
			isPatrolling = false;

			StartCoroutine(IdleComplete());
			return CharacterStates.Idle;
		}

		protected virtual IEnumerator IdleComplete()
		{
            yield return new WaitForSeconds(Random.Range(patrolTurnDelayMin, patrolTurnDelayMax));
			// Passes false while walking left (-1) and true otherwise, so the enemy turns around
			// before patrolling resumes.
			SetMoveDirection(_walkDirection == -1 ? false : true);
			isPatrolling = true;
		}


        protected virtual void RegisterElement()
		{
			_registerMsg.type = CompletionistTypes.Enemy;
			Messenger.Dispatch(_registerMsg);
		}

		#region Messaging

        /// <summary>
        /// These message objects are static and shared by every enemy; their fields are overwritten
        /// right before each Dispatch.
        /// </summary>
        protected static CTriggerPlayerDeath _msgPlayerDeath = new CTriggerPlayerDeath();
        protected static CTriggerPlayerBounce _msgPlayerBounce = new CTriggerPlayerBounce();
        protected static NEnemyKilled _msgEnemyKilled = new NEnemyKilled();
        protected static NEnemyRespawned _msgEnemyRespawned = new NEnemyRespawned();
        protected static NRegisterCompletionistElement _registerMsg = new NRegisterCompletionistElement();
        /// <summary>
        /// Also used by FootCollider to recognise the player.
        /// </summary>
        public static string PLAYER_TAG = "Player";
        protected virtual void OnTriggerEnter2D(Collider2D other)
        {
            if (_isDead)
            {
                return;
            }

            if (!other.CompareTag(PLAYER_TAG)) {
                return;
            }

            // Only the player's BodyCollider counts, so other colliders on the player object are
            // ignored.
            BodyCollider bodyCollider = other.GetComponent<BodyCollider>();
            if (bodyCollider == null) {
                return;
            }

            // rainbow or fall
            if ((PlayerController.instance.currentPukeType == Puke.PukeType.Rainbow) // rainbow can stop any enemy since it's a mutation
                || (controller.movement.y - PlayerController.instance.controller.movement.y > 0.01f) // if the velocity y of the player is lower than the enemy's y velocity
                )
            {
                // The bounce happens with Rainbow puke, or when the enemy's vertical movement
                // exceeds the player's by more than 0.01 (e.g. enemy 0 and player -0.2 gives 0.2).
                _msgPlayerBounce.source = this;
                Messenger.Dispatch(_msgPlayerBounce);

                Kill();
            }
            else {
                // A level or rising contact without Rainbow puke kills the player with this
                // enemy's killType.
                _msgPlayerDeath.source = this.gameObject;
                _msgPlayerDeath.killtype = killType;
                Messenger.Dispatch(_msgPlayerDeath);
            }

        }

        /// <summary>
        /// A particle hit kills the enemy only while the player's current puke type is Fire or
        /// Rainbow.
        /// </summary>
        void OnParticleCollision(GameObject other) {
            if (PlayerController.instance.currentPukeType == Puke.PukeType.Fire || PlayerController.instance.currentPukeType == Puke.PukeType.Rainbow) {
                Kill();
            }
        }

		#endregion Messaging
	}
}
