/*
 * Drives the player character from key messages and per-frame physics. Update integrates velocity
 * and gravity and moves through Controller2D, then DetermineState picks the next animation state.
 * Key presses go through CheckValidInput and DetermineStateAfterTrigger to start runs, jumps,
 * turns and wall jumps. The active PukeType switches the whole movement mode: Sticky allows wall
 * and ceiling sticking, Rocket flies a fixed-speed jetpack on a countdown, and AuntBoss tilts and
 * drifts sideways. Flags such as _hasStarted, _isDying, _isTeleporting, _isGripping and
 * _isGettingNewAbility are shared by the frame loop, input handlers, animator events and Messenger
 * listeners, and decide which of them may change velocity or state. Animator events finish
 * multi-step sequences such as death, warping and nest travel, while short coroutines and DOTween
 * tweens time jump leeway windows, grips and the new-ability sequence.
 */
using DG.Tweening;
using Egg.AnimatorUtilities;
using Egg.CameraSystem;
using Egg.CharacterController;
using Egg.Messages;
using Egg.Player;
using Egg.Puke;
using Egg.UI;
using Egg.UI.Panels;
using Egg.World;

using SollaVik;

using System;
using System.Collections;

using UnityEngine;

namespace Egg.Characters.Player {

    /// <summary>
    /// PlayerController
    /// Controls character state, movement and physics from player input.
    /// </summary>
    public class PlayerController : Character {

        /// <summary>
        /// Set in Awake to the PlayerController being woken, so static callers reach the most
        /// recently woken one; it is also announced through NRegisterPlayer.
        /// </summary>
        public static PlayerController instance;

        /// <summary>
        /// Main body collider. It is disabled during death, teleports and AuntBoss mode, and
        /// re-enabled on respawn outside teleport levels, on warp-in or nest-exit completion, and
        /// on most puke changes.
        /// </summary>
        public BodyCollider bodyCollider;
        /// <summary>
        /// Collider swapped in by OnChangePuke only for AuntBoss mode, in place of bodyCollider.
        /// </summary>
        public BodyCollider bulletStormBodyCollider;

        [Header( "Physics" )]

        public float vomitFallVelocityModifier = 0.5f;
        /// <summary>
        /// Scales gravity while wall sliding without pressing toward the wall: with gravity -50 and
        /// 0.25, vertical speed drops by 12.5 per second.
        /// </summary>
        public float wallSlideVelocityModifier = 0.25f;
        /// <summary>
        /// Fraction of gravity used as the target fall speed while pressing toward the wall during
        /// a slide: with gravity -50 and 0.1, the target is -5.
        /// </summary>
        public float wallSlideGripTargetVelocityPercent = 0.1f;
        /// <summary>
        /// SmoothDamp time used to ease into that slower gripped slide speed.
        /// </summary>
        public float accelerationTimeWallSlideGrip = 0.6f;
        /// <summary>
        /// Cap on downward speed when a non-sticky player falls against a wall; DetermineState
        /// clamps velocity.y to -wallSlideSpeedMax. For example, -7 becomes -3.
        /// </summary>
        public float wallSlideSpeedMax = 3f;
        public float wallStickTime = 0.25f;
        /// <summary>
        /// Height added to the position at once when the JumpStart animator event fires.
        /// </summary>
        public float jumpInitialHeight = 1.5f;

        /// <summary>
        /// When false, Update pins both velocity components to zero instead of applying gravity. It
        /// is cleared while stuck to walls or ceilings, in AuntBoss mode and late in the off-screen
        /// fall.
        /// </summary>
        private bool _hasGravity = true;

        /// <summary>
        /// Active puke type. It selects the movement branch in DetermineState and in both key
        /// handlers.
        /// </summary>
        private PukeType _currentPukeType = PukeType.None;
        /// <summary>
        /// Last non-Rocket puke type. It is restored when the rocket countdown ends or a teleport
        /// starts or times out, and currentPukeTypeIgnoreRocket reports it.
        /// </summary>
        private PukeType _prevPukeType = PukeType.None;

        /// <summary>
        /// Attach checker of the surface currently grabbed with sticky puke. DetermineState marks
        /// it attached while grabbing and releases it when the grab ends or moves to another
        /// object.
        /// </summary>
        private PlayerAttachedChecker _currentAttachChecker;

        /// <summary>
        /// Offset from a grip object to the hang point. The x part is mirrored by _walkDirection,
        /// so facing right hangs 0.8 to the grip's right and 1.45 below it.
        /// </summary>
        private Vector2 _gripOffset = new Vector2( 0.8f, -1.45f );
        /// <summary>
        /// Death puke animation found among the children in Initialise; the DeathStart and
        /// DeathComplete animator events show and hide it.
        /// </summary>
        private DeathPuke _deathPuke;

        [Header( "Leap Vectors" )]

        public Vector2 wallLeap;
        /// <summary>
        /// Velocity for leaping off a grip, with x along the facing direction.
        /// </summary>
        public Vector2 gripLeap;
        /// <summary>
        /// Velocity for leaping off a ceiling stick or arm hang, with x along the facing direction.
        /// </summary>
        public Vector2 ceilingLeap;

        protected float _timeToWallUnstick;
        /// <summary>
        /// Held state of each direction key. It is set from input messages and cleared on respawn
        /// or when input is turned off.
        /// </summary>
        private bool _isLeftPressed;
        private bool _isRightPressed;

        // state
        private bool _hasStarted;
        /// <summary>
        /// Set by SetLevelComplete. Update then brakes the player once grounded, and DetermineState
        /// clears _hasStarted when the player has stopped.
        /// </summary>
        private bool _hasFinished;
        /// <summary>
        /// True from the start of a death until the DeathComplete event. Meanwhile Update applies
        /// only gravity and DetermineState returns None.
        /// </summary>
        private bool _isDying;
        /// <summary>
        /// Mirrors the last puke toggle sent, so TogglePuking dispatches only on a change.
        /// </summary>
        private bool _isPuking;
        /// <summary>
        /// Marks a short burst of mid-air puking after a turn. Falling keeps puking on while it is
        /// set, and DisableAirPuke ends it after 0.2 s.
        /// </summary>
        private bool _isAirPuking;
        /// <summary>
        /// Set by trampoline and stun bounces. Update stops steering x, and DetermineState waits
        /// for a descent or a stick before returning to normal states.
        /// </summary>
        private bool _isTrampolining;

        /// <summary>
        /// Hanging from a grip object. Update holds velocity at zero and the position follows
        /// _currentGrip.
        /// </summary>
        private bool _isGripping;
        private GameObject _currentGrip;
        /// <summary>
        /// Position where the grip tween started; GripMoveUpdate interpolates from here toward the
        /// hang point.
        /// </summary>
        private Vector3 _gripStartPoint;
        /// <summary>
        /// Tween that slides the player onto a grip. Update snaps to the grip only once this has
        /// stopped playing.
        /// </summary>
        private Tween _gripTween;

        /// <summary>
        /// Makes Update and direction-key handling stop during nest entry, warp out and warp in.
        /// </summary>
        private bool _isTeleporting;
        /// <summary>
        /// Set while inside a teleport level. A death there respawns without moving to a checkpoint
        /// and reports NPlayerTeleportDeath.
        /// </summary>
        private bool _isInTeleportLevel;

        /// <summary>
        /// Where WarpOutComplete places the player; chosen from the timeout message by facing
        /// direction.
        /// </summary>
        private Vector3 _teleportExitPos;
        /// <summary>
        /// Where JumpInNestComplete places the player before warping in.
        /// </summary>
        private Vector3 _teleportEnterPos;

        [Header( "Jetpack" )]

        public float jetpackPower = 20;
        [Tooltip( "Rotation increment per second" )]
        public float jetpackRotationIncrement = 4;
        [Tooltip( "How long (in seconds) it should take the rotation increment to reach its max" )]
        public float jetpackRotationEaseDuration = 0.2f;

        /// <summary>
        /// Current steering rate. _jetpackEaseTween ramps it from 0 to jetpackRotationIncrement,
        /// and it is zeroed when all keys are released.
        /// </summary>
        private float _jetpackCurrentIncrement;
        private Tween _jetpackEaseTween;
        /// <summary>
        /// Jetpack angle in degrees from straight up. In Rocket mode a positive angle leans toward
        /// the walk direction; in AuntBoss mode a negative angle tilts and drifts left.
        /// </summary>
        private float _jetpackRotation;
        /// <summary>
        /// Reused Euler angles for the animator transform; only z is written.
        /// </summary>
        private Vector3 _characterRotation = Vector3.zero;
        /// <summary>
        /// Scratch position reused by UpdateCharacterPositionX.
        /// </summary>
        private Vector3 _characterPosition = Vector3.zero;

        /// <summary>
        /// Set during the new-ability sequence. Update returns early, and direction keys only flip
        /// facing.
        /// </summary>
        private bool _isGettingNewAbility;
        /// <summary>
        /// Enemy granting the current ability. It is read at the end of the sequence, checked by
        /// OnChangePuke to decide the countdown, and then cleared.
        /// </summary>
        private AbilityEnemy _currentAbilityEnemy;

        [Header( "Aunt Boss Jetpacking" )]

        public float auntBossRotationMax = 40;
        [Tooltip( "Rotation increment per second" )]
        public float auntBossRotationIncrement = 4;

        /// <summary>
        /// Horizontal distance moved per frame at full tilt; UpdateCharacterPositionX scales it by
        /// tilt over auntBossRotationMax.
        /// </summary>
        public float auntBossPositionIncrement = 0.5f;
        public float auntBossPositionFromScreenEdge = 3f;

        [NonSerialized]
        public float auntBossPositionMax = 10f;
        [NonSerialized]
        public float auntBossPositionMin = 10f;
        /// <summary>
        /// While true, Update returns at once, freezing the player after
        /// SetMegaChickenLevelComplete; SetLevelComplete also skips its reset.
        /// </summary>
        public bool _isMegaChickenLegsLevelComplete;

        [NonSerialized]
        public bool isEnteringBossPuke;

        [Header( "Leeway Stuff" )]

        [Tooltip( "The duration (in seconds) of leeway the player should have when wall jumping" )]
        public float wallJumpLeewayDuration = 0.15f;
        [Tooltip( "The duration (in seconds) of leeway the player should have when jumping before hitting the ground" )]
        public float groundJumpLeewayDuration = 0.15f;
        [Tooltip( "The duration (in seconds) of leeway the player should have when jumping off a ledge" )]
        public float ledgeJumpLeewayDuration = 0.05f;
        [Tooltip( "The world distance of leeway the player when approaching the ground from wall jumping should have to turn instead of wall jump" )]
        public float groundDistanceLeewayForTurn = 0.5f;

        /// <summary>
        /// Open leeway windows. Each is set when its window opens and cleared by the matching
        /// Disable coroutine or when the jump it allows is used.
        /// </summary>
        private bool _isCheckingWallJumpLeeway;
        private bool _isCheckingGroundJumpLeeway;
        private bool _isCheckingLedgeJumpLeeway;

        [Header( "Swimming" )]

        public float minimumTrampolinePoolBounceVelocity = 1;

        /// <summary>
        /// True between pool entry and exit messages. While set, landings become swimming states
        /// and jumps use the swim exit state.
        /// </summary>
        private bool _isSwimming;

        // messages
        NTogglePlayerPuke _pukeMsg = new NTogglePlayerPuke();
        NPlayerChangeDirection _moveDirectionMsg = new NPlayerChangeDirection();
        CRestoreStartPositions _respawnMsg = new CRestoreStartPositions();

        AWallSliding _wallSlidingMsg = new AWallSliding();
        ASwimming _swimmingMsg = new ASwimming();
        ASwimmingTurn _swimmingTurnMsg = new ASwimmingTurn();
        CChangePukeType _changePukeMsg = new CChangePukeType();
        CTriggerAbilityEggCrack _triggerAbilityCrack = new CTriggerAbilityEggCrack();

        NPlayerTeleportInEnd _teleportInCompleteMsg = new NPlayerTeleportInEnd();
        NPlayerTeleportOutNestExplode _teleportOutNestMsg = new NPlayerTeleportOutNestExplode();
        NPlayerTeleportOut _teleportOutMsg = new NPlayerTeleportOut();
        NPlayerTeleportDeath _teleportDeathMsg = new NPlayerTeleportDeath();

        NPukeCollision _grabPukeMsg = new NPukeCollision();

