/*
 * Runs a boss fight with two Leg objects that stomp into lanes, given as x offsets from this
 * object. Activating the trigger, or respawning after it, calls StartTrampling, which starts
 * Attack coroutines. Each coroutine picks a lane, places the leg, shows a warning, stomps and
 * holds, then lifts the leg and lets AttackComplete chain the next attack. Each side has a trap
 * with a button; a leg planted in its side's block lane when the button fires becomes trapped, and
 * that trap's countdown pauses. Once both legs are trapped the fight completes, and the camera
 * zone turns off after both stuck animations end.
 */
using System.Collections;
using System.Collections.Generic;
using Egg.CharacterController;
using Egg.Characters.MegaChicken;
using Egg.Characters.Player;
using SollaVik;
using UnityEngine;
using UnityEngine.Events;

namespace Egg.Characters {

    public class MegaChickenLegs : Enemy {

        /// <summary>
        /// Lanes in which each leg can be caught by its trap; copied to the legs' laneBlockIndex.
        /// </summary>
        public int stuckLaneIndexLeft = 1;
        public int stuckLaneIndexRight = 3;

        /// <summary>
        /// Per attack: the warning shows, the stomp follows after durationBetweenWarningAndAttack,
        /// the leg holds for durationIdleAfterAttack, then durationBetweenAttacks passes before the
        /// next attack.
        /// </summary>
        public float durationBetweenAttacks = 4f;
        public float durationBetweenWarningAndAttack = 1f;
        public float durationIdleAfterAttack = 1f;

        public Leg leftLeg;
        public Leg rightLeg;
        /// <summary>
        /// Offset of each lane, added to this object's x when aiming and used as the leg's local x
        /// when it is placed.
        /// </summary>
        public List<float> lanes;

        /// <summary>
        /// When true, attacks come in rounds aimed at the player; when false, each free leg loops
        /// on random lanes of its own.
        /// </summary>
        public bool isAimingForPlayer = true;
        public List<GameObject> objectsToEnableOnComplete;
        public List<GameObject> objectsToDisableOnComplete;

        public Animator trapLeft;
        public NumberedButton trapTriggerLeft;
        public Animator trapRight;
        public NumberedButton trapTriggerRight;
        /// <summary>
        /// Seconds a closed trap stays closed while no leg is caught in it.
        /// </summary>
        public float trapClosedDuration = 4f;

        public CameraSystem.CameraZone cameraZone;

        /// <summary>
        /// A trap counts as closed while its countdown is positive; -1 marks it open.
        /// </summary>
        bool isLeftTrapClosed {
            get { return _trapLeftDuration > 0; }
        }

        bool isRightTrapClosed {
            get { return _trapRightDuration > 0; }
        }

        /// <summary>
        /// Leg chosen by the aimed attack of the current two-legged round; the second coroutine
        /// sends its opposite.
        /// </summary>
        Leg _firstLeg;
        float _trapLeftDuration = -1;
        float _trapRightDuration = -1;
        /// <summary>
        /// True while attacks run; TryStoppingCameraZone does nothing until it is false.
        /// </summary>
        bool _isTrampling = false;

        /// <summary>
        /// Initialise runs right after the base Awake, so legs, lanes and trap buttons must already
        /// be assigned when the object wakes.
        /// </summary>
        protected override void Awake() {
            base.Awake();
            Initialise();
        }

        public override void Initialise() {

            base.Initialise();

            this.leftLeg.Initialise();
            this.leftLeg.isLeft = true;
            this.leftLeg.laneBlockIndex = stuckLaneIndexLeft;
            this.leftLeg.lanePossibleIndexes = new List<int>();
            this.leftLeg.oppositeLeg = this.rightLeg;

            this.rightLeg.Initialise();
            this.rightLeg.isLeft = false;
            this.rightLeg.laneBlockIndex = stuckLaneIndexRight;
            this.rightLeg.lanePossibleIndexes = new List<int>();
            this.rightLeg.oppositeLeg = this.leftLeg;

            int len = lanes.Count;
            
            // the extra decimal removal is for even length lanes, since there's no center, the center piece will be randomized between other legs
            int centerLaneIndex = (lanes.Count - 1) / 2;

            // The legs share the center lane. 5 lanes give center 2, left {0,1,2} and right
            // {2,3,4}; 4 lanes give center 1, left {0,1} and right {1,2,3}.
            for (int i = 0; i < len; i++) {
                if(i <= centerLaneIndex) {
                    leftLeg.lanePossibleIndexes.Add(i);
                }
                if (i >= centerLaneIndex) {
                    rightLeg.lanePossibleIndexes.Add(i);
                }
            }

            // Pressing a trap button tries to catch that side's leg.
            trapTriggerLeft.OnActivate.AddListener(OnActivateLeftTrigger);
            trapTriggerRight.OnActivate.AddListener(OnActivateRightTrigger);
        }

