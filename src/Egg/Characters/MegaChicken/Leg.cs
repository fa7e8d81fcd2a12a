/*
 * One leg of the mega-chicken boss, driven step by step by MegaChickenLegs. ShowWarning activates
 * the leg and its warning, Stomp arms the foot collider and plays the stomp, Release hides the
 * warning and plays the stomp end, and Stuck plays the trapped animation. Animator events arriving
 * through Messenger then disable the foot collider and show dummyTerrain once the stomp lands,
 * hide it on retrieve, and report the end of the stuck animation to the parent. The leg also holds
 * its lane state and a shuffled bag of lanes for random attacks. Initialise must run first, since
 * it caches the animator, parent and world-puke component.
 */
using System.Collections.Generic;
using SollaVik;
using UnityEngine;
using Utils;
using Egg.AnimatorUtilities;
using Egg.Messages;
using Puke;

namespace Egg.Characters.MegaChicken {
	[RequireComponent(typeof(Animator))]
	public class Leg : MonoBehaviour {

        /// <summary>
        /// Sorting orders for normal use and for a caught leg; MegaChickenLegs applies the trapped
        /// one when the trap catches the leg.
        /// </summary>
        public int normalSortingOrder = 11;
        public int trappedSortingOrder = 4;

        public GameObject dummyTerrain;
        public BoxCollider2D footCollider;
        public Animator warning;
        public Egg.Helpers.ManualSortingLayerOrder layerOrder;

		Animator _animator;
        MegaChickenLegs _parent;

		CharacterStates _currentState = CharacterStates.None;
        
        bool _isLeft;
        public bool isLeft {
            get { return _isLeft; }
            set { _isLeft = value; }
        }

        bool _isOnGround;
        public bool isOnGround {
            get { return _isOnGround; }
            set { _isOnGround = value; }
        }

        bool _isTrapped;
        public bool isTrapped {
            get { return _isTrapped; }
            // Setting true also turns on world puke for the dummy terrain. Setting false leaves it
            // as it is; only ForcedReset turns it off.
            set { 
                if (value) { ToggleWorldPuke(true); }
                _isTrapped = value; 
            }
        }

        bool _isStuckComplete;
        public bool isStuckComplete {
            get { return _isStuckComplete; }
        }

        Leg _oppositeLeg;
        public Leg oppositeLeg {
            get { return _oppositeLeg; }
            set { _oppositeLeg = value; }
        }

        /// <summary>
        /// Local y captured in Initialise; each attack and each Reset put the leg back at this
        /// height.
        /// </summary>
        float _orgY;
        public float orgY {
            get { return _orgY; }
        }

        /// <summary>
        /// -1 means the leg holds no lane; MegaChickenLegs sets it while the leg is planted.
        /// </summary>
        int _laneIndex = -1;
        public int laneIndex {
            get { return _laneIndex; }
            set { _laneIndex = value; }
        }

        /// <summary>
        /// The lane in which a planted leg can be caught by its trap.
        /// </summary>
        int _laneBlockIndex = -1;
        public int laneBlockIndex {
            get { return _laneBlockIndex; }
            set { _laneBlockIndex = value; }
        }

        /// <summary>
        /// Lanes this leg may attack; filled by MegaChickenLegs.Initialise.
        /// </summary>
        List<int> _lanePossibleIndexes;
        public List<int> lanePossibleIndexes {
            get { return _lanePossibleIndexes; }
            set { _lanePossibleIndexes = value; }
        }

        /// <summary>
        /// Shuffled bag that GetRandomLane consumes.
        /// </summary>
        List<int> _laneRandomIndexes;
        WorldPukeParent _worldPukeParent;

        public void Initialise() {
            _orgY = transform.localPosition.y;

            dummyTerrain.SetActive(false);
            footCollider.gameObject.SetActive(false);
            _animator = GetComponent<Animator>();
            _parent = GetComponentInParent<MegaChickenLegs>();
            _worldPukeParent = dummyTerrain.GetComponent<WorldPukeParent>();

            InitListeners();
        }

        public void InitListeners() {
            // The listener is registered against this leg's own game object.
            Messenger.AddListener<NAnimatorEvent>(OnAnimationEvent, this.gameObject);
        }