        NPlayerStandingStill _standStillMsg = new NPlayerStandingStill();
        NPlayerSticking _stickingMsg = new NPlayerSticking();
        NPlayerJump _jumpMsg = new NPlayerJump();


        // COMPONENT GETTERS

        public PukeType currentPukeType {
            get {
                return _currentPukeType;
            }
        }

        //// Returns the current puke type, but if it`s the rocket, it returns
        //// the previous puke type.
        public PukeType currentPukeTypeIgnoreRocket {
            get {
                return _currentPukeType == PukeType.Rocket ? _prevPukeType : _currentPukeType;
            }
        }

        public BoxCollider2D physicsCollider {
            get {
                return _controller.collider;
            }
        }

        /// <summary>
        /// Cause of the current death. It comes from the death message, is forced to Instant by a
        /// squish, and is reset to Normal on respawn; DeathStart passes it to the death animation
        /// as isInstant.
        /// </summary>
        public KillType killType { get; protected set; }

        /// <summary> Returns the direction the character is facing rightwards (1) or leftwards (-1). </summary>
        public int WalkDirection {
            get {
                return _walkDirection;
            }
        }


        /// <summary>
        /// Hooks Kill to the controller's squish event before Initialise wraps it. Listeners are
        /// registered here, ahead of Initialise.
        /// </summary>
        protected override void Awake () {
            _controller = GetComponent<Controller2D> ();
            _controller.OnSquish += Kill;

            instance = this;
            Messenger.Dispatch ( new NRegisterPlayer () { player = this } );

            InitListeners ();
        }

        /// <summary>
        /// Subscribes every message handler. It also has the PukeController child, found even when
        /// inactive, register its own listeners.
        /// </summary>
        public override void InitListeners () {
            base.InitListeners ();

            Messenger.AddListener<CToggleAcceptingInput> ( OnToggleInput );

            Messenger.AddListener<CTriggerLeftInput> ( OnTriggerLeftInput );
            Messenger.AddListener<CTriggerRightInput> ( OnTriggerRightInput );

            Messenger.AddListener<CTriggerPlayerDeath> ( OnTriggerDeath );
            Messenger.AddListener<CTriggerPlayerBounce> ( OnTriggerBounce );
            Messenger.AddListener<CTriggerPlayerStunBounce> ( OnTriggerStunBounce );
            Messenger.AddListener<CTriggerTrampoline> ( OnTriggerTrampoline );
            Messenger.AddListener<CTriggerPlayerPoolBounce> ( OnTriggerPoolBounce );
            Messenger.AddListener<CTriggerGrip> ( OnTriggerGrip );

            Messenger.AddListener<CChangePukeType> ( OnChangePuke );
            Messenger.AddListener<NPlayerHitPool> ( OnSwimming );

            Messenger.AddListener<CRestoreStartPositions> ( Respawn );

            Messenger.AddListener<NPlayerTeleportInStart> ( OnTeleportInStart );

            Messenger.AddListener<NPlayerTeleportTimeOut> ( OnTeleportTimeOut );

            Messenger.AddListener<CTriggerNewPlayerAbility> ( OnNewplayerAbility );

            GetComponentInChildren<PukeController> ( true ).InitListeners ();
        }

        /// <summary>
        /// Prepares a fresh life: ground checks on, not yet started, placed at the last checkpoint,
        /// Normal puke, and a warp-in with input off.
        /// </summary>
        public override void Initialise () {
            base.Initialise ();
            // Wraps the current squish handler so killType becomes Instant before the original
            // handler runs, which makes the death animation play its instant variant.
            var origOnSquish = _controller.OnSquish;
            _controller.OnSquish = () => { killType = KillType.Instant; origOnSquish (); };

            _controller.isCheckingForGround = true;

            _hasStarted = false;

            // Resets horizontal scale to -1 before the warp-in.
            _scale.x = -1;
            transform.localScale = _scale;

            // Spawns at the last checkpoint and snaps the camera there without smoothing; with no
            // checkpoint the scene position is kept.
            if (Checkpoint.LastCheckpoint != null) {
                transform.position = Checkpoint.LastCheckpoint.transform.position;
                CameraController.Instance.UpdateCameraWithoutSmoothing ();
            } else {
                D.Warn ( "Missing start point, add Player Start Point to first checkpoint" );
            }

            _deathPuke = GetComponentInChildren<DeathPuke> ();

            // Starts in Normal puke through the same handler used for messages, so hair, colliders
            // and countdown follow one path; before _isInitialised is set, that handler only
            // records the type.
            var changeMsg = new CChangePukeType ();
            changeMsg.type = PukeType.Normal;
            OnChangePuke ( changeMsg );

            // The player warps in; WarpInComplete hands over the input.
            ForceNewState ( CharacterStates.GilbertWarpIn );
            // Input stays off until the WarpInComplete animator event turns it back on.
            MonoSingleton<PlayerInputController>.instance.isAcceptingInput = false;
        }


        /// <summary>
        /// Per-frame movement. It computes x then y velocity, moves through Controller2D, tracks
        /// idle time, picks a state, then clears velocity blocked by contacts. Each early return
        /// below hands control of the position to other code: the level end, ability sequence, boss
        /// puke entry and teleports.
        /// </summary>
        protected override void Update () {

            if (!_isInitialised) {
                return;
            }

            if (_isMegaChickenLegsLevelComplete) {
                return;
            }

            if (_isGettingNewAbility) {
                return;
            }

            if (isEnteringBossPuke) {
                return;
            }

            if (_isTeleporting) {
                return;
            }

            // While dying after the level has started, gravity is added straight to the transform,
            // bypassing Controller2D collision. Once _isDead is set, nothing in this method moves
            // the player.
            if (_isDying && _hasStarted && !_isDead) {
                // apply gravity
                if (_hasGravity) {
                    _velocity.y += _gravity * Time.deltaTime;
                    transform.position += _velocity * Time.deltaTime;
                }
            } else if (!_isDead) {
                // // Calculate x velocity
                if (_hasStarted) {

                    // Trampoline bounces keep their launch x speed. Grips hold the player at the
                    // hang point once the approach tween has finished.
                    if (_isTrampolining) {
                    } else if (_isGripping) {
                        if (!_gripTween.IsPlaying ()) {
                            UpdateGrippingPosition ();
                        }
                    } else {
                        // Steers toward full speed in the walk direction, smoothed with the
                        // grounded or airborne acceleration time.
                        float targetVelocityX = _walkDirection * moveSpeed;
                        bool shouldUpdateVelocity = true;

                        // After the level is finished and the player is grounded, brake to zero;
                        // below 3 the speed snaps to 0. For example, vx 2.5 becomes 0 at once,
                        // while vx 6 keeps easing down.
                        if (_hasFinished) {
                            if (_controller.collisions.below) {
                                targetVelocityX = 0;

                                if (Mathf.Abs ( _velocity.x ) < 3f) {
                                    shouldUpdateVelocity = false;
                                    _velocity.x = 0f;
                                }
                            }
                        }

                        if (shouldUpdateVelocity) {
                            _velocity.x = Mathf.SmoothDamp ( _velocity.x, targetVelocityX, ref _velocityXSmoothing, (_controller.collisions.below) ? accelerationTimeGrounded : accelerationTimeAirborne );
                        }

                        // Airborne against a wall in the walk direction, horizontal speed is
                        // dropped unless in Rocket mode. This applies only when the side slope
                        // angle differs from the ground slope angle.
                        if (!_controller.collisions.below) {

                            if (_controller.collisions.left || _controller.collisions.right) {
                                if (_controller.collisions.slopeAngleCurrentGround != _controller.collisions.slopeAngleCurrentSide) {
                                    int wallWalkDir = (_controller.collisions.left) ? -1 : 1;

                                    if (wallWalkDir == _walkDirection) {
                                        if (currentPukeType != PukeType.Rocket) {
                                            _velocity.x = 0;

                                        }
                                    }
                                }
                            }

                        }
                    }
                } else {
                    // Before the first key press the player does not move sideways.
                    _velocity.x = 0;
                }

                // Calculate y velocity
                if (_isGripping || !_hasGravity) {
                    _velocity.x = 0;
                    _velocity.y = 0;
                } else if (_currentState == CharacterStates.GilbertWallSlide) {
                    if (_controller.collisions.left && _isLeftPressed || _controller.collisions.right && _isRightPressed) {
                        _velocity.y = Mathf.SmoothDamp ( _velocity.y, _gravity * wallSlideGripTargetVelocityPercent, ref _velocityYSmoothing, accelerationTimeWallSlideGrip );
                    } else {
                        _velocityYSmoothing = 0;
                        _velocity.y += _gravity * Time.deltaTime * wallSlideVelocityModifier;
                    }

                } else {
                    // Clearing the y smoothing state keeps a stale SmoothDamp velocity from
                    // carrying into the next gripped slide.
                    _velocityYSmoothing = 0;
                    _velocity.y += _gravity * Time.deltaTime;
                }

                // Finally, move
                _controller.Move ( _velocity * Time.deltaTime, Vector2.right * _walkDirection );

                // Send <no movement> messages 
                if (_hasStarted && MonoSingleton<PlayerInputController>.instance.isAcceptingInput) {
                    // Idle time accumulates only while the level runs and input is accepted. The
                    // message is sent every idle frame with the running total; any other state
                    // resets it.
                    if (_currentState == CharacterStates.GilbertIdle || _currentState == CharacterStates.GilbertWallIdle) {
                        _standStillMsg.duration += Time.deltaTime;
                        Messenger.Dispatch ( _standStillMsg );
                    } else {
                        _standStillMsg.duration = 0;
                    }
                } else {
                    _standStillMsg.duration = 0;
                }
            }

            // Update player state
            CharacterStates newState = DetermineState ();
            // State is chosen after moving, so DetermineState sees this frame's collisions and
            // velocity.
            TrySetNewState ( newState );

            // Skipped while dying, so a death fall keeps its speed.
            if (!_isDying) {
                // don't store any velocity if you are touching the floor
                if ((_controller.collisions.above && _velocity.y > 0)
                    || (_controller.collisions.below && _velocity.y < 0)) {
                    // Cancels speed into a ceiling or floor, so it does not build up over frames
                    // of contact.
                    _velocity.y = 0;
                }


                // Idle states also drop horizontal speed, after state selection.
                if (_currentState == CharacterStates.GilbertIdle
                    || _currentState == CharacterStates.GilbertWallIdle) {
                    _velocity.x = 0;
                }
            }

        }

        /// <summary>
        /// Public way for other objects to set facing; like every facing change here, it broadcasts
        /// NPlayerChangeDirection.
        /// </summary>
        public void SuggestMoveDirection ( bool isMovingLeft ) {
            SetMoveDirection ( isMovingLeft );
        }

        /// <summary>
        /// Stops the player, announces NLevelCompleted and shows the score panel. Velocity is
        /// copied first so a Rocket finish can keep its momentum.
        /// </summary>
        public void SetLevelComplete () {

            var vel = _velocity;

            // Skipped after the mega-chicken ending, so its swirl state and freeze are left in
            // place.
            if (!_isMegaChickenLegsLevelComplete) {
                ResetPuking ();
                _velocity.x = _velocity.y = 0;
                _currentState = CharacterStates.None;
                // With this set, Update brakes to a stop and DetermineState ends in Idle once
                // grounded.
                _hasFinished = true;
            }

            // In Rocket mode the countdown stops and its completion handler runs at once,
            // reverting to the previous puke type; the saved velocity is then put back.
            if (_currentPukeType == PukeType.Rocket) {
                MonoSingleton<UIController>.instance.StopGameCountdownTimer ();
                OnCountDownComplete ( null );
                _velocity = vel;
            }

            Messenger.Dispatch ( new NLevelCompleted () );
            MonoSingleton<UIController>.instance.Show<ScorePanel> ();

        }

        /// <summary>
        /// Freezes the player for the final ending. The flag makes Update return early every frame,
        /// so nothing replaces the swirl state.
        /// </summary>
        public void SetMegaChickenLevelComplete () {

            _isMegaChickenLegsLevelComplete = true;
            ResetPuking ();
            _velocity.x = _velocity.y = 0;

            ForceNewState ( CharacterStates.GilbertEndGameSwirl );
        }

        /// <summary>
        /// All three Respawn overloads lead to the CRestoreStartPositions handler below.
        /// </summary>
        public override void Respawn () {
            Respawn ( null );
        }

