/*
 * Base component for 2D characters moved by a Controller2D. It derives jump physics from designer
 * heights, tracks a current and previous animation state, and turns each state change into an
 * animator trigger plus audio and particle messages. Subclasses supply Update and DetermineState
 * and change state through TrySetNewState or ForceNewState. Initialise must run before any state
 * change or ground check, because it fetches the controller and animator. The ground puke type
 * comes from a broadcast query, is cached per frame, and feeds both the landing and the footstep
 * particle effects.
 */
using DG.Tweening;
using UnityEngine;
using SollaVik;
using Egg.Managers;
using Egg.Characters;
using Egg.Messages;
using Egg.Puke;

namespace Egg.CharacterController {
	[RequireComponent(typeof(Controller2D))]
	public abstract class Character : Entity {
		public float moveSpeed = 6f;
		public float accelerationTimeGrounded = 0.1f;
		public float maxJumpHeight = 4f;
		[global::Utils.ShowIf("isJumpCapable")]
		public float minJumpHeight = 1f;
		[global::Utils.ShowIf("isJumpCapable")]
		public float timeToJumpApex = .4f;
		[global::Utils.ShowIf("isJumpCapable")]
		public float accelerationTimeAirborne = .2f;

		[Space]
		public ParticleSystem groundStepPuke;
		public ParticleSystem groundImpactPuke;

		//id
		public CharacterID id;

		//states
		protected CharacterStates _currentState = CharacterStates.None;
		protected CharacterStates _prevState = CharacterStates.None;

		protected Controller2D _controller;
		protected Animator _animator;

		protected float _gravity;
		protected float _maxJumpVelocity;
		protected float _minJumpVelocity;

		protected Vector3 _velocity;
		protected float _velocityXSmoothing;
		protected float _velocityYSmoothing;

		protected bool _isInitialised = false;

		//gather input
		protected bool _isMovingHorisontally = false;
		protected bool _isMovingVertically = true;

		protected bool _isDebugging = false;

		protected int _walkDirection = 1;
		protected Vector3 _scale = Vector3.one;

		/// <summary>
		/// The ShowIf attributes use this, so the jump fields appear only when maxJumpHeight is
		/// positive.
		/// </summary>
		public bool isJumpCapable {
			get { return maxJumpHeight > 0; }
		}

		public Controller2D controller {
			get { return _controller; }
		}

		public Vector3 velocity {
			get { return _velocity; }
		}

		public Animator animator {
			get { return _animator; }
		}

		public CharacterStates currentState {
			get { return _currentState; }
		}

		[ExposeProperty]
		public string currentStateTriggerName {
			get { return _currentState.triggerName; }
		}

		protected override void Awake() {
			base.Awake();

			InitListeners();
		}

		public virtual void InitListeners() {
			// The listener is registered against this gameObject, so only animator events routed
			// to this character reach OnAnimationEvent.
			Messenger.AddListener<NAnimatorEvent>(OnAnimationEvent
			, gameObject);
		}

		public virtual void Initialise() {
			_isInitialised = true;

			_controller = GetComponent<Controller2D>();
			// Being squished by the controller kills the character.
			_controller.OnSquish += Kill;

			_animator = GetComponentInChildren<Animator>(true);
			// The animator's BoxCollider2D is removed only when the animator sits on a child
			// object, so a collider on the character itself is kept.
			if(_animator.GetComponent<BoxCollider2D>() && _animator.gameObject != gameObject) {
				Destroy(_animator.GetComponent<BoxCollider2D>());
			}
		}

		protected virtual void Start() {
			// From h = |g|·t²/2 at the apex. With maxJumpHeight 4 and timeToJumpApex 0.4, gravity
			// is -8/0.16 = -50, max jump velocity is 50·0.4 = 20, and minJumpHeight 1 gives
			// sqrt(2·50·1) = 10.
			_gravity = -(2 * maxJumpHeight) / Mathf.Pow(timeToJumpApex, 2);
			_maxJumpVelocity = Mathf.Abs(_gravity) * timeToJumpApex;
			_minJumpVelocity = Mathf.Sqrt(2 * Mathf.Abs(_gravity) * minJumpHeight);
		}

		protected abstract void Update();

		public override void UpdateReferenceObjects(Transform newTarget, Transform oldTarget) {
			base.UpdateReferenceObjects(newTarget, oldTarget);
			groundStepPuke = GetNewTransform<ParticleSystem>(newTarget, oldTarget, groundStepPuke);
			groundImpactPuke = GetNewTransform<ParticleSystem>(newTarget, oldTarget, groundImpactPuke);
		}

		public override void Respawn() {
			Respawn(false);
		}

		public virtual void Respawn(bool resetAnimator) {
			_velocity = Vector3.zero;
			_currentState = CharacterStates.None;

			// Before Initialise the controller and animator are unset, so only velocity and state
			// are reset.
			if(_isInitialised) {
				_controller.enabled = true;
				if(resetAnimator && _animator.isInitialized) {
					_animator.Rebind();
				}
			}

			base.Respawn();
		}

		public void SetNewState(CharacterStates newState) {
			ForceNewState(newState);
		}

		protected virtual bool SetState(CharacterStates newState) {
			// A false result tells TrySetNewState to skip the trigger; ForceNewState triggers even
			// when the state is unchanged.
			if(newState == CharacterStates.None) return false;
			if(newState == _currentState) return false;

			if(_isDebugging) D.Log("SETTING NEW STATE => " + newState + ", " + newState.triggerName + ", " + Time.time);

			_prevState = _currentState;
			_currentState = newState;
			return true;
		}