        /// <summary>
        /// Replaces Enemy.Update entirely, so the base state and movement logic never runs for the
        /// boss.
        /// </summary>
        protected override void Update() {
            if (Time.timeScale == 0) { return; }

            // A trap closed on a caught leg stops counting down and stays closed for as long as
            // that leg is trapped.
            if (!leftLeg.isTrapped && isLeftTrapClosed) {
                _trapLeftDuration -= Time.deltaTime;
                if (_trapLeftDuration <= 0) {
                    trapLeft.SetBool("Closed", false);
                    trapTriggerLeft.Respawn();
                    _trapLeftDuration = -1;
                }
            }
            if (!rightLeg.isTrapped && isRightTrapClosed) {
                _trapRightDuration -= Time.deltaTime;
                if (_trapRightDuration <= 0) {
                    trapRight.SetBool("Closed", false);
                    trapTriggerRight.Respawn();
                    _trapRightDuration = -1;
                }
            }
        }

        /// <summary>
        /// Returns the boss to its start: coroutines stopped, camera zone active, both traps open
        /// with their buttons respawned, and both legs force-reset even when trapped.
        /// </summary>
        public void Reset() {
            StopAllCoroutines();

            this.controller.enabled = false;
            cameraZone.gameObject.SetActive(true);
            _isTrampling = false;

            trapLeft.SetBool("Closed", false);
            trapTriggerLeft.Respawn();
            _trapLeftDuration = -1;

            trapRight.SetBool("Closed", false);
            trapTriggerRight.Respawn();
            _trapRightDuration = -1;

            leftLeg.ForcedReset();
            rightLeg.ForcedReset();
        }

		/// <summary>
		/// StopAllCoroutines cancels every pending attack, including chains from earlier calls, so
		/// each call begins a fresh round.
		/// </summary>
		public void StartTrampling (float delay= 0 ) {
            _isTrampling = true;
            StopAllCoroutines();

            if (isAimingForPlayer) {
			    _firstLeg = null;
                int numFreeLegs = 0;
                if (!leftLeg.isTrapped) { numFreeLegs++; }
                if (!rightLeg.isTrapped) { numFreeLegs++; }
                // The first coroutine picks a leg near the player and records it in _firstLeg. The
                // second starts one second later, finds _firstLeg already set and sends the other
                // leg.
                if (numFreeLegs == 2) {
                    StartCoroutine(Attack(false, delay));
                    StartCoroutine(Attack(false, delay + 1));
                } else if (numFreeLegs == 1) {
			        // With one free leg, that leg aims within its own lanes and _firstLeg stays
			        // null.
			        StartCoroutine(Attack(true, delay));
                } else {
                    // to stop the camera zone since all the legs are trapped
                    _isTrampling = false;
                }
            }
            else {
                if (!leftLeg.isTrapped) {
                    StartCoroutine(Attack(leftLeg, delay));
                }
                if (!rightLeg.isTrapped) {
                    StartCoroutine(Attack(rightLeg, delay + 1));
                }
            }
		}

        /// <summary>
        /// Starts the trap's countdown; a later call restarts it at the full duration.
        /// </summary>
        public void TrapClosed(bool isLeft) {
            if (isLeft) { _trapLeftDuration = trapClosedDuration; }
            else { _trapRightDuration = trapClosedDuration; }
        }

        /// <summary>
        /// Called both when trampling completes and when a leg's stuck animation ends, so whichever
        /// of these comes last turns the zone off.
        /// </summary>
        public void TryStoppingCameraZone() {
            if(_isTrampling) { return; }
            if (!leftLeg.isStuckComplete) { return; }
            if (!rightLeg.isStuckComplete) { return; }
            cameraZone.gameObject.SetActive(false);
        }

        /// <summary>
        /// base.Respawn clears _isTriggered; a boss that had been triggered gets that state back
        /// and restarts its attacks from a reset after one second.
        /// </summary>
        public override void Respawn() {
            bool wasTriggered = _isTriggered;

            base.Respawn();

            if (wasTriggered) {
                _isTriggered = true;
                Reset();
                StartTrampling(1);
            }
        }

        /// <summary>
        /// Only the first activation starts the attacks, since the base call then sets
        /// _isTriggered.
        /// </summary>
        public override void ActivateTrigger() {
            if (!_isTriggered) {
                StartTrampling(1);
            }
            base.ActivateTrigger();
        }