        public override void Respawn ( bool resetAnimator ) {
            Respawn ( null );
        }

        /// <summary>
        /// Handles CRestoreStartPositions by restoring a clean, living, unstarted player.
        /// StopAllCoroutines ends leeway timers, the air-puke burst and an off-screen fall.
        /// </summary>
        public void Respawn ( CRestoreStartPositions msg ) {
            base.Respawn ( false );

            StopAllCoroutines ();

            Checkpoint restorePoint = null;

            // new puke level (now checkpoints) should be mostly foolproof
            restorePoint = Checkpoint.LastCheckpoint;
            if (restorePoint == null) {
                var checkpoints = FindObjectsOfType<Checkpoint> ();
                foreach (var checkpoint in checkpoints) {
                    if (!checkpoint.active) continue;
                    restorePoint = checkpoint;
                    break;
                }
            }

            // Clears every mode flag and both held keys so no stick, grip, bounce or swim carries
            // into the new life.
            killType = KillType.Normal;
            ResetPuking ();
            _hasGravity = true;
            _isGripping = false;
            _isTrampolining = false;
            _isSwimming = false;
            _velocity = Vector3.zero;
            ForceNewState ( CharacterStates.GilbertIdle );
            _controller.collider.enabled = true;

            _isLeftPressed = false;
            _isRightPressed = false;

            _isDead = false;
            // Cleared so the next key press restarts the level through CheckValidInput.
            _hasStarted = false;

            CameraController.Instance.enabled = true;

            // In a teleport level, position and body collider are left for the teleport sequence
            // to handle.
            if (!_isInTeleportLevel) { bodyCollider.gameObject.SetActive ( true ); }
            if (restorePoint != null) {
                if (!_isInTeleportLevel) {
                    transform.position = restorePoint.transform.position;
                }

                // Leaving Rocket on respawn clears rotation, stops the countdown and drops its
                // subscription before the puke type changes.
                if (_currentPukeType == PukeType.Rocket) {
                    ResetJetpack ();
                    MonoSingleton<UIController>.instance.StopGameCountdownTimer ();

                    Messenger.RemoveListener<NCountdownTimerComplete> ( OnCountDownComplete );
                }

                // Restores the checkpoint's saved puke type by dispatching a change message that
                // OnChangePuke receives; if the type already matches, only the hair is refreshed.
                // With no restore point found, position and puke type stay as they were.
                if (_currentPukeType != restorePoint.savedPukeType) {
                    _changePukeMsg.type = restorePoint.savedPukeType;
                    _changePukeMsg.jetpackDuration = 0;
                    Messenger.Dispatch ( _changePukeMsg );
                } else {
                    SetHairStyle ( _currentPukeType );
                }
            }

            CameraController.Instance.UpdateCameraWithoutSmoothing ();
        }

        /// <summary>
        /// Runs every frame after movement and returns the state to enter, or None to keep the
        /// current one. It also has side effects: it applies jetpack steering, sticky grabs,
        /// gravity toggles, puking and leeway jumps, so it runs once per frame only.
        /// </summary>
        protected override CharacterStates DetermineState () {
            // wallDir is -1 when touching left, 1 when touching right, and 0 for neither; left
            // wins if both are touched.
            int wallDir = (_controller.collisions.left || _controller.collisions.right) ? ((_controller.collisions.left) ? -1 : 1) : 0;
            // Grab direction is reset each frame and set only by a sticky grab below.
            _controller.grabingDirection = Controller2D.Direction.None;

            if (_isDead) {
                return CharacterStates.GilbertDeath;
            }

            // If you're dying, don't allow any further state changes
            if (_isDying) { return CharacterStates.None; }

            // Warp and nest states are held until animator events replace them.
            if (_currentState == CharacterStates.GilbertWarpIn
                || _currentState == CharacterStates.GilbertWarpOut
                || _currentState == CharacterStates.GilbertEnterNest
                || _currentState == CharacterStates.GilbertExitNest) {
                return _currentState;
            }

            // Corner flags are computed only for Sticky; other types pass false, and the stick
            // checks return early for them anyway.
            bool isHandsAboveCorner = false;
            bool isFeetBelowCorner = false;
            if (_currentPukeType == PukeType.Sticky) {
                CheckForCloseToCorner ( ref isHandsAboveCorner, ref isFeetBelowCorner );
            }

            // A bounce ends when the player sticks to a wall or ceiling, or starts falling; a stun
            // bounce then plays its end state.
            if (_isTrampolining) {
                if (CheckForWallStick ( isHandsAboveCorner, isFeetBelowCorner )) {
                    _isTrampolining = false;
                    return CharacterStates.None;
                } else if (CheckForCeilingStick ( isHandsAboveCorner, isFeetBelowCorner )) {
                    _isTrampolining = false;
                    return CharacterStates.None;
                } else if (_velocity.y < 0) {
                    _isTrampolining = false;

                    if (_currentState == CharacterStates.GilbertStunBounce) {
                        return CharacterStates.GilbertStunBounceEnd;
                    }

                    return CharacterStates.GilbertJumpMid;
                }

                return CharacterStates.None;
            }

            // While gripping, state comes from the grip tween and key handlers, not from here.
            if (_isGripping) {
                return CharacterStates.None;
            }

            // Before the first key press the player stands idle, unless a warp is still playing.
            if (!_hasStarted) {
                _velocity.x = 0;

                if (_currentState == CharacterStates.GilbertWarpIn || _currentState == CharacterStates.GilbertWarpOut) { return _currentState; }

                return CharacterStates.GilbertIdle;
            } else if (_currentPukeType == PukeType.Rocket) {
                if (!_isGettingNewAbility) {
                    if (_isLeftPressed || _isRightPressed) {
                        _jetpackRotation += _jetpackCurrentIncrement * Time.deltaTime;

                        UpdateCharacterRotation ( _jetpackRotation );
                    }

                    _velocity.x = Mathf.Sin ( _jetpackRotation * Mathf.Deg2Rad ) * _walkDirection * jetpackPower;
                    _velocity.y = Mathf.Cos ( _jetpackRotation * Mathf.Deg2Rad ) * jetpackPower;

                    return CharacterStates.GilbertJetpackStart;
                }

                return CharacterStates.None;
            } else if (_currentPukeType == PukeType.AuntBoss) {
                if (!isEnteringBossPuke) {
                    float rotationIncrement = auntBossRotationIncrement * Time.deltaTime;

                    if (_isLeftPressed || _isRightPressed) {
                        if (_isLeftPressed && _isRightPressed) {
                            MoveJetpackRotationTowardsZero ( rotationIncrement );
                            rotationIncrement = 0;
                        } else if (_isLeftPressed) {
                            rotationIncrement *= -1;
                        }

                        _jetpackRotation = Mathf.Clamp ( _jetpackRotation + rotationIncrement, -auntBossRotationMax, auntBossRotationMax );
                    } else if (_jetpackRotation != 0) {
                        MoveJetpackRotationTowardsZero ( rotationIncrement );
                    }

                    UpdateCharacterRotation ( _jetpackRotation );
                    UpdateCharacterPositionX ( _jetpackRotation );
                }

                return CharacterStates.GilbertJetpackStart;
            } else {
                // Stays true unless this frame grabs a surface carrying a PlayerAttachedChecker.
                bool shouldLeaveGrip = true;

                // Sticky grab. While not rising, pressing into a touched side wall raycasts that
                // way; while not falling, touching a ceiling with either key held raycasts up. A
                // hit dispatches NPukeCollision.
                if (_currentPukeType == PukeType.Sticky) {
                    if (velocity.y <= 0) {
                        if (_controller.collisions.left && _isLeftPressed) {
                            _controller.grabingDirection = Controller2D.Direction.Left;
                            DoGrabPuke ( Vector2.left );
                        } else if (_controller.collisions.right && _isRightPressed) {
                            _controller.grabingDirection = Controller2D.Direction.Right;
                            DoGrabPuke ( Vector2.right );
                        }
                    }

                    if (velocity.y >= 0) {
                        if (_controller.collisions.above) {
                            if (_isLeftPressed || _isRightPressed) {
                                _controller.grabingDirection = Controller2D.Direction.Up;
                                DoGrabPuke ( Vector2.up );
                            }
                        }
                    }

                    // When a grab happened, the grabbed collider's checker is marked attached, and
                    // the previous checker is released if it sits on another object.
                    if (_controller.grabingDirection != Controller2D.Direction.None) {
                        var currentChecker = _controller.GetGrabCollider ().GetComponent<PlayerAttachedChecker> ();
                        if (currentChecker != null) {
                            if (_currentAttachChecker != null && (currentChecker.gameObject != _currentAttachChecker.gameObject)) {
                                _currentAttachChecker.TogglePlayerAttached ( false );
                            }
                            currentChecker.TogglePlayerAttached ( true );
                            _currentAttachChecker = currentChecker;
                            shouldLeaveGrip = false;
                        }
                    }
                }

                // With no grab this frame, the last attached surface is released.
                if (shouldLeaveGrip && _currentAttachChecker != null) {
                    _currentAttachChecker.TogglePlayerAttached ( false );
                    _currentAttachChecker = null;
                }

                if (_controller.collisions.below) { // normal ground
                    // Landing in a pool while falling starts swimming, keeping puke on only while
                    // a key is held.
                    if (_isSwimming && _velocity.y < 0) {
                        TogglePuking ( _isLeftPressed || _isRightPressed );
                        SendSwimmingMessage ();
                        return CharacterStates.GilbertSwimmingStart;
                    }

                    // Just after a jump or swim exit the controller can still report ground; while
                    // rising, the jump state is kept.
                    if (_currentState == CharacterStates.GilbertJumpStart || _currentState == CharacterStates.GilbertSwimmingEnd) {
                        if (_velocity.y > 0) {
                            return CharacterStates.None;
                        }
                    }

                    // Landing from an airborne state: an open ground-jump leeway window turns the
                    // landing straight into a jump; otherwise puking stops and the landing plays.
                    if (_velocity.y <= 0) {
                        if (_currentState == CharacterStates.GilbertJumpStart || _currentState == CharacterStates.GilbertJumpMid || _currentState == CharacterStates.GilbertBounceMid || _currentState == CharacterStates.GilbertBounceStart || _currentState == CharacterStates.GilbertStunBounce || _currentState == CharacterStates.GilbertSwimmingEnd || _currentState == CharacterStates.GilbertArmHangJump || _currentState == CharacterStates.GilbertWallSlideJump || _currentState == CharacterStates.GilbertStickyWallJump) {
                            if (_isCheckingGroundJumpLeeway) {
                                return NormalJump ();
                            } else {

                                TogglePuking ( false );
                                return CharacterStates.GilbertJumpEnd;
                            }
                        }
                    }

                    // Reaching the ground while wall sliding ends the slide.
                    if (_currentState == CharacterStates.GilbertWallSlide) {

                        return CharacterStates.GilbertWallSlideEnd;
                    }

                    // In settled ground states, gravity and upright rotation are restored. A
                    // finished level ends in Idle once stopped, and walking into a wall in the
                    // walk direction becomes wall idle.
                    if (_currentState != CharacterStates.GilbertWallIdle
                        && _currentState != CharacterStates.GilbertWallSlideEnd
                        && _currentState != CharacterStates.GilbertJumpStart
                        && _currentState != CharacterStates.GilbertBounceStart
                        && _currentState != CharacterStates.GilbertStunBounce
                        && _currentState != CharacterStates.GilbertSwimmingEnd) {
                        _hasGravity = true;

                        UpdateCharacterRotation ( 0 );

                        if (_hasFinished && _velocity.x == 0 && _controller.collisions.below) {
                            // Clearing _hasStarted ends the run, so later key releases are
                            // rejected.
                            _hasStarted = false;
                            return CharacterStates.Idle;
                        }

                        if (wallDir == _walkDirection) {
                            _velocity.x = 0;

                            return CharacterStates.GilbertWallIdle;
                        }
                    } else if (wallDir == 0) {
                        // From wall idle with no wall contact left, the player runs again.
                        if (_currentState == CharacterStates.GilbertWallIdle && _currentState != CharacterStates.GilbertRunFlip) {
                            return CharacterStates.GilbertRun;
                        }
                    }
                } else if (_currentPukeType == PukeType.Sticky) {
                    // A key held toward the wall counts as blocking only when the hands are not
                    // above a corner.
                    bool isLeftBlockedCorner = !isHandsAboveCorner ? _isLeftPressed : false;
                    bool isRightBlockedCorner = !isHandsAboveCorner ? _isRightPressed : false;

                    if (CheckForWallStick ( isHandsAboveCorner, isFeetBelowCorner )) {
                        return CharacterStates.None;
                    }

                    // A wall in the walk direction becomes a wall slide while falling, unless
                    // blocked by a held key; a held key with the hands below the corner was
                    // already handled by CheckForWallStick.
                    if ((_controller.collisions.left && _walkDirection == -1 && !isLeftBlockedCorner)
                        || (_controller.collisions.right && _walkDirection == 1 && !isRightBlockedCorner)) {
                        if (!_controller.collisions.below && _velocity.y <= 0) {//in air (not moving against wall)
                            _hasGravity = true;

                            ResetPuking ();

                            // force upright rotation
                            UpdateCharacterRotation ( 0 );

                            SendWallSlidingMessage ();

                            return CharacterStates.GilbertWallSlide;
                        }
                    }

                    // When falling along a wall, a turning press made shortly before can still
                    // fire a wall jump.
                    if ((_controller.collisions.left || _controller.collisions.right)
                        && !_controller.collisions.below && _velocity.y < 0) {

                        if (CheckForLeewayWallJump ( wallDir )) { return CharacterStates.None; }
                    } else if (CheckForCeilingStick ( isHandsAboveCorner, isFeetBelowCorner )) {
                        return CharacterStates.None;
                    } else if ((_currentState == CharacterStates.GilbertArmHangStart || _currentState == CharacterStates.GilbertStickyRoofStart)
                        && ((_walkDirection == -1 && !_isLeftPressed) || (_walkDirection == 1 && !_isRightPressed))) {
                        _hasGravity = true;
                        CeilingJump ();
                    } else {
                        // force upright rotation
                        UpdateCharacterRotation ( 0 );

                        // Free fall with no contacts hands over to Falling, which may force a
                        // jump-mid state.
                        if (!_controller.collisions.left
                            && !_controller.collisions.right
                            && !_controller.collisions.below
                            && Falling ()) { return CharacterStates.None; }
                    }
                } else { // not sticky 
                    bool isWallSliding = _currentState == CharacterStates.GilbertWallSlide;
                    // A wall slide becomes jump mid once no side contact remains; otherwise the
                    // slide message is refreshed each frame.
                    if (isWallSliding) {
                        if (!_controller.collisions.left
                            && !_controller.collisions.right) {
                            return CharacterStates.GilbertJumpMid;
                        }

                        SendWallSlidingMessage ();
                    } else {
                        // Falling against a wall: a leeway wall jump is tried first, then the fall
                        // speed is capped. If the wall is in the walk direction, facing is set
                        // toward that wall and the slide begins.
                        if ((_controller.collisions.left || _controller.collisions.right) && !_controller.collisions.below && _velocity.y < 0) {
                            // fast falling
                            if (CheckForLeewayWallJump ( wallDir )) { return CharacterStates.None; }

                            if (_velocity.y < -wallSlideSpeedMax) {
                                _velocity.y = -wallSlideSpeedMax;
                            }

                            if (wallDir == _walkDirection) {
                                _velocity.x = 0;
                                SetMoveDirection ( _controller.collisions.left );

                                SendWallSlidingMessage ();
                                ResetPuking ();

                                return CharacterStates.GilbertWallSlide;
                            }
                        }

                        // Hitting a ceiling without sticky puke stops puking and plays the roof
                        // impact.
                        if (_controller.collisions.above) {
                            ResetPuking ();
                            return CharacterStates.GilbertJumpRoofImpact;
                        } else {
                            if (Falling ()) return CharacterStates.None;

                        }
                    }

                }
            }

            return CharacterStates.None;
        }