        public void ForcedReset() {
            ToggleWorldPuke(false);
            Reset(true);
        }

		/// <summary>
		/// A trapped leg ignores normal resets and stays in place; ForcedReset passes isForced to
		/// clear it.
		/// </summary>
		public void Reset(bool isForced = false) {
            // if not forced and it's trapped then don't reset
            if (!isForced && _isTrapped) { return; }

            // Pending triggers are cleared before Rebind so that none fires after the animator
            // returns to its default state.
            _animator.ResetTrigger(CharacterStates.MegaChickenStompStart.triggerName);
			_animator.ResetTrigger(CharacterStates.MegaChickenStompEnd.triggerName);
            _animator.ResetTrigger(CharacterStates.MegaChickenStuck.triggerName);

			_animator.Rebind();

            // The leg stays hidden until the next ShowWarning.
            this.gameObject.SetActive(false);
            
            _isStuckComplete = false;
            _isTrapped = false;
            _isOnGround = false;
            dummyTerrain.SetActive(false);
            footCollider.gameObject.SetActive(false);

            warning.ResetTrigger("Show");
            warning.ResetTrigger("Hide");

            Vector3 pos = transform.localPosition;
            pos.y = _orgY;
            transform.localPosition = pos;
        }

        public void ShowWarning() {
            this.gameObject.SetActive(true);
            warning.SetTrigger("Show");
        }

		public void Stomp() {
            footCollider.gameObject.SetActive(true);
            _currentState = CharacterStates.MegaChickenStompStart;
            _animator.SetTrigger(_currentState.triggerName);
		}

		public void Release() {
            warning.SetTrigger("Hide");
            _currentState = CharacterStates.MegaChickenStompEnd;
			_animator.SetTrigger(_currentState.triggerName);
		}

        public void Stuck() {
            _currentState = CharacterStates.MegaChickenStuck;
            _animator.SetTrigger(_currentState.triggerName);
        }

		/// <summary>
		/// Draws lanes without repeats: each lane in the bag is returned once before the bag is
		/// refilled and reshuffled. With no possible lanes the bag stays empty and the index access
		/// throws.
		/// </summary>
		public int GetRandomLane()
		{
			if (_laneRandomIndexes == null || _laneRandomIndexes.Count == 0)
			{
				RandomiseLaneIndexes();
			}
            _laneIndex = _laneRandomIndexes[0];
			_laneRandomIndexes.RemoveAt(0);
			return _laneIndex;
		}

        void RandomiseLaneIndexes() {
            if(_laneRandomIndexes == null) {
                _laneRandomIndexes = new List<int>();
            }
			// Each pass moves a random remaining lane into the bag; for possible lanes {0,1,2},
			// picks of 1, then 0, then 2 give the bag [1,0,2].
			var remainingLanes = new List<int>(_lanePossibleIndexes);
            int length = _lanePossibleIndexes.Count;
			for (int i = 0; i < length; i++)
			{
				int randIndex = UnityEngine.Random.Range(0, remainingLanes.Count);
				_laneRandomIndexes.Add(remainingLanes[randIndex]);
				remainingLanes.RemoveAt(randIndex);
			}
        }

		void ToggleWorldPuke(bool isEnabled) {
			_worldPukeParent.DisableWorldPuke = !isEnabled;
        }

        void OnAnimationEvent(NAnimatorEvent msg)
        {
            if (msg.animEvent == CharacterAnimatorEvent.MegaChickenLegAttackComplete)
            {
                // The stomp has landed: the foot stops being a kill zone and dummyTerrain appears
                // in its place.
                footCollider.gameObject.SetActive(false);
                dummyTerrain.SetActive(true);
            }
            else if (msg.animEvent == CharacterAnimatorEvent.MegaChickenLegRetrieve)
            {
                dummyTerrain.SetActive(false);
            }
            else if (msg.animEvent == CharacterAnimatorEvent.MegaChickenLegStuckComplete) {
                // Both legs must report this before the parent can turn off the camera zone.
                _isStuckComplete = true;
                _parent.TryStoppingCameraZone();
            }
        }
    }
}