        /// <summary>
        /// Aimed attack; isSingle marks a lone free leg.
        /// </summary>
        IEnumerator Attack(bool isSingle, float startDelay= 0) {
            yield return new WaitForSeconds(startDelay);
            int laneIndex = -1;
            Leg leg;

            if (_firstLeg == null) {
                if (isSingle) {
                    leg = leftLeg;
                    if (leftLeg.isTrapped) {
                        leg = rightLeg;
                    }
                    int len = leg.lanePossibleIndexes.Count;
                    float closestPos = float.MaxValue;
                    float playerPosX = PlayerController.instance.transform.position.x;
                    for (int i = 0; i < len; i++) {
                        int possibleLaneIndex = leg.lanePossibleIndexes[i];
                        // Distance from the player to each of this leg's lanes in world x; the
                        // nearest lane wins, and a tie keeps the earlier lane.
                        float currentPos = Mathf.Abs(playerPosX - (this.transform.position.x + lanes[possibleLaneIndex]));
                        if (currentPos < closestPos) {
                            closestPos = currentPos;
                            laneIndex = possibleLaneIndex;
                        }
                    }
                }
                else {
                    int len = lanes.Count;
                    float closestPos = float.MaxValue;
                    float playerPosX = PlayerController.instance.transform.position.x;
                    List<Leg> possibleLegs = new List<Leg>();
                    // Finds the lane nearest the player: offsets [-6,-3,0,3,6] with the player 2.5
                    // right of this object give distances 8.5, 5.5, 2.5, 0.5 and 3.5, so lane 3.
                    // possibleLegs ends holding the legs that may use that lane, both for the
                    // shared center lane, and one is picked at random.
                    for (int i = 0; i < len; i++) {
                        float currentPos = Mathf.Abs(playerPosX - (this.transform.position.x + lanes[i]));
                        if (currentPos < closestPos) {
                            closestPos = currentPos;
                            laneIndex = i;
                            possibleLegs.Clear();

                            if (leftLeg.lanePossibleIndexes.Contains(i)) {
                                possibleLegs.Add(leftLeg);
                            }
                            if (rightLeg.lanePossibleIndexes.Contains(i)) {
                                possibleLegs.Add(rightLeg);
                            }
                        }
                    }

                    int randomLegIndex = Random.Range(0, possibleLegs.Count);
                    leg = possibleLegs[randomLegIndex];
                }

                if (!isSingle) {
                    _firstLeg = leg;
                }
            }
            else {
                // Second leg of the round: draw from its bag, redrawing while the lane matches the
                // one the first leg holds.
                leg = _firstLeg.oppositeLeg;

                // try get a random different lane
                laneIndex = leg.GetRandomLane();
                while (laneIndex == leg.oppositeLeg.laneIndex) {
                    laneIndex = leg.GetRandomLane();
                }
            }
            leg.laneIndex = laneIndex;

            Vector3 pos = leg.transform.localPosition;
            pos.x = lanes[laneIndex];
            pos.y = leg.orgY;
            leg.transform.localPosition = pos;

            leg.ShowWarning();

            yield return new WaitForSeconds(durationBetweenWarningAndAttack);

            bool isHittingTop = false;
            pos = leg.transform.localPosition;
            
            // Stomping on a closed trap in the block lane lands on top of the trap. The trap stays
            // closed 0.5 s longer, the leg is raised 7 local units, and the leg is not marked as
            // on the ground, so the button cannot catch it.
            if ( (leg.isLeft && isLeftTrapClosed) || (!leg.isLeft && isRightTrapClosed) ) {
                if (laneIndex == leg.laneBlockIndex) {
                    isHittingTop = true;

                    float animationExtraDelay = .5f;
                    if (leg.isLeft) {
                        _trapLeftDuration += animationExtraDelay;
                    }
                    else {
                        _trapRightDuration += animationExtraDelay;
                    }

                    pos.y += 7;
                }
            }

            leg.transform.localPosition = pos;

            leg.Stomp();
            if (!isHittingTop) {
                leg.isOnGround = true;
            }

            yield return new WaitForSeconds(durationIdleAfterAttack);

            // A caught leg stays planted and its chain ends here; once both legs are caught the
            // fight completes. A free leg lifts, frees its lane and waits before AttackComplete
            // chooses what comes next.
            if (leg.isTrapped) {
                if (leg.oppositeLeg.isTrapped) {
                    TramplingComplete();
                }
            }
            else {
                leg.isOnGround = false;
                leg.laneIndex = -1;
                leg.Release();
                yield return new WaitForSeconds(durationBetweenAttacks);

                AttackComplete(leg);
            }
        }