        /// <summary>
        /// Every facing change is broadcast with the new _walkDirection through
        /// NPlayerChangeDirection.
        /// </summary>
        protected override void SetMoveDirection ( bool isMovingLeft ) {
            base.SetMoveDirection ( isMovingLeft );
            _moveDirectionMsg.direction = _walkDirection;
            Messenger.Dispatch ( _moveDirectionMsg );
        }

        /// <summary>
        /// Activates the GameObject and announces this entity with the shared enabled message.
        /// </summary>
        protected override void Enable () {
            gameObject.SetActive ( true );

            enabledMessage.entity = this;
            Messenger.Dispatch ( enabledMessage );
        }

        /// <summary>
        /// Snaps onto the hang point; the x offset mirrors with facing. With no grip, nothing
        /// moves.
        /// </summary>
        protected void UpdateGrippingPosition () {
            if (_currentGrip == null) { return; }
            Vector3 playerPos = _currentGrip.transform.position;
            playerPos.x += _gripOffset.x * _walkDirection;
            playerPos.y += _gripOffset.y;
            transform.position = playerPos;
        }

        /// <summary>
        /// One-key-per-side scheme. A press opposite the facing turns and may wall jump or
        /// jump-turn, a press along the facing jumps or starts a run, and releasing the facing key
        /// shortens the jump.
        /// </summary>
        private CharacterStates DetermineStateAfterTrigger ( bool isKeyLeft, bool isKeyDown ) {
            if (!_hasStarted) return CharacterStates.None;
            if (_isDead) return CharacterStates.None;

            // Wall side is taken as right unless touching left, so WallJump pushes left by
            // default.
            int wallDir = (_controller.collisions.left) ? -1 : 1;
            bool isRight = (_walkDirection == 1) ? true : false;

            // True when the key points opposite the current facing. For example, Left pressed
            // while facing right gives isKeyLeft true and isRight true.
            bool isButtonMovingSameDir = isKeyLeft ? isKeyLeft == isRight : isKeyLeft == isRight;

            // During the ability sequence an opposite press only flips facing; the current y scale
            // is reapplied so the sequence's shrink is kept.
            if (_isGettingNewAbility) {
                if (isKeyDown) {
                    if (isButtonMovingSameDir) {
                        float scaleY = transform.localScale.y;
                        SetMoveDirection ( _walkDirection != -1 );
                        transform.localScale = _scale * scaleY;
                    }
                }

                return CharacterStates.None;
            }

            // Rocket: any press restarts the steering ease. An opposite press also flips facing
            // and mirrors the angle, so the flight path keeps its heading.
            if (_currentPukeType == PukeType.Rocket) {

                if (isKeyDown) {
                    StartJetpackEase ();
                }

                if (isKeyDown && isButtonMovingSameDir) {
                    SetMoveDirection ( _walkDirection != -1 );

                    _jetpackRotation *= -1;
                }
                // Stop jiggery pokery with opposite key since user isnt holding actual button and will be released later
                else if (!isKeyDown && (_isLeftPressed || _isRightPressed)) {

                    // Releasing one key while the other is still held turns toward the held key,
                    // mirrors the angle and restarts the ease.
                    if (_walkDirection == -1 && _isRightPressed) {
                        SetMoveDirection ( false );
                        _jetpackRotation *= -1;
                        StartJetpackEase ();
                    } else if (_walkDirection == 1 && _isLeftPressed) {
                        SetMoveDirection ( true );
                        _jetpackRotation *= -1;
                        StartJetpackEase ();
                    }

                } else if (!isKeyDown) {
                    // With all keys released, steering stops at once.
                    _jetpackEaseTween.Kill ();

                    _jetpackCurrentIncrement = 0;
                }

                return CharacterStates.None;
            } else if (_currentPukeType == PukeType.AuntBoss) {

                return CharacterStates.None;
            } else if (_isTrampolining) { return CharacterStates.None; }

            // While gripping, any press leaps off, turning first if the key opposes the facing.
            if (_isGripping) {
                if (isKeyDown) {
                    if (isButtonMovingSameDir) {
                        SetMoveDirection ( _walkDirection != -1 );
                        _gripTween.Kill ();
                    }

                    GripJump ();
                }

                return CharacterStates.None;
            }

            // Any key event closes the ground-jump leeway window; an airborne press below reopens
            // it.
            _isCheckingGroundJumpLeeway = false;
            StopCoroutine ( "DisableGroundJumpLeeway" );

            // On key down, a pending wall-jump leeway is replaced by this press.
            if (isKeyDown) {
                _isCheckingWallJumpLeeway = false;
                StopCoroutine ( "DisableWallJumpLeeway" );

                // Turning press: face the key, cut an ongoing jump to the minimum jump speed, and
                // start a 0.2 s air-puke burst unless a wall-slide jump is playing.
                if (isButtonMovingSameDir) {
                    SetMoveDirection ( isKeyLeft );
                    ResetJumpVelocity ();

                    if (_currentState != CharacterStates.GilbertWallSlideJump) {
                        TogglePuking ( true );
                        _isAirPuking = true;
                        StopCoroutine ( "DisableAirPuke" );
                        StartCoroutine ( "DisableAirPuke" );
                    }
                }

                // From idle, or from wall idle when turning away, a press starts a run.
                if (_currentState == CharacterStates.GilbertIdle
                    || (_currentState == CharacterStates.GilbertWallIdle && isButtonMovingSameDir)) {

                    return CharacterStates.GilbertRun;
                } else if (isButtonMovingSameDir) { // change of intention
                    // Turning in the air near the ground counts as a turn; otherwise it can wall
                    // jump now or within the leeway window. For example, groundDistance 0.3 with
                    // leeway 0.5 counts as close.
                    bool isCloseToGround = _controller.collisions.groundDistance < groundDistanceLeewayForTurn;

                    // A ceiling stick or arm hang takes priority, and the press leaps off it.
                    if (CeilingJump ()) { return CharacterStates.None; }

                    if (_controller.collisions.left || _controller.collisions.right) {
                        if (!isCloseToGround && _currentState != CharacterStates.GilbertRun) {
                            WallJump ( wallDir );
                            return CharacterStates.None;
                        }
                    }

                    // Close to the ground, no wall-jump leeway is kept; if still airborne, Run is
                    // returned so the landing continues into a run.
                    if (isCloseToGround) {
                        _isCheckingWallJumpLeeway = false;
                        StopCoroutine ( "DisableWallJumpLeeway" );

                        if (!_controller.collisions.below) {
                            return CharacterStates.GilbertRun;
                        }
                    } else {
                        // Far from the ground, the wall-jump leeway opens so that touching a wall
                        // soon still wall jumps through CheckForLeewayWallJump.
                        _isCheckingWallJumpLeeway = true;
                        StartCoroutine ( "DisableWallJumpLeeway" );
                    }

                    // On the ground a turn plays the run flip, or in a pool sends the swim-turn
                    // message instead.
                    if (_controller.collisions.below) {
                        if (_isSwimming) {
                            SendSwimmingTurnMessage ();
                        } else {
                            return CharacterStates.GilbertRunFlip;
                        }
                    }
                } else if (_controller.collisions.below || _isCheckingLedgeJumpLeeway) { /// Jump
                    // On the ground, or just off a ledge within the ledge leeway, the press jumps.
                    return NormalJump ();
                } else if (!_controller.collisions.below && !_controller.collisions.left && !_controller.collisions.right) {
                    // jump leeway
                    _isCheckingGroundJumpLeeway = true;
                    // An airborne press with no wall contact is remembered for
                    // groundJumpLeewayDuration, so landing within that window jumps at once.
                    StartCoroutine ( "DisableGroundJumpLeeway" );
                }
            } else {
                // On key up, from idle the player runs away from the released key; releasing the
                // key that matches the facing ends the jump early.
                if (_currentState == CharacterStates.GilbertIdle) {
                    SetMoveDirection ( !isKeyLeft );
                    return CharacterStates.GilbertRun;
                }
                if (!isButtonMovingSameDir) {
                    ResetOnRelease ();
                }
            }

            return CharacterStates.None;
        }