		private Messages.QGetGroundPuke _groundPukeQuery = new Messages.QGetGroundPuke();

		PukeType lastCheckType = PukeType.None;
		int lastCheckFrame = 0;
		public PukeType GetMostGroundPuke() {
			// The result is cached for the rest of the frame. Because the cache starts at frame 0
			// with None, a call on frame 0 returns None without querying.
			if(lastCheckFrame == Time.frameCount) return lastCheckType;
			lastCheckFrame = Time.frameCount;

			// The one query object is reused; listeners add to its five counters while Dispatch
			// runs. The search radius is the squared half-diagonal of the collider bounds.
			Messages.QGetGroundPuke msg = _groundPukeQuery;
			msg.position = _controller.collider.bounds.center;
			msg.squareDistance = _controller.collider.bounds.extents.sqrMagnitude;
			_groundPukeQuery.count[0] = _groundPukeQuery.count[1] = _groundPukeQuery.count[2] = _groundPukeQuery.count[3] = _groundPukeQuery.count[4] = 0;

			Messenger.Dispatch<Messages.QGetGroundPuke>(_groundPukeQuery, null);

			// Only a strictly higher count replaces the best, so ties keep the lowest index.
			// Counts {0,3,3,1,0} give index 1. If every count is zero, maxIndex stays -1 and that
			// value is cast.
			int max = 0;
			int maxIndex = -1;
			for(int i = 0; i < 5; i++) {
				if(_groundPukeQuery.count[i] > max) {
					max = _groundPukeQuery.count[i];
					maxIndex = i;
				}
			}

			lastCheckType = (PukeType)maxIndex;
			return lastCheckType;
		}

		protected virtual void SetTrigger(CharacterStates state) {
			_audioMsg.character = this;
			_audioMsg.id = id;
			_audioMsg.state = state;
			_audioMsg.pukeType = GetMostGroundPuke();

			Messenger.Dispatch<ACharacterAnimationStarted>(_audioMsg, null);

			// A landing shows particles only when vertical velocity is below 5 and a ground type
			// was found. The renderers are tinted with that type's ground material before 25
			// particles are emitted.
			if(state == CharacterStates.GilbertJumpEnd && groundImpactPuke != null) {
				if(velocity.y < 5 && _audioMsg.pukeType != PukeType.None) {
					Material groundMaterial = GameManager.instance.pukeDatabase[_audioMsg.pukeType].groundMaterial;
					foreach(ParticleSystemRenderer pr in groundImpactPuke.GetComponentsInChildren<ParticleSystemRenderer>()) {
						pr.material = groundMaterial;
					}
					groundImpactPuke.Emit(25);
				}
			}

			// Clears the earlier trigger so a trigger that was never consumed cannot fire later.
			if(_prevState != CharacterStates.None) _animator.ResetTrigger(_prevState.triggerName);
			SetAnimationStateTrigger(state);
		}

		/// <summary>
		/// These messages are static and shared by every character; their fields are overwritten
		/// before each dispatch.
		/// </summary>
		private static ACharacterAnimationStarted _audioMsg = new ACharacterAnimationStarted();
		private static AFootstep footstepMsg = new AFootstep();

		private static NAnimationStateTrigger _animationTriggerMsg = new NAnimationStateTrigger();
		protected void SetAnimationStateTrigger(CharacterStates state) {
			_animator.SetTrigger(state.triggerName);
			_animationTriggerMsg.state = state;
			Messenger.Dispatch<NAnimationStateTrigger>(_animationTriggerMsg, gameObject);
		}

		protected virtual CharacterStates DetermineState() {
			//if none specified then dont update to any animation state
			return CharacterStates.None;
		}

		protected virtual void SetMoveDirection(bool isMovingLeft) {
			_walkDirection = isMovingLeft ? -1 : 1;
			// Moving left gives an x scale of 1, moving right gives -1.
			_scale.x = -_walkDirection;
			transform.localScale = _scale;
		}

		public override void Kill() {
			if(_isDead) return;

			base.Kill();
			// Zeroing the direction and disabling the controller stops movement until Respawn
			// re-enables the controller.
			_walkDirection = 0;
			_controller.enabled = false;
		}

		protected virtual void TrySetNewState(CharacterStates newState) {
			if(SetState(newState)) {
				SetTrigger(newState);
			}
		}

		protected virtual void ForceNewState(CharacterStates newState) {
			SetState(newState);
			SetTrigger(newState);
		}

		void OnDestroy() {
			// Stops DOTween tweens on this transform once the object is destroyed.
			transform.DOKill();
		}

		protected virtual void OnAnimationEvent(NAnimatorEvent msg) {
			// Footsteps follow the landing path but emit 4 particles and have no velocity check.
			if(msg.animEvent == AnimatorUtilities.CharacterAnimatorEvent.Footstep) {
				footstepMsg.character = this;
				footstepMsg.characterID = id;
				footstepMsg.groundPuke = GetMostGroundPuke();
				Messenger.Dispatch<AFootstep>(footstepMsg, null);
				if(groundStepPuke != null && footstepMsg.groundPuke != PukeType.None) {
					Material groundMaterial = GameManager.instance.pukeDatabase[footstepMsg.groundPuke].groundMaterial;
					foreach(ParticleSystemRenderer pr in groundStepPuke.GetComponentsInChildren<ParticleSystemRenderer>()) {
						pr.material = groundMaterial;
					}
					groundStepPuke.Emit(4);
				}
			}
		}
	}
}
