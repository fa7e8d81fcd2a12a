/*
 * Drives a boss enemy with several lives that patrols a platform and records where each patrol end
 * lies. Near a set distance from those ends it randomly charges or jumps along a spline, and a
 * close player triggers a run of headbangs. Animation events move it between attack states: a
 * stuck event opens a vulnerable window and schedules an unstuck coroutine, and a jump-start event
 * starts a tween along the spline. Sub-colliders report player contacts to SubColliderHit, which
 * kills the player on the sawblade or, on a vulnerable body, chooses between a stomp that costs a
 * life and a stun bounce.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Utils;
using SollaVik;
using Egg.AnimatorUtilities;
using Egg.Messages;
using Egg.Characters.Punker;
using Egg.Characters.Player;
using Egg.Player;
using DG.Tweening;
#region Egg
namespace Egg.Characters
{
    public class PunkerGuy : Enemy
    {
        #region Members
        /// <summary>
        /// These message objects are static, so all instances share them and rewrite their fields
        /// before each dispatch.
        /// </summary>
        private static CTriggerPlayerStunBounce _msgStunBounce = new CTriggerPlayerStunBounce();
        private static CTriggerChangeDirectionInput _msgDirection = new CTriggerChangeDirectionInput();
        private static CBossLivesShowUI _showLivesMsg = new CBossLivesShowUI();
        private static CBossLivesUpdateUI _updateLivesMsg = new CBossLivesUpdateUI();

        /// <summary>
        /// Starting life count, restored on respawn and sent to the UI as the total.
        /// </summary>
        public int numLives = 3;
        /// <summary>
        /// Squared once in Initialise; a charge or jump starts when the squared distance from the
        /// far ledge falls within 3 of that square.
        /// </summary>
        public float attackDistanceFromLedge = 6;
        public float chargeDistance = 5;
        public float chargeDuration = 0.5f;
        public Ease chargeEase = Ease.InOutExpo;
        public float jumpDuration = 1;

        public Spline splinePrefab;
        /// <summary>
        /// The scene instance built from splinePrefab. Initialise makes it a sibling of the boss,
        /// so moving the boss along it does not drag it along.
        /// </summary>
        private Spline _spline;

        /// <summary>
        /// Only x is rewritten, copied from the boss's facing so the jump path mirrors with the
        /// walk direction.
        /// </summary>
        private Vector3 _splineScale = Vector3.one;
        public GameObject spriteMask;

        private Animator _sawblade;
        /// <summary>
        /// Maps linear jump progress (0..1) to a position parameter on the spline.
        /// </summary>
        public AnimationCurve jumpPowerCurve;
        private Tween _jumpTween;
        /// <summary>
        /// Also changes how a headbang run ends: stuck and vulnerable when true, back to idle when
        /// false.
        /// </summary>
        public bool isHeadbangAttackOnActivate;
        public int numHeadbangAttacks = 3;
        /// <summary>
        /// Compared against a squared distance, so 20 reaches about 4.47 units from the player.
        /// </summary>
        public int headbangAttackDistance = 20;
        /// <summary>
        /// Counts down the headbangs left in the current run.
        /// </summary>
        private int _currentHeadbangCounter;
        public float stuckDuration = 0.5f;
        public float stuckAfterHitDuration = 0.5f;
        /// <summary>
        /// Kept so a pending unstuck can be cancelled on a hit or on respawn.
        /// </summary>
        private Coroutine _unstuckRoutine;

        /// <summary>
        /// Its x sign is flipped per bounce so the player is pushed away from the boss.
        /// </summary>
        public Vector2 bounceOffJumpDistance;

        private int _currentNumLives;
        /// <summary>
        /// Set by the PunkerGuyStuck animation event and cleared by PunkerGuyUnstuck. Only in this
        /// window can the body be stomped.
        /// </summary>
        private bool _isVulnerable;
        /// <summary>
        /// Set when a life is lost and cleared by the unstuck event. While set, body contacts
        /// stun-bounce the player instead of costing another life.
        /// </summary>
        private bool _isHit;

        private float _ledgeDistanceSqr;
        #endregion

        #region Properties
        #endregion

        #region Public methods

        public override void Initialise()
        {
            base.Initialise();
            _currentNumLives = numLives;
            // Stored squared so DecideAttack can compare against sqrMagnitude without a square
            // root.
            _ledgeDistanceSqr = attackDistanceFromLedge * attackDistanceFromLedge;
            _isMovingHorisontally = false;

            _spline = Instantiate(splinePrefab);

            // The boss's parent is used, not the boss itself, so the spline stays fixed while the
            // boss travels along it.
            _spline.transform.SetParent(transform.parent);
            _spline.transform.localScale = Vector3.one;
            // Hidden until the JumpStart animation event positions and shows it.
            _spline.gameObject.SetActive(false);

            // Requires a PunkerGuyAnimator on the animator's object; without one this line throws.
            _sawblade = _animator.gameObject.GetComponent<PunkerGuyAnimator>().sawblade;
        }

        public override void InitListeners()
        {
            base.InitListeners();
            // The start-position restore restores lives and the sawblade without resetting the
            // state machine (see OnPlayerRespawn).
            Messenger.AddListener<CRestoreStartPositions>(OnPlayerRespawn);    
        }

        public override void ActivateTrigger()
        {
            // On the first activation the lives UI is shown with the full count.
            if (!_isTriggered)
            {
                _showLivesMsg.totalNumLives = numLives;
                Messenger.Dispatch(_showLivesMsg);
            }

            // Runs before the base activation, so an opening headbang is already forced when the
            // base logic runs.
            if (isHeadbangAttackOnActivate)
            {
                HeadbangAttack();
            }
            
            base.ActivateTrigger();
        }

        public override void Respawn()
        {
            // An unfinished jump tween is killed and the boss placed at the spline's end point.
            if (_jumpTween != null)
            {
                _jumpTween.Kill();
                transform.position = _spline.GetPositionOnSpline(1);
            }

            // Stops the charge tween and any jump tween, because both use this transform as their
            // DOTween target.
            transform.DOKill();

            _currentNumLives = numLives;
            // Returns the sawblade animation to its intact look after the Break triggers fired on
            // hits.
            _sawblade.SetTrigger("Unbroken");
            _currentHeadbangCounter = 0;
            _isTriggered = false;
            SetMoveDirection(isStartWalkDirectionLeft);
            _isMovingHorisontally = isPatrollingActive;
            _isMovingVertically = true;
            _isDead = false;
            _isVulnerable = false;
            _isHit = false;
            _velocity = Vector3.zero;
            // Cancels a pending Unstuck coroutine so it cannot force the Unstuck state on the
            // respawned boss.
            StopUnstuckRoutine();
            _animator.Rebind();
            Enable();

            ForceNewState(CharacterStates.Idle);
        }

        /// <summary>
        /// Kill acts as "take a hit". While vulnerable it costs one life. Otherwise the player is
        /// killed instead.
        /// </summary>
        public override void Kill()
        {
            if (_isDead) return;

            if (_isVulnerable)
            {
                // With numLives 3, the first hit leaves 2 and plays PunkerGuyGetHit with trigger
                // "Break01". The third hit leaves 0, calls base.Kill and fires "Break03".
                _currentNumLives--;

                D.Log("===> " + _currentNumLives + ", " + numLives);
                StopUnstuckRoutine();

                _isHit = true;

                // Once base.Kill has run, _isDead is set, so later calls return at the top before
                // the count can drop below zero.
                if (_currentNumLives == 0)
                {
                    base.Kill();
                }
                else
                {
                    ForceNewState(CharacterStates.PunkerGuyGetHit);
                }

                // Hits taken so far; this picks the sawblade's breakage trigger by number.
                var numHits = numLives - _currentNumLives;
                _sawblade.SetTrigger("Break0" + numHits);

                _updateLivesMsg.numLives = _currentNumLives;
                _updateLivesMsg.totalNumLives = numLives;
                Messenger.Dispatch(_updateLivesMsg);
            }
            else
            {
                // The non-vulnerable case: touching the boss outside a stuck window kills the
                // player.
                _msgPlayerDeath.source = gameObject;
                Messenger.Dispatch(_msgPlayerDeath);
            }
        }

        /// <summary>
        /// A sawblade contact always kills the player. A body contact matters only while
        /// vulnerable, and then depends on whether the player's feet are above a line near the
        /// boss's feet.
        /// </summary>
        public void SubColliderHit(PunkerGuySubCollider sourceCollider, PlayerController player)
        {
            if (_isDead) return;
        
            if (sourceCollider.colliderType == PunkerGuySubCollider.ColliderType.Sawblade)
            {
                _msgPlayerDeath.source = gameObject;
                _msgPlayerDeath.killtype = killType;
                Messenger.Dispatch(_msgPlayerDeath);
            }
            else if (sourceCollider.colliderType == PunkerGuySubCollider.ColliderType.Body)
            {
                if (!_isVulnerable) return;

                // Both bottoms are the bounds centre minus half the height.
                var playerBounds = player.physicsCollider.bounds;
                var playerBottom = playerBounds.center.y - (playerBounds.size.y / 2);

                var colliderBounds = _collider.bounds;
                var hitBottom = colliderBounds.center.y - (colliderBounds.size.y / 2);

                // Worked example: boss bounds centre y 1 and height 2 give a bottom of 0, so the
                // threshold is 0.2. A player bottom at 0.5 stomps, while one at 0.1 is stunned
                // back.
                hitBottom += 0.2f;

                // A second contact in the same window, after _isHit is set, always falls through
                // to the stun bounce.
                if (!_isHit && playerBottom > hitBottom)
                {
                    _msgPlayerBounce.source = this;
                    // The bounce is sent before Kill so the player rebounds even on the last life.
                    Messenger.Dispatch(_msgPlayerBounce);
                    Kill();
                }
                else
                {
                    TriggerPlayerStunBounce(player);
                }
            }
        }
        #endregion
        #region Private methods

        #region Override State machine
        /// <summary>
        /// When an attack is started here, ForceNewState has already set the new state, and None is
        /// returned after it.
        /// </summary>
        protected override CharacterStates DetermineState()
        {
            if (PlayerController.instance == null) return CharacterStates.None;

            if (_isDead) return CharacterStates.Death;

            // These states play out until an animation event or tween callback forces the next
            // state.
            if (_currentState == CharacterStates.PunkerGuyChargeStart ||
                _currentState == CharacterStates.PunkerGuyChargeEnd ||
                _currentState == CharacterStates.PunkerGuyUnstuck ||
                _currentState == CharacterStates.JumpStart ||
                _currentState == CharacterStates.JumpEnd ||
                _currentState == CharacterStates.PunkerGuyHeadbang ||
                _currentState == CharacterStates.PunkerGuyHeadbangStuck ||
                _currentState == CharacterStates.PunkerGuyGetHit)
            {
                return _currentState;
            }

            // Squared distance, compared directly against headbangAttackDistance.
            var playerMagnSqr = (PlayerController.instance.transform.position - transform.position).sqrMagnitude;

            if (playerMagnSqr <= headbangAttackDistance)
            {
                HeadbangAttack();
                return CharacterStates.None;
            }

            float ledgeMagnSqr;

            // Walking right (direction 1) measures from the recorded left end. The attack fires
            // once the boss is about attackDistanceFromLedge away from it, heading toward the
            // other side.
            if (_leftLedge != Vector3.zero && _walkDirection == 1)
            {
                ledgeMagnSqr = (transform.position - _leftLedge).sqrMagnitude;

                if (DecideAttack(ledgeMagnSqr)) return CharacterStates.None;
            }

            if (_rightLedge != Vector3.zero && _walkDirection == -1)
            {
                ledgeMagnSqr = (transform.position - _rightLedge).sqrMagnitude;
                if (DecideAttack(ledgeMagnSqr)) return CharacterStates.None;
            }

            // Vector3.zero means an end has not been recorded yet. The first time the boss reaches
            // a ledge or wall while walking left, its position becomes the left end.
            if (_leftLedge == Vector3.zero && _currentState != CharacterStates.Idle && _walkDirection == -1)
            {
                if (_controller.collisions.atLedge || _controller.collisions.left)
                {
                    _leftLedge = transform.position;
                }
            }

            if (_rightLedge == Vector3.zero && _currentState != CharacterStates.Idle && _walkDirection == 1)
            {
                if (_controller.collisions.atLedge || _controller.collisions.right)
                {
                    _rightLedge = transform.position;
                }
            }

            return base.DetermineState();
        }

        protected override void SetMoveDirection(bool isMovingLeft)
        {
            base.SetMoveDirection(isMovingLeft);

            var scale = spriteMask.transform.localScale;

            // The mask's x sign is the opposite of the walk direction: walking right (1) gives a
            // negative x scale.
            scale.x = Mathf.Abs(scale.x) * _walkDirection * -1;
            spriteMask.transform.localScale = scale;
        }

        private bool DecideAttack(float ledgeMagnSqr)
        {
            // The window is ±3 in squared units. With attackDistanceFromLedge 6 the square is 36,
            // giving 33..39, about 5.74 to 6.24 units.
            var min = _ledgeDistanceSqr - 3;
            var max = _ledgeDistanceSqr + 3;

            if (ledgeMagnSqr >= min && ledgeMagnSqr <= max)
            {
                // Range with ints returns 0..100, so the jump wins 50 of 101 outcomes and the
                // charge 51.
                if (UnityEngine.Random.Range(0, 101) < 50)
                {
                    JumpAttack();
                }
                else
                {
                    Charge();
                }

                return true;
            }

            return false;
        }

        private void Charge()
        {
            _isMovingHorisontally = false;
            // The charge covers chargeDistance along x in the walk direction. SetTarget lets
            // transform.DOKill in Respawn stop it.
            transform.DOMoveX(transform.position.x + chargeDistance * _walkDirection, chargeDuration).SetEase(chargeEase).SetTarget(transform).OnComplete(ChargeComplete);
            ForceNewState(CharacterStates.PunkerGuyChargeStart);
        }

        private void ChargeComplete()
        {
            _isMovingHorisontally = false;
            ForceNewState(CharacterStates.PunkerGuyChargeEnd);
        }

        private void JumpAttack()
        {
            _isMovingVertically = false;
            _isMovingHorisontally = false;
            // Only the state is set here. The spline tween starts when the JumpStart animation
            // event arrives.
            ForceNewState(CharacterStates.JumpStart);
        }

        private void JumpUpdate(float percent)
        {
            // percent comes from the linear tween running from 0 to 1, and the curve reshapes the
            // progress along the spline.
            var power = jumpPowerCurve.Evaluate(percent);
            transform.position = _spline.GetPositionOnSpline(power);
        }

        private void JumpComplete()
        {
            _isMovingVertically = true;
            _jumpTween = null;
            _spline.gameObject.SetActive(false);
            ForceNewState(CharacterStates.JumpEnd);
        }

        private void HeadbangAttack()
        {
            // Mathf.Sign returns 1 for 0, so a player directly above counts as on the right.
            var direction = Mathf.Sign(PlayerController.instance.transform.position.x - transform.position.x);
            if (direction != _walkDirection)
            {
                SetMoveDirection(direction == -1);
            }

            _isMovingHorisontally = false;

            // With numHeadbangAttacks 3, the first two HeadbangAttackComplete events replay the
            // headbang and the third ends the run.
            _currentHeadbangCounter = numHeadbangAttacks;

            ForceNewState(CharacterStates.PunkerGuyHeadbang);
        }

        private void HeadbangAttackCheck()
        {
            // Called on each HeadbangAttackComplete animation event.
            _currentHeadbangCounter--;

            if (_currentHeadbangCounter <= 0)
            {
                if (isHeadbangAttackOnActivate)
                {
                    ForceNewState(CharacterStates.PunkerGuyHeadbangStuck);
                }
                else
                {
                    ForceNewState(InvokeIdle());
                }
            }
            else
            {
                // Re-enters the headbang state and fires its animator trigger again to play the
                // next headbang.
                SetState(CharacterStates.PunkerGuyHeadbang);
                SetTrigger(CharacterStates.PunkerGuyHeadbang);
            }
        }

        private IEnumerator Unstuck(float waitDuration)
        {
            // After the wait, the unstuck animation is forced. Its PunkerGuyUnstuck event later
            // clears vulnerability.
            yield return new WaitForSeconds(waitDuration);
            _isMovingHorisontally = false;
            ForceNewState(CharacterStates.PunkerGuyUnstuck);
        }

        private void StopUnstuckRoutine()
        {
            if (_unstuckRoutine == null) return;

            StopCoroutine(_unstuckRoutine);
            _unstuckRoutine = null;
        }

        private void TriggerPlayerTurn(PlayerController player)
        {
            // Input is blocked for 0.3 seconds by ToggleInput, and a press then release of the
            // direction-change input is sent back to back.
            PlayerInputController.instance.isAcceptingInput = false;
            StartCoroutine(ToggleInput());

            _msgDirection.isKeyDown = true;
            Messenger.Dispatch(_msgDirection);

            _msgDirection.isKeyDown = false;
            Messenger.Dispatch(_msgDirection);
        }

        private void TriggerPlayerStunBounce(PlayerController player)
        {
            D.Log("TriggerPlayerStunBounce");

            // Direction points from the boss toward the player: -1 when the boss is to the
            // player's right.
            int direction = 1;
            if (transform.position.x > player.transform.position.x)
            {
                direction = -1;
            }

            // jumpDistance is a Vector2, so this copies the value and the flip below leaves
            // bounceOffJumpDistance untouched. For example, (3, 2) with the boss on the right
            // becomes (-3, 2).
            _msgStunBounce.jumpDistance = bounceOffJumpDistance;
            _msgStunBounce.jumpDistance.x *= direction;

            Messenger.Dispatch(_msgStunBounce);
        }

        IEnumerator ToggleInput()
        {
            yield return new WaitForSeconds(0.3f);
            PlayerInputController.instance.isAcceptingInput = true;
        }
        #endregion

        #region Handlers
        protected override void OnAnimationEvent(NAnimatorEvent msg)
        {
            base.OnAnimationEvent(msg);
            if (msg.animEvent == CharacterAnimatorEvent.PunkerGuyStuck)
            {
                // Opens the vulnerable window and schedules the unstuck after stuckDuration.
                _isVulnerable = true;
                _unstuckRoutine = StartCoroutine(Unstuck(stuckDuration));
            }
            else if (msg.animEvent == CharacterAnimatorEvent.PunkerGuyUnstuck)
            {
                _isHit = false;
                _isVulnerable = false;

                // If the boss came from Idle it goes back to idle. Otherwise patrolling resumes,
                // and None, which is not a locked state, lets DetermineState pick the next state.
                if (_prevState == CharacterStates.Idle)
                {
                    ForceNewState(InvokeIdle());
                }
                else
                {
                    isPatrolling = true;
                    _currentState = CharacterStates.None;
                }
            }
            else if (msg.animEvent == CharacterAnimatorEvent.PunkerGuyHeadbangGetHitComplete)
            {
                // After the hit reaction, a separate wait uses stuckAfterHitDuration.
                // _isVulnerable stays true but _isHit blocks further stomps until unstuck.
                _unstuckRoutine = StartCoroutine(Unstuck(stuckAfterHitDuration));
            }
            else if (msg.animEvent == CharacterAnimatorEvent.PunkerGuyHeadbangAttackComplete)
            {
                HeadbangAttackCheck();
            }
            else if (msg.animEvent == CharacterAnimatorEvent.JumpStart)
            {
                _spline.gameObject.SetActive(true);
                // The spline is anchored at the take-off point and mirrored to the boss's facing.
                // The tween then feeds 0..1 over jumpDuration into JumpUpdate.
                _spline.transform.position = transform.position;
                _splineScale.x = transform.localScale.x;
                _spline.transform.localScale = _splineScale;

                _jumpTween = DOTween.To(() => 0f, x => JumpUpdate(x), 1f, jumpDuration).SetEase(Ease.Linear).SetTarget(transform).OnComplete(JumpComplete);
            }
        }

        /// <summary>
        /// Left empty so the base class's trigger handling does nothing. Player contacts arrive
        /// through the sub-colliders instead.
        /// </summary>
        protected override void OnTriggerEnter2D(Collider2D other)
        {
        }

        void OnPlayerRespawn(CRestoreStartPositions msg)
        {
            // Restores lives and sawblade and updates the UI, without touching the state machine
            // or position.
            _sawblade.SetTrigger("Unbroken");
            _currentNumLives = numLives;

            _updateLivesMsg.numLives = _currentNumLives;
            _updateLivesMsg.totalNumLives = numLives;
            Messenger.Dispatch(_updateLivesMsg);
        }
        #endregion

        #endregion
    }
}
#endregion