        /// <summary>
        /// Two-button scheme: one key turns and the other jumps. It is reached from the
        /// change-direction and jump input handlers, with isKeyLeft meaning the turn key.
        /// </summary>
        private CharacterStates DetermineStateAfterTriggerSeparateButtons ( bool isKeyLeft, bool isKeyDown ) {
            if (!_hasStarted) return CharacterStates.None;
            if (_isDead) return CharacterStates.None;

            if (_isGettingNewAbility) { return CharacterStates.None; }

            if (_isTrampolining) { return CharacterStates.None; }

            bool isFacingLeft = _walkDirection == -1 ? true : false;

            // While gripping, the turn key turns on the grip and the jump key leaps off; releases
            // do nothing.
            if (_isGripping) {
                if (isKeyDown) {
                    if (isKeyLeft) {
                        GripTurn ();
                    } else {
                        GripJump ();
                        return CharacterStates.None;
                    }
                }

                return CharacterStates.None;
            }

            // Wall side is taken as right unless touching left.
            int wallDir = (_controller.collisions.left) ? -1 : 1;

            // Turn key: flip facing and cut an upward jump. Rocket only mirrors its angle;
            // otherwise idle starts a run, a sticky wall drops into a fall with gravity, and a run
            // flips.
            if (isKeyLeft) { // direction key pressed
                if (!isKeyDown) { return CharacterStates.None; }
                SetMoveDirection ( !isFacingLeft );
                ResetJumpVelocity ();
                if (_currentPukeType == PukeType.Rocket) {
                    _jetpackRotation *= -1f;
                    return CharacterStates.None;
                }

                if (_currentState == CharacterStates.GilbertIdle || _currentState == CharacterStates.GilbertWallIdle) {
                    return CharacterStates.GilbertRun;
                } else if (_currentState == CharacterStates.GilbertStickyWallStart) {
                    _hasGravity = true;
                    return CharacterStates.GilbertJumpMid;
                } else if (_currentState == CharacterStates.GilbertRun) {
                    return CharacterStates.GilbertRunFlip;
                }
            } else { // jump key pressed
                // Jump key: a ceiling leap comes first, then an airborne wall jump with a facing
                // flip, then a normal jump on the ground or within ledge leeway. Otherwise, in the
                // air, the wall-jump leeway opens.
                if (isKeyDown) {
                    if (CeilingJump ()) { return CharacterStates.None; }

                    if (!_controller.collisions.below) {
                        if (_controller.collisions.left || _controller.collisions.right) {
                            WallJump ( wallDir );
                            SetMoveDirection ( !isFacingLeft );
                            return CharacterStates.None;
                        }
                    }

                    if (_controller.collisions.below || _isCheckingLedgeJumpLeeway) {
                        return NormalJump ();
                    } else { // jump leeway
                        _isCheckingWallJumpLeeway = true;
                        StartCoroutine ( "DisableWallJumpLeeway" );
                    }
                } else {
                    // Releasing the jump key ends the jump early.
                    ResetOnRelease ();
                }
            }

            return CharacterStates.None;
        }


        /// <summary>
        /// Restarts steering from zero and eases it to the full rate over
        /// jetpackRotationEaseDuration with InOutQuad; the tween value always starts at 0.
        /// </summary>
        private void StartJetpackEase () {
            _jetpackEaseTween.Kill ();
            _jetpackCurrentIncrement = 0;

            _jetpackEaseTween = DOTween.To ( () => { return 0; },
                x => { _jetpackCurrentIncrement = jetpackRotationIncrement * x; },
                1, jetpackRotationEaseDuration ).SetEase ( Ease.InOutQuad );
        }

        /// <summary>
        /// Clears all jetpack steering and stands the sprite upright; OnChangePuke calls it on
        /// every puke type change.
        /// </summary>
        private void ResetJetpack () {
            if (_jetpackEaseTween != null) { _jetpackEaseTween.Kill (); }
            _jetpackCurrentIncrement = 0;
            _jetpackRotation = 0;

            UpdateCharacterRotation ( 0 );
        }

        /// <summary>
        /// Steps the angle toward zero without passing it. For example, -1.5 with a step of 2
        /// becomes 0, not 0.5.
        /// </summary>
        private void MoveJetpackRotationTowardsZero ( float increment ) {
            if (_jetpackRotation < 0) {
                _jetpackRotation += increment;
                _jetpackRotation = Math.Min ( _jetpackRotation, 0 );
            } else if (_jetpackRotation > 0) {
                _jetpackRotation -= increment;
                _jetpackRotation = Math.Max ( _jetpackRotation, 0 );
            }
        }

        /// <summary>
        /// Closes the ledge and ground leeway windows, cancels pending release resets and the
        /// air-puke timer, and sets full jump speed. ResetPuking first leaves _isPuking false, so
        /// TogglePuking(true) always dispatches a fresh start.
        /// </summary>
        private CharacterStates NormalJump () {
            _isCheckingLedgeJumpLeeway = false;
            StopCoroutine ( "DisableLedgeLeeway" );
            _isCheckingGroundJumpLeeway = false;
            StopCoroutine ( "DisableGroundJumpLeeway" );
            StopCoroutine ( "DisableAirPuke" );

            CancelInvoke ( "ResetOnRelease" );

            ResetPuking ();

            _velocity.y = _maxJumpVelocity;

            TogglePuking ( true );

            Messenger.Dispatch ( _jumpMsg );

            // Jumping out of a pool uses the swim exit state.
            if (_isSwimming) {
                return CharacterStates.GilbertSwimmingEnd;
            } else {
                return CharacterStates.GilbertJumpStart;
            }
        }

        /// <summary>
        /// Acts only from a ceiling stick or arm hang. It resets the animator offset and rotation,
        /// restores gravity and leaps by ceilingLeap, and returns whether it leapt so callers skip
        /// other jump handling.
        /// </summary>
        private bool CeilingJump () {
            if (_currentState == CharacterStates.GilbertArmHangStart || _currentState == CharacterStates.GilbertStickyRoofStart) {
                CancelInvoke ( "ResetOnRelease" );

                _animator.transform.localPosition = Vector3.zero;
                UpdateCharacterRotation ( 0 );
                _hasGravity = true;

                TogglePuking ( true );

                _velocity.x = _walkDirection * ceilingLeap.x;
                _velocity.y = ceilingLeap.y;

                if (_currentState == CharacterStates.GilbertArmHangStart) {
                    ForceNewState ( CharacterStates.GilbertArmHangJump );
                } else if (_currentState == CharacterStates.GilbertStickyRoofStart) {
                    ForceNewState ( CharacterStates.GilbertStickyRoofJump );
                }

                return true;
            }

            return false;
        }


        /// <summary>
        /// Leaps away from the wall: wallDirX -1 for a left wall gives +wallLeap.x. Sticky also
        /// restores gravity, which sticking had turned off.
        /// </summary>
        private void WallJump ( int wallDirX ) {
            if (_currentPukeType == PukeType.Sticky) {
                _hasGravity = true;
                ForceNewState ( CharacterStates.GilbertStickyWallJump );
            } else {
                ForceNewState ( CharacterStates.GilbertWallSlideJump );

            }

            CancelInvoke ( "ResetOnRelease" );

            TogglePuking ( true );

            _velocity.x = -wallDirX * wallLeap.x;
            _velocity.y = wallLeap.y;
        }