        /// <summary>
        /// Attack for one given leg, used in the non-aimed mode; after the lane choice the steps
        /// match the other overload.
        /// </summary>
        IEnumerator Attack(Leg leg, float startDelay = 0) {
            yield return new WaitForSeconds(startDelay);

            int laneIndex = -1;

            if (isAimingForPlayer) {
                int laneIndexToIgnore = -1;
                // The right leg skips the lane the left leg currently holds; the left leg has no
                // lane to skip.
                if (!leg.isLeft) { laneIndexToIgnore = leftLeg.laneIndex; }

                int len = lanes.Count;
                float closestPos = float.MaxValue;
                float playerPosX = PlayerController.instance.transform.position.x;
                for (int i = 0; i < len; i++) {
                    if(laneIndexToIgnore == i) { continue; }
					float currentPos = Mathf.Abs(playerPosX - (this.transform.position.x + lanes[i]));
                    if (currentPos < closestPos) {
                        closestPos = currentPos;
                        laneIndex = i;
                    }
                }
                leg.laneIndex = laneIndex;
            }
            else {
                // try get a random different lane
                laneIndex = leg.GetRandomLane();
                while (laneIndex == leg.oppositeLeg.laneIndex) {
                    laneIndex = leg.GetRandomLane();
                }
            }

            Vector3 pos = leg.transform.localPosition;
            pos.x = lanes[laneIndex];
            pos.y = leg.orgY;
            leg.transform.localPosition = pos;

            leg.ShowWarning();

            yield return new WaitForSeconds(durationBetweenWarningAndAttack);

            bool isHittingTop = false;
            pos = leg.transform.localPosition;

            if ((leg.isLeft && isLeftTrapClosed) || (!leg.isLeft && isRightTrapClosed)) {
                if (laneIndex == leg.laneBlockIndex) {
                    isHittingTop = true;

                    float animationExtraDelay = .5f;
                    if (leg.isLeft) {
                        _trapLeftDuration += animationExtraDelay;
                    }
                    else {
                        _trapRightDuration += animationExtraDelay;
                    }

                    pos.y += 7;
                }
            }

            leg.transform.localPosition = pos;

            leg.Stomp();
            if (!isHittingTop) {
                leg.isOnGround = true;
            }

            yield return new WaitForSeconds(durationIdleAfterAttack);

            if (leg.isTrapped) {
                if (leg.oppositeLeg.isTrapped) {
                    TramplingComplete();
                }
            }
            else {
                leg.isOnGround = false;
                leg.laneIndex = -1;
                leg.Release();
                yield return new WaitForSeconds(durationBetweenAttacks);

                AttackComplete(leg);
            }
        }

        /// <summary>
        /// In aimed mode, the first leg finishing does nothing. The round restarts when the second
        /// or lone leg finishes (a lone leg leaves _firstLeg null), or at once when the opposite
        /// leg is trapped. Otherwise the same leg attacks again after a random 0 to 0.5 s.
        /// </summary>
        void AttackComplete(Leg leg) {
            if (isAimingForPlayer) {
                // if the parameter is not the firstleg i.e. second leg, then it means it's done the two-legged attack, and would activate another round
                // or if the opposite leg is trapped, start trampling regardless of it being the second leg or not
                if (leg != _firstLeg || leg.oppositeLeg.isTrapped) {
                    StartTrampling(0);
                }
            }
            else {
                StartCoroutine(Attack(leg, Random.Range(0, .5f)));
            }
        }

        /// <summary>
        /// Reached when both legs are trapped: attacks stop, the listed objects are switched, and
        /// the camera zone may turn off.
        /// </summary>
        void TramplingComplete() {
            _isTrampling = false;

            int len = objectsToEnableOnComplete.Count;
            for (int i = 0; i < len; i++) {
                objectsToEnableOnComplete[i].SetActive(true);
            }

            len = objectsToDisableOnComplete.Count;
            for (int i = 0; i < len; i++) {
                objectsToDisableOnComplete[i].SetActive(false);
            }

            TryStoppingCameraZone();
        }

        /// <summary>
        /// Inherited animation-event handling is replaced with nothing for the boss.
        /// </summary>
        protected override void OnAnimationEvent(Egg.Messages.NAnimatorEvent msg) {
            // to disable unnecesarry animation events
        }

        void OnActivateLeftTrigger() {
            // The leg is caught only while it stands on the ground in this side's block lane; it
            // then takes the trapped sorting order and plays the stuck animation.
            if (leftLeg.isOnGround && leftLeg.laneIndex == leftLeg.laneBlockIndex) {
                leftLeg.isTrapped = true;
                leftLeg.layerOrder.sortingOrder = leftLeg.trappedSortingOrder;
                leftLeg.layerOrder.ForceUpdate();
                leftLeg.Stuck();
            }
        }

        void OnActivateRightTrigger() {
			// Same catch rule as the left trigger, applied to the right leg.
			if (rightLeg.isOnGround && rightLeg.laneIndex == rightLeg.laneBlockIndex) {
                rightLeg.isTrapped = true;
                rightLeg.layerOrder.sortingOrder = rightLeg.trappedSortingOrder;
                rightLeg.layerOrder.ForceUpdate();
                rightLeg.Stuck();
            }
        }
    }
}