        /// <summary>
        /// Fires a delayed wall jump when, during the leeway window, the key pointing away from the
        /// touched wall is held; it also ends the air-puke burst.
        /// </summary>
        private bool CheckForLeewayWallJump ( int wallDirX ) {
            if (_isCheckingWallJumpLeeway) {
                if (_controller.collisions.left && _isRightPressed || _controller.collisions.right && _isLeftPressed) {
                    _isCheckingWallJumpLeeway = false;
                    StopCoroutine ( "DisableWallJumpLeeway" );
                    _isAirPuking = false;
                    StopCoroutine ( "DisableAirPuke" );

                    WallJump ( wallDirX );
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Raycasts from the player position in the given direction to look for a surface to grab
        /// </summary>
        private void DoGrabPuke ( Vector2 vel ) {
            Debug.DrawRay ( transform.position, vel * 1.5f, Color.magenta );
            // The ray is 1.5 units long along vel and uses the controller's collision mask; a miss
            // sends nothing.
            RaycastHit2D hit = Physics2D.Raycast ( transform.position, vel, 1.5f, _controller.collisionMask );

            if (hit.collider == null) {
                return;
            }

            // Fills the shared message with hit details and the current puke type; system is
            // cleared each time.
            _grabPukeMsg.velocity = vel;
            _grabPukeMsg.collider = hit.collider;
            _grabPukeMsg.normal = hit.normal;
            _grabPukeMsg.position = hit.point;
            _grabPukeMsg.pukeType = currentPukeType;
            _grabPukeMsg.system = null;

            Messenger.Dispatch ( _grabPukeMsg );
        }

        /// <summary>
        /// Leaping off a grip cancels the approach tween, restarts puking and jumps along the
        /// facing direction by gripLeap.
        /// </summary>
        private void GripJump () {
            CancelInvoke ( "ResetOnRelease" );

            _gripTween.Kill ();
            _isGripping = false;
            TogglePuking ( true );

            _velocity.x = _walkDirection * gripLeap.x;
            _velocity.y = gripLeap.y;

            ForceNewState ( CharacterStates.GilbertArmHangJump );
        }

        /// <summary>
        /// Turns on the grip: flips facing, restarts the hang state, stops the approach tween and
        /// snaps to the mirrored hang point at once.
        /// </summary>
        private void GripTurn () {

            SetMoveDirection ( _walkDirection == -1 ? false : true );
            ForceNewState ( CharacterStates.GilbertArmHangStart );
            _gripTween.Kill ();
            UpdateGrippingPosition ();
        }

        /// <summary>
        /// Handles airborne descent and returns true when it forced a new state, so DetermineState
        /// returns None. A leftover jetpack state still moving up goes straight to jump mid.
        /// </summary>
        private bool Falling () {
            if (_currentState == CharacterStates.GilbertJetpackStart) {
                if (_velocity.y > 0) {
                    ForceNewState ( CharacterStates.GilbertJumpMid );
                    return true;
                }
            }

            // Once descending: reset the animator offset, restore gravity, and stop puking unless
            // an air-puke burst is running.
            if (_velocity.y <= 0) {
                _animator.transform.localPosition = Vector3.zero;

                _hasGravity = true;

                if (!_isAirPuking) {
                    TogglePuking ( false );
                }

                if (_currentState == CharacterStates.GilbertJumpRoofImpact) { return false; }

                // Descents from jumps do not open ledge leeway; only leaving the ground without
                // jumping gives ledgeJumpLeewayDuration to still jump.
                bool isJump = _currentState == CharacterStates.GilbertJumpStart || _currentState == CharacterStates.GilbertWallSlideJump || _currentState == CharacterStates.GilbertStickyWallJump || _currentState == CharacterStates.GilbertSwimmingEnd;

                // LEEWAY check - left ledge check
                if (!isJump) { // not from any jumping
                    if (!_isCheckingLedgeJumpLeeway) {
                        if (_controller.collisions.belowOld) { // was on collision below
                            _isCheckingLedgeJumpLeeway = true;
                            StartCoroutine ( "DisableLedgeLeeway" );
                        }
                    }
                }

                // A bounce start moves to bounce mid. Other states become jump mid unless already
                // mid-air or the player was grounded last frame.
                if (_currentState != CharacterStates.GilbertBounceMid && _currentState == CharacterStates.GilbertBounceStart) {
                    ForceNewState ( CharacterStates.GilbertBounceMid );
                    return true;
                } else if (_currentState != CharacterStates.GilbertJumpMid && _currentState != CharacterStates.GilbertBounceMid) {
                    if (!_controller.collisions.belowOld) { // if it was not on ground before
                        ForceNewState ( CharacterStates.GilbertJumpMid );
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Rotates the animator's transform about z; _characterRotation keeps the angle for checks
        /// such as the upright tween on death.
        /// </summary>
        private void UpdateCharacterRotation ( float angle ) {
            _characterRotation.z = angle;
            _animator.transform.localEulerAngles = _characterRotation;
        }

        /// <summary>
        /// Drifts x by tilt. For example, angle 20, max 40 and increment 0.5 give 0.5 * 0.5 = 0.25
        /// per frame, then x is clamped; zero tilt moves nothing.
        /// </summary>
        private void UpdateCharacterPositionX ( float angle ) {
            int normAngle = Math.Sign ( angle );
            if (normAngle == 0) { return; }

            _characterPosition = transform.position;

            float position2DPercent = Mathf.Abs ( angle ) / auntBossRotationMax;
            _characterPosition.x += auntBossPositionIncrement * position2DPercent * normAngle;
            _characterPosition.x = Mathf.Clamp ( _characterPosition.x, auntBossPositionMin, auntBossPositionMax );

            transform.position = _characterPosition;
        }

        /// <summary>
        /// Finds the nearest vertex of a touched polygon collider and raycasts toward it to report
        /// whether the hands or feet have passed that corner.
        /// </summary>
        private void CheckForCloseToCorner ( ref bool isHandsAboveCorner, ref bool isFeetBelowCorner ) {
            float distFromCorner = float.PositiveInfinity;

            Vector3 corner = Vector3.zero;
            Transform cornerParent = null;
            PolygonCollider2D collider = null;

            // Uses the polygon collider touched on the left, else the right, else above; any other
            // collider type gives null.
            if (_controller.collisions.left) {
                collider = _controller.collisions.leftCollider as PolygonCollider2D;
            } else if (_controller.collisions.right) {
                collider = _controller.collisions.rightCollider as PolygonCollider2D;
            } else {
                collider = _controller.collisions.aboveCollider as PolygonCollider2D;
            }

            if (collider != null) {
                // Picks the vertex of the first path nearest the player by squared world distance.
                Vector2[] path = collider.GetPath ( 0 );

                for (int i = 0, count = path.Length; i < count; i++) {
                    cornerParent = collider.transform;
                    Vector3 ptInWorld = collider.transform.TransformPoint ( path[i] );
                    float distFromCheckPoint = (ptInWorld - transform.position).sqrMagnitude;

                    if (distFromCheckPoint < distFromCorner) {
                        corner = ptInWorld;
                        distFromCorner = distFromCheckPoint;
                    }
                }
            }

            // A zero vector means no vertex was found, so both flags keep their false defaults.
            if (corner.sqrMagnitude > 0) {
                Vector3 playerPushUpFromFeetPos = transform.position;
                Vector3 playerPushDownToHandsPos = transform.position;

                // Wall case: two rays along the facing, 0.95 above and 0.4 below the pivot, up to
                // 2 units. A flag stays true when its ray misses the corner's object.
                if (_controller.collisions.left || _controller.collisions.right) {
                    playerPushUpFromFeetPos.y += 0.95f;
                    playerPushDownToHandsPos.y -= 0.4f;
                    float maxRayDistance = 2f;

                    RaycastHit2D rayInFront = Physics2D.Raycast ( playerPushUpFromFeetPos, Vector2.right * _walkDirection, maxRayDistance, _controller.collisionMask );
                    RaycastHit2D rayBehind = Physics2D.Raycast ( playerPushDownToHandsPos, Vector2.right * _walkDirection, maxRayDistance, _controller.collisionMask );

                    isHandsAboveCorner = true;
                    if (rayInFront && rayInFront.transform == cornerParent) {
                        isHandsAboveCorner = false;
                    }

                    isFeetBelowCorner = true;
                    if (rayBehind && rayBehind.transform == cornerParent) {
                        isFeetBelowCorner = false;
                    }
                } else {
                    // Ceiling case: two upward rays up to 4 units, 0.35 ahead of and 1.2 behind
                    // the pivot.
                    isHandsAboveCorner = false;
                    isFeetBelowCorner = false;
                    float maxRayDistance = 4f;

                    playerPushUpFromFeetPos.x += 0.35f * _walkDirection;
                    playerPushDownToHandsPos.x -= 1.2f * _walkDirection;

                    RaycastHit2D rayAbove = Physics2D.Raycast ( playerPushUpFromFeetPos, Vector2.up, maxRayDistance, _controller.collisionMask );
                    RaycastHit2D rayBelow = Physics2D.Raycast ( playerPushDownToHandsPos, Vector2.up, maxRayDistance, _controller.collisionMask );

                    isHandsAboveCorner = true;
                    float handsDist = -1;
                    if (rayAbove && rayAbove.transform == cornerParent) {
                        isHandsAboveCorner = false;
                        handsDist = rayAbove.distance;
                    }

                    isFeetBelowCorner = true;
                    float feetDist = -1;
                    if (rayBelow && rayBelow.transform == cornerParent) {
                        feetDist = rayBelow.distance;
                        isFeetBelowCorner = false;
                    }

                    // When both rays hit but their distances differ by more than 0.3, the farther
                    // one is flagged. For example, hands 1.0 and feet 0.5 set isHandsAboveCorner.
                    if (!isHandsAboveCorner && !isFeetBelowCorner && Mathf.Abs ( handsDist - feetDist ) > 0.3f) {
                        if (handsDist > feetDist) {
                            isHandsAboveCorner = true;
                        } else {
                            isFeetBelowCorner = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sticky only. Pressing into a touched wall while airborne, not rising and with the hands
        /// below the corner turns gravity and puking off; it returns true when it stuck.
        /// </summary>
        private bool CheckForWallStick ( bool isHandsAboveCorner, bool isFeetBelowCorner ) {
            // if puke isn`t sticky, you don`t stick
            if (_currentPukeType != PukeType.Sticky) { return false; }

            if (_controller.collisions.left && _isLeftPressed
                || _controller.collisions.right && _isRightPressed) {
                if (!_controller.collisions.below && !isHandsAboveCorner && _velocity.y <= 0) {
                    _hasGravity = false;
                    ResetPuking ();

                    // Feet below the corner gives an upright edge hang with a zero-speed slide
                    // message; otherwise the player lies flat on the wall.
                    if (isFeetBelowCorner) {
                        UpdateCharacterRotation ( 0 );

                        SendWallSlidingMessage ( true );

                        TrySetNewState ( CharacterStates.GilbertEdgeHangStart );
                    } else {
                        // Tilts to match the wall: a side slope angle of 90 gives 0, and 80 gives
                        // 10.
                        UpdateCharacterRotation ( 90 - _controller.collisions.slopeAngleCurrentSide );

                        Messenger.Dispatch ( _stickingMsg );

                        TrySetNewState ( CharacterStates.GilbertStickyWallStart );
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Sticky only. With a key held and only the ceiling touched while not falling, gravity and
        /// puking turn off and the player clings; it returns true when it stuck.
        /// </summary>
        private bool CheckForCeilingStick ( bool isHandsAboveCorner, bool isFeetBelowCorner ) {
            // if puke isn`t sticky, you don`t stick
            if (_currentPukeType != PukeType.Sticky) { return false; }

            if (_isLeftPressed || _isRightPressed) {
                if (!_controller.collisions.below && !_controller.collisions.left && !_controller.collisions.right
                    && _controller.collisions.above && _velocity.y >= 0) {
                    _hasGravity = false;
                    ResetPuking ();

                    // Near a corner the player arm-hangs with the animator shifted to x -0.5;
                    // otherwise the player lies on the roof, tilted by its slope and mirrored by
                    // facing.
                    if (isHandsAboveCorner || isFeetBelowCorner) {
                        Vector3 basePos = _animator.transform.localPosition;
                        basePos.x = -0.5f;
                        _animator.transform.localPosition = basePos;

                        TrySetNewState ( CharacterStates.GilbertArmHangStart );
                    } else {
                        UpdateCharacterRotation ( -_controller.collisions.slopeAngleCurrentRoof * _walkDirection );
                        TrySetNewState ( CharacterStates.GilbertStickyRoofStart );
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Stops puking and, except in a bounce start, caps upward speed. Jumps cancel pending
        /// Invoke calls of it by name.
        /// </summary>
        private void ResetOnRelease () {
            TogglePuking ( false );

            if (_currentState != CharacterStates.GilbertBounceStart) {
                ResetJumpVelocity ();
            }
        }


        /// <summary>
        /// Ends the air-puke burst 0.2 s after it starts.
        /// </summary>
        private IEnumerator DisableAirPuke () {
            yield return new WaitForSeconds ( 0.2f );

            ResetPuking ();
        }

        /// <summary>
        /// Leeway coroutines are started and stopped by name, so StopCoroutine can cancel a running
        /// one before it clears its flag.
        /// </summary>
        private IEnumerator DisableWallJumpLeeway () {
            yield return new WaitForSeconds ( wallJumpLeewayDuration );

            _isCheckingWallJumpLeeway = false;
        }

        private IEnumerator DisableGroundJumpLeeway () {
            yield return new WaitForSeconds ( groundJumpLeewayDuration );

            _isCheckingGroundJumpLeeway = false;
        }

        private IEnumerator DisableLedgeLeeway () {
            yield return new WaitForSeconds ( ledgeJumpLeewayDuration );

            _isCheckingLedgeJumpLeeway = false;
        }

        /// <summary>
        /// Routes direction-key events. They are ignored while dead or teleporting; the chosen
        /// state is stored, and its animator trigger fires only when it is not None.
        /// </summary>
        private void DetermineKeyAction ( bool isKeyLeft, bool isKeyDown ) {

            if (_isDead || _isTeleporting) { return; }

            CharacterStates newState = DetermineStateAfterTrigger ( isKeyLeft, isKeyDown );
            SetState ( newState );
            if (newState != CharacterStates.None) {
                SetTrigger ( newState );
            }

        }

        /// <summary>
        /// The first key down starts the level: it faces the key, marks the level started and
        /// dispatches NLevelStarted. Releases before that are rejected, as is everything while
        /// dying.
        /// </summary>
        private bool CheckValidInput ( bool isKeyLeft, bool isKeyDown ) {
            if (_isDying) { return false; }

            if (!_hasStarted && isKeyDown) {
                SetMoveDirection ( isKeyLeft );
                _hasStarted = true;

                Messenger.Dispatch ( new NLevelStarted () );
            }

            return _hasStarted;
        }


        /// <summary>
        /// Dispatches NTogglePlayerPuke only when the on/off state changes, carrying the current
        /// puke type.
        /// </summary>
        private void TogglePuking ( bool isStarting ) {

            if (isStarting == _isPuking) { return; }
            _isPuking = isStarting;

            _pukeMsg.isStarting = isStarting;
            _pukeMsg.pukeType = _currentPukeType;
            Messenger.Dispatch ( _pukeMsg );
        }

        /// <summary>
        /// Also ends any air-puke burst before stopping puke.
        /// </summary>
        private void ResetPuking () {
            _isAirPuking = false;
            TogglePuking ( false );
        }

        /// <summary>
        /// Variable jump height: with a minimum of 8, releasing at upward speed 15 drops it to 8,
        /// while speeds at or below 8 are untouched. Skipped during a bounce start.
        /// </summary>
        private void ResetJumpVelocity () {
            if (_currentState == CharacterStates.GilbertBounceStart) { return; }
            if (_velocity.y > _minJumpVelocity) {
                _velocity.y = _minJumpVelocity;
            }
        }

        /// <summary>
        /// isForcingVelocityZero reports a stationary slide, as used for edge hangs.
        /// </summary>
        private void SendWallSlidingMessage ( bool isForcingVelocityZero = false ) {
            _wallSlidingMsg.character = this;
            _wallSlidingMsg.characterID = id;
            _wallSlidingMsg.pukeType = GetMostGroundPuke ();
            _wallSlidingMsg.velocityY = isForcingVelocityZero ? 0 : _velocity.y;

            Messenger.Dispatch ( _wallSlidingMsg );
        }

        private void SendSwimmingMessage () {
            _swimmingMsg.character = this;
            _swimmingMsg.characterID = id;

            Messenger.Dispatch ( _swimmingMsg );
        }

        private void SendSwimmingTurnMessage () {
            _swimmingTurnMsg.character = this;
            _swimmingTurnMsg.characterID = id;

            Messenger.Dispatch ( _swimmingTurnMsg );
        }


        /// <summary>
        /// Maps each puke type to its hair animation trigger; None and unlisted types change
        /// nothing.
        /// </summary>
        private void SetHairStyle ( PukeType pukeType ) {
            if (pukeType == PukeType.Normal) {
                SetAnimationStateTrigger ( CharacterStates.GilbertHairDefault );
            } else if (pukeType == PukeType.Sticky) {
                SetAnimationStateTrigger ( CharacterStates.GilbertHairSticky );
            } else if (pukeType == PukeType.Fire) {
                SetAnimationStateTrigger ( CharacterStates.GilbertHairFire );
            } else if (pukeType == PukeType.Rainbow) {
                SetAnimationStateTrigger ( CharacterStates.GilbertHairRainbow );
            } else if (pukeType == PukeType.AuntBoss) {
                SetAnimationStateTrigger ( CharacterStates.GilbertHairRainbowJetpack );
            } else if (pukeType == PukeType.Rocket) {
                SetAnimationStateTrigger ( CharacterStates.GilbertHairLightning );
            }
        }


        // MESSENGER

        private void OnToggleInput ( CToggleAcceptingInput msg ) {
            // Turning input off clears held keys so none stays pressed; turning it on changes
            // nothing here.
            if (!msg.isAcceptingInput) {
                _isLeftPressed = false;
                _isRightPressed = false;
            }
        }

        /// <summary>
        /// Validity is checked before the held flag is stored, so the press that starts the level
        /// is also acted on.
        /// </summary>
        private void OnTriggerLeftInput ( CTriggerLeftInput msg ) {
            if (_isDead) { return; }

            bool isValid = CheckValidInput ( true, msg.isKeyDown );
            if (!isValid) { return; }

            _isLeftPressed = msg.isKeyDown;
            DetermineKeyAction ( true, msg.isKeyDown );
        }

        private void OnTriggerRightInput ( CTriggerRightInput msg ) {
            if (_isDead) { return; }

            bool isValid = CheckValidInput ( false, msg.isKeyDown );
            if (!isValid) { return; }

            _isRightPressed = msg.isKeyDown;
            DetermineKeyAction ( false, msg.isKeyDown );
        }

        /// <summary>
        /// Two-button handlers feed DetermineStateAfterTriggerSeparateButtons; the change-direction
        /// key passes true and the jump key passes false.
        /// </summary>
        private void OnTriggerChangeDirectionInput ( CTriggerChangeDirectionInput msg ) {
            if (_isDead) { return; }

            bool isValid = CheckValidInput ( true, msg.isKeyDown );
            if (!isValid) { return; }

            CharacterStates newState = CharacterStates.None;
            newState = DetermineStateAfterTriggerSeparateButtons ( true, msg.isKeyDown );
            SetState ( newState );
            if (newState != CharacterStates.None) {
                SetTrigger ( newState );
            }
        }

        private void OnTriggerJumpInput ( CTriggerJumpInput msg ) {
            if (_isDead) { return; }

            bool isValid = CheckValidInput ( false, msg.isKeyDown );
            if (!isValid) { return; }

            CharacterStates newState = CharacterStates.None;
            newState = DetermineStateAfterTriggerSeparateButtons ( false, msg.isKeyDown );
            SetState ( newState );
            if (newState != CharacterStates.None) {
                SetTrigger ( newState );
            }
        }


        /// <summary>
        /// Finishes multi-step sequences driven by animator events, after the base handling runs.
        /// </summary>
        protected override void OnAnimationEvent ( NAnimatorEvent msg ) {
            base.OnAnimationEvent ( msg );

            switch (msg.animEvent) {
                // Death start shows the death puke in the current type; a squish plays its instant
                // variant.
                case CharacterAnimatorEvent.DeathStart:
                    _deathPuke.SetPukeType ( _currentPukeType );
                    _deathPuke.animator.gameObject.SetActive ( true );
                    _deathPuke.animator.SetBool ( "isInstant", killType == KillType.Instant );
                    return;

                // Respawn point of the death animation. A teleport level respawns in place and
                // reports NPlayerTeleportDeath; otherwise CRestoreStartPositions is broadcast,
                // which this controller's Respawn also handles.
                case CharacterAnimatorEvent.DeathRespawn:
                    if (_isInTeleportLevel) {
                        Respawn ();
                        Messenger.Dispatch ( _teleportDeathMsg );
                    } else {
                        Messenger.Dispatch ( _respawnMsg );
                    }

                    return;

                // End of death hides the death puke and clears _isDying, so Update resumes normal
                // movement.
                case CharacterAnimatorEvent.DeathComplete:
                    _deathPuke.animator.gameObject.SetActive ( false );
                    _isDying = false;
                    return;

                case CharacterAnimatorEvent.WallIdleStart:
                    _velocity.x = 0;
                    SetState ( CharacterStates.GilbertWallIdle );
                    return;

                // Jump start lifts the player by jumpInitialHeight at once, before the upward
                // velocity carries it further.
                case CharacterAnimatorEvent.JumpStart:
                    var pos = transform.position;
                    pos.y += jumpInitialHeight;
                    transform.position = pos;
                    return;

                case CharacterAnimatorEvent.JumpMid:
                    SetState ( CharacterStates.GilbertJumpMid );
                    return;

                case CharacterAnimatorEvent.StunBounceEnd:
                    SetState ( CharacterStates.GilbertJumpMid );
                    return;


                case CharacterAnimatorEvent.RunStarted:
                    SetState ( CharacterStates.GilbertRun );
                    return;

                // Warp-in done: stopped, idle, waiting for the first key press, with the body
                // collider and input back on.
                case CharacterAnimatorEvent.WarpInComplete:
                    _velocity = Vector3.zero;
                    _hasStarted = false;
                    _isTeleporting = false;
                    bodyCollider.gameObject.SetActive ( true );
                    SetState ( CharacterStates.Idle );
                    MonoSingleton<PlayerInputController>.instance.isAcceptingInput = true;
                    return;

                // Warp-out done: move to the exit nest, snap the camera, play the nest exit and
                // announce NPlayerTeleportOut.
                case CharacterAnimatorEvent.WarpOutComplete:
                    transform.position = _teleportExitPos;
                    CameraController.Instance.UpdateCameraWithoutSmoothing ();

                    ForceNewState ( CharacterStates.GilbertExitNest );

                    Messenger.Dispatch ( _teleportOutMsg );
                    return;

                // Nest entry done: move to the teleport level entry and warp in.
                case CharacterAnimatorEvent.JumpInNestComplete:
                    transform.position = _teleportEnterPos;
                    ForceNewState ( CharacterStates.GilbertWarpIn );
                    Messenger.Dispatch ( _teleportInCompleteMsg );
                    return;

                case CharacterAnimatorEvent.GilbertExitNest:
                    Messenger.Dispatch ( _teleportOutNestMsg );
                    return;

                // Nest exit done: leave the teleport level and return input.
                case CharacterAnimatorEvent.GilbertExitNestComplete:
                    _isTeleporting = false;
                    bodyCollider.gameObject.SetActive ( true );
                    _isInTeleportLevel = false;
                    MonoSingleton<PlayerInputController>.instance.isAcceptingInput = true;
                    SetState ( CharacterStates.Idle );
                    return;
            }
        }

        /// <summary>
        /// Ignored once dead or dying. The Rocket countdown and every leeway timer stop before the
        /// kill type is handled.
        /// </summary>
        private void OnTriggerDeath ( CTriggerPlayerDeath msg ) {
            if (_isDead || _isDying) { return; }

            MonoSingleton<UIController>.instance.StopGameCountdownTimer ();
            Messenger.RemoveListener<NCountdownTimerComplete> ( OnCountDownComplete );

            killType = msg.killtype;

            _isCheckingWallJumpLeeway = false;
            _isCheckingGroundJumpLeeway = false;
            _isCheckingLedgeJumpLeeway = false;

            StopAllCoroutines ();

            // Off-screen deaths run FallKillRoutine. With Rainbow puke any other death returns
            // here, leaving the player alive.
            if (killType == KillType.Offscreen) {
                StartCoroutine ( FallKillRoutine () );
                return;
            } else if (currentPukeType == PukeType.Rainbow) {
                // Normal death, turn off
                return;
            }

            // Normal death turns the colliders off so nothing else hits the body; Kill starts the
            // sequence that animator events finish.
            _isDying = true;
            _controller.collider.enabled = false;
            bodyCollider.gameObject.SetActive ( false );

            ResetPuking ();
            Kill ();

            //// Back to upright position if it's a boss puke death
            if (_characterRotation.z != 0) {
                // A tilted sprite, such as in AuntBoss mode, is tweened upright over 0.2 s.
                _animator.transform.DOKill ();
                _animator.transform.DORotate ( Vector3.zero, 0.2f ).SetEase ( Ease.InOutQuad );
                _characterRotation.z = 0;
            }
        }

        /// <summary>
        /// Off-screen death: the body keeps falling for a second, then reappears below the camera
        /// and rises partway back into view while Kill runs.
        /// </summary>
        private IEnumerator FallKillRoutine () {
            // Turn off physics and collider for death
            _controller.collider.enabled = false;
            bodyCollider.gameObject.SetActive ( false );

            ResetPuking ();

            ForceNewState ( CharacterStates.GilbertJumpMid );

            _isDying = true;

            const float FALL_KILL_TIME = 1;

            // Make sure the player has some velocity down, or move slightly
            Vector3 pos = CameraController.Instance.transform.position;
            pos.z = transform.position.z;
            pos.x = transform.position.x;

            // Removes upward speed and any speed against the facing. Update integrates gravity
            // during the next second while _isDying is set.
            if (_velocity.y > 0) { _velocity.y = 0; }
            if (_velocity.x * _walkDirection < 0) { _velocity.x = 0; }

            yield return new WaitForSeconds ( FALL_KILL_TIME );

            _hasGravity = false;

            // Places the body one unit below the camera's lower edge, then tweens it to 3 units
            // below the camera centre. For example, camera y 10 and size 6 place it at y 3 and
            // move it to y 7; Kill runs as the tween starts.
            transform.position = pos + Vector3.down * (CameraController.Instance.camera.orthographicSize + 1f);



            transform.DOMove ( pos + Vector3.down * 3, 1.0f );
            Kill ();
        }


        /// <summary>
        /// Enemy bounce: full jump speed upward, keeping x, and the bounce start state.
        /// </summary>
        private void OnTriggerBounce ( CTriggerPlayerBounce msg ) {
            if (_isDead) { return; }

            _velocity.y = _maxJumpVelocity;
            ForceNewState ( CharacterStates.GilbertBounceStart );
        }

        /// <summary>
        /// Trampoline launch: ends any grip, keeps puking only in Rocket mode, moves to the launch
        /// point and sets a velocity that peaks at jumpDistance.y.
        /// </summary>
        private void OnTriggerTrampoline ( CTriggerTrampoline msg ) {
            _isTrampolining = true;
            _hasGravity = true;

            _isGripping = false;
            _gripTween.Kill ();

            CancelInvoke ( "ResetOnRelease" );

            if (_currentPukeType != PukeType.Rocket) {
                ResetPuking ();
            }

            _velocity.x = msg.jumpDistance.x;
            // Launch speed for a peak height h is sqrt(-2 * gravity * h), signed by h. For
            // example, gravity -50 and h 4 give 20.
            _velocity.y = Mathf.Sqrt ( -2 * _gravity * Mathf.Abs ( msg.jumpDistance.y ) ) * Math.Sign ( msg.jumpDistance.y );

            Vector3 pos = transform.position;
            pos.x = msg.launchPos.x;
            pos.y = msg.launchPos.y;
            transform.position = pos;

            // Rocket aims along the launch direction; Vector3.Angle is unsigned, from 0 to 180
            // degrees from up.
            if (_currentPukeType == PukeType.Rocket) {
                // are we facing left or right
                float angleFromUp = Vector3.Angle ( _velocity, Vector3.up );

                _jetpackRotation = angleFromUp;
                UpdateCharacterRotation ( angleFromUp );
            }

            // Faces the launch's horizontal direction when x is nonzero.
            if (_velocity.x != 0) {
                float movementDir = Math.Sign ( _velocity.x );
                if (movementDir != _walkDirection) {
                    SetMoveDirection ( movementDir == -1 );
                }
            }

            ForceNewState ( CharacterStates.GilbertBounceStart );

        }

        /// <summary>
        /// Pool bounce, only while falling: it returns 95% of the fall speed scaled by fillValue,
        /// at least the minimum. For example, vy -10 and fill 0.5 give 4.75.
        /// </summary>
        private void OnTriggerPoolBounce ( CTriggerPlayerPoolBounce msg ) {
            if (_velocity.y >= 0) {
                return;
            }

            CancelInvoke ( "ResetOnRelease" );
            ResetPuking ();

            _velocity.y = Mathf.Max ( Mathf.Abs ( _velocity.y ) * 0.95f * msg.fillValue, minimumTrampolinePoolBounceVelocity );

            ForceNewState ( CharacterStates.GilbertBounceStart );
        }


        /// <summary>
        /// Same as a trampoline launch, but without moving to a launch point, and it ends in the
        /// stun bounce state.
        /// </summary>
        private void OnTriggerStunBounce ( CTriggerPlayerStunBounce msg ) {
            _isTrampolining = true;
            _hasGravity = true;

            _isGripping = false;
            _gripTween.Kill ();

            CancelInvoke ( "ResetOnRelease" );
            if (_currentPukeType != PukeType.Rocket) {
                ResetPuking ();
            }

            _velocity.x = msg.jumpDistance.x;
            _velocity.y = Mathf.Sqrt ( -2 * _gravity * Mathf.Abs ( msg.jumpDistance.y ) ) * Math.Sign ( msg.jumpDistance.y );

            if (_currentPukeType == PukeType.Rocket) {
                // are we facing left or right
                float angleFromUp = Vector3.Angle ( _velocity, Vector3.up );

                _jetpackRotation = angleFromUp;
                UpdateCharacterRotation ( angleFromUp );
            }

            if (_velocity.x != 0) {
                float movementDir = Math.Sign ( _velocity.x );
                if (movementDir != _walkDirection) {
                    SetMoveDirection ( movementDir == -1 );
                }
            }

            ForceNewState ( CharacterStates.GilbertStunBounce );
        }

        /// <summary> trigger grip manipulations </summary>
        private void OnTriggerGrip ( CTriggerGrip msg ) {
            // Ignored while dead, dying or in Rocket mode, or when already gripping this same
            // object.
            if (_isDead || _isDying) { return; }
            if (_currentPukeType == PukeType.Rocket) { return; }

            if (_isGripping && (msg.grip == _currentGrip)) // Already gripping this one
            {
                D.Log ( "Suppressed double grip" );
                return;
            }

            _isGripping = true;
            _isTrampolining = false;

            TogglePuking ( false );

            _currentGrip = msg.grip;
            _gripStartPoint = transform.position;

            // Slides onto the grip over 0.15 s with InOutQuad. Targeting the transform lets
            // transform.DOKill stop it too; completion enters the arm hang.
            _gripTween = DOTween.To ( () => { return 0; },
                x => { GripMoveUpdate ( x ); },
                1, 0.15f ).SetEase ( Ease.InOutQuad ).SetTarget ( transform ).OnComplete ( TweenToGripComplete );
        }

        /// <summary>
        /// The hang point is re-read each step, so a moving grip is followed. For example, from (9,
        /// 3) to grip (10, 5) facing right, the target is (10.8, 3.55), and halfway gives (9.9,
        /// 3.275).
        /// </summary>
        private void GripMoveUpdate ( float percent ) {
            Vector3 newGripEdge = _currentGrip.transform.position;
            newGripEdge.x += _gripOffset.x * _walkDirection;
            newGripEdge.y += _gripOffset.y;

            Vector3 currentMoveDirection = (newGripEdge - _gripStartPoint);
            transform.position = _gripStartPoint + (currentMoveDirection * percent);
        }

        private void TweenToGripComplete () {
            ForceNewState ( CharacterStates.GilbertArmHangStart );
        }

        /// <summary>
        /// Before initialisation only the type is stored; afterward it stops the old puke, updates
        /// hair, colliders and jetpack, and sets up the countdown for the new type.
        /// </summary>
        private void OnChangePuke ( CChangePukeType msg ) {
            if (!_isInitialised) {
                _currentPukeType = msg.type;
                return;
            }

            if (_currentPukeType != msg.type) {
                TogglePuking ( false );
            }

            // Track the puke type we last used before the rocket, as the rocket is for picking up and shouldn`t be persistent in world
            if (_currentPukeType == PukeType.Rocket) {
                // Lock direction Gilbert was facing
                float angleFromUp = _animator.transform.eulerAngles.z;
                // Leaving Rocket: if the sprite's z angle lies on the side opposite the facing,
                // facing flips. For example, facing right with z 45 turns left.
                if (_walkDirection == 1 && angleFromUp > 0 && angleFromUp < 180) {
                    SetMoveDirection ( true );
                } else if (_walkDirection == -1 && angleFromUp > 180 && angleFromUp < 360) {
                    SetMoveDirection ( false );
                }
            } else {
                // Only non-Rocket types are remembered, so the rocket can hand back the previous
                // type.
                _prevPukeType = _currentPukeType;
            }

            // Normal body collider on and boss collider off, unless dead or dying.
            if (!_isDead && !_isDying) {
                bodyCollider.gameObject.SetActive ( true );
                bulletStormBodyCollider.gameObject.SetActive ( false );
            }

            _currentPukeType = msg.type;
            ResetJetpack ();
            SetHairStyle ( _currentPukeType );

            // Rocket starts puking at once and listens for the countdown end. A rocket from an
            // ability enemy that does not reset the timer resumes the paused countdown; otherwise
            // the countdown restarts at jetpackDuration.
            if (_currentPukeType == PukeType.Rocket) {
                TogglePuking ( true );

                Messenger.AddListener<NCountdownTimerComplete> ( OnCountDownComplete );

                if (_currentAbilityEnemy != null && !_currentAbilityEnemy.isResettingGameTimer) {
                    MonoSingleton<UIController>.instance.ResumeGameCountdownTimer ();
                } else {
                    MonoSingleton<UIController>.instance.StopGameCountdownTimer ();
                    MonoSingleton<UIController>.instance.StartGameCountdownTimer ( msg.jetpackDuration );
                }

                _currentAbilityEnemy = null;
            } else if (_currentPukeType == PukeType.AuntBoss) {
                SetMoveDirection ( false );
                MonoSingleton<UIController>.instance.StopGameCountdownTimer ();

                _hasStarted = true;
                isEnteringBossPuke = true;
                _hasGravity = false;
                TogglePuking ( true );

                ForceNewState ( CharacterStates.GilbertJetpackStart );

                D.Log ( "set boss rocket puke" );

                bodyCollider.gameObject.SetActive ( false );
                bulletStormBodyCollider.gameObject.SetActive ( true );
            } else {
                // Other types run no countdown.
                MonoSingleton<UIController>.instance.StopGameCountdownTimer ();
            }
        }

        /// <summary>
        /// Removes its own subscription, then, unless dead or dying, reverts to the previous puke
        /// type and resumes running if grounded.
        /// </summary>
        private void OnCountDownComplete ( NCountdownTimerComplete msg ) {
            Messenger.RemoveListener<NCountdownTimerComplete> ( OnCountDownComplete );

            if (_isDead || _isDying) { return; }

            TogglePuking ( false );

            _changePukeMsg.type = _prevPukeType;
            _changePukeMsg.jetpackDuration = 0;
            Messenger.Dispatch ( _changePukeMsg );

            if (_controller.collisions.below) {
                ForceNewState ( CharacterStates.GilbertRun );
            }
        }

        private void OnSwimming ( NPlayerHitPool msg ) {
            // Sets the swim flag from the pool message; during swim start the sprite rides at the
            // surface wave height, or drops back to 0 on exit.
            _isSwimming = !msg.exit;

            if (_currentState == CharacterStates.GilbertSwimmingStart) {
                _animator.transform.localPosition = new Vector3 ( 0, msg.exit ? 0 : msg.surfaceWaveHeight, 0 );
            }
        }

        // Called when player goes into the play puke
        private void OnTeleportInStart ( NPlayerTeleportInStart msg ) {
            // Rocket is dropped first, reverting to the previous type.
            if (_currentPukeType == PukeType.Rocket) {
                Messenger.RemoveListener<NCountdownTimerComplete> ( OnCountDownComplete );
                MonoSingleton<UIController>.instance.StopGameCountdownTimer ();

                TogglePuking ( false );

                _changePukeMsg.type = _prevPukeType;
                _changePukeMsg.jetpackDuration = 0;
                Messenger.Dispatch ( _changePukeMsg );
            }

            // Input and the body collider stay off until the nest and warp animations finish; the
            // entry spot depends on facing.
            MonoSingleton<PlayerInputController>.instance.isAcceptingInput = false;
            _isTeleporting = true;
            bodyCollider.gameObject.SetActive ( false );

            _isInTeleportLevel = true;

            TogglePuking ( false );

            _teleportEnterPos = msg.worldPositionEnter;

            if (_walkDirection == -1) {
                transform.position = msg.worldPositionFacingLeft;
            } else {
                transform.position = msg.worldPositionFacingRight;
            }

            ForceNewState ( CharacterStates.GilbertEnterNest );
        }

        // Called when playerpuke countdown has ended
        private void OnTeleportTimeOut ( NPlayerTeleportTimeOut msg ) {
            // Rocket is dropped before leaving the teleport level.
            if (_currentPukeType == PukeType.Rocket) {
                Messenger.RemoveListener<NCountdownTimerComplete> ( OnCountDownComplete );
                MonoSingleton<UIController>.instance.StopGameCountdownTimer ();

                ResetJetpack ();

                _changePukeMsg.type = _prevPukeType;
                _changePukeMsg.jetpackDuration = 0;
                Messenger.Dispatch ( _changePukeMsg );
            }

            MonoSingleton<PlayerInputController>.instance.isAcceptingInput = false;
            bodyCollider.gameObject.SetActive ( false );

            _isTeleporting = true;
            _hasStarted = false;
            TogglePuking ( false );
            _velocity = Vector3.zero;

            _teleportExitPos = (_walkDirection == -1) ? msg.worldPositionFacingLeft : msg.worldPositionFacingRight;

            // After a death the warp out is skipped and the player appears straight at the exit
            // nest.
            if (msg.hasDied) {
                transform.position = _teleportExitPos;
                CameraController.Instance.UpdateCameraWithoutSmoothing ();

                ForceNewState ( CharacterStates.GilbertExitNest );
            } else {
                ForceNewState ( CharacterStates.GilbertWarpOut );
            }
        }

        /// <summary>
        /// New-ability sequence: pause the countdown, stop the player, then move to 0.75 below the
        /// enemy and shrink to half size, both in 0.2 s.
        /// </summary>
        private void OnNewplayerAbility ( CTriggerNewPlayerAbility msg ) {
            _isGettingNewAbility = true;

            MonoSingleton<UIController>.instance.PauseGameCountdownTimer ();
            ResetJetpack ();
            ResetPuking ();
            _velocity = Vector3.zero;

            ForceNewState ( CharacterStates.GilbertIdle );

            _currentAbilityEnemy = msg.abilityEnemy;

            // Move to ability
            transform.DOMove ( _currentAbilityEnemy.transform.position + Vector3.down * 0.75f, 0.2f ).SetEase ( Ease.OutQuad ).SetTarget ( transform ).OnComplete ( NewAbilityMoveComplete );
            transform.DOScale ( 0.5f, 0.2f ).SetEase ( Ease.OutQuad ).SetTarget ( transform );
        }

        /// <summary>
        /// Shows the target ability's hair; Rocket uses its own lightning variant.
        /// </summary>
        private void NewAbilityMoveComplete () {
            if (_currentAbilityEnemy.pukeTypeTarget == PukeType.Rocket) {
                SetAnimationStateTrigger ( CharacterStates.GilbertHairLightningAbility );
            } else {
                SetHairStyle ( _currentAbilityEnemy.pukeTypeTarget );
            }

            // Move up into the sky
            transform.DOKill ();
            // After a 1 s delay the player rises 4 units over 0.8 s. When the rise starts, _scale
            // replaces the half-size scale, the ability state plays and the egg crack is
            // triggered.
            transform.DOMoveY ( transform.position.y + 4, 0.8f ).SetDelay ( 1 ).SetEase ( Ease.InOutQuad ).SetTarget ( transform ).OnStart (
                () => {
                    _scale.x = -_walkDirection;
                    transform.localScale = _scale;

                    ForceNewState ( CharacterStates.GilbertNewAbility );

                    Messenger.Dispatch ( _triggerAbilityCrack );
                } ).OnComplete ( NewAbilityMoveUpComplete );
        }

        private void NewAbilityMoveUpComplete () {
            // A 0.4 s tween to the current y acts as a hold before the ability is granted.
            transform.DOMoveY ( transform.position.y, 0.4f ).SetEase ( Ease.InOutQuad ).SetTarget ( transform ).OnComplete ( NewAbilityWaitComplete );
        }

        /// <summary>
        /// Grants the enemy's puke type and duration, restarts steering if a key is held, and lets
        /// Update run again.
        /// </summary>
        private void NewAbilityWaitComplete () {
            _changePukeMsg.type = _currentAbilityEnemy.pukeTypeTarget;
            _changePukeMsg.jetpackDuration = _currentAbilityEnemy.pukeDuration;
            Messenger.Dispatch ( _changePukeMsg );

            if (_isLeftPressed || _isRightPressed) {
                StartJetpackEase ();
            }

            _velocity.x = 0;
            _velocity.y = 0;
            _isGettingNewAbility = false;
        }

    }
}
