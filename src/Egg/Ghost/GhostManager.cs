/*
 * Records the player's position, z rotation, facing and animation state into a timeline while a
 * level runs, and replays saved timelines on ghost trackers that follow the game clock. Init
 * subscribes to game messages and loads this level's saved local timeline into one hidden tracker.
 * Level start turns on playback and recording. Input, bounce, trampoline, respawn, teleport and
 * animation messages add frames at once, while LateUpdate moves every tracker and samples every
 * third frame. Completion closes the recording, and score data marked as a new best saves and
 * submits it. Trackers stay hidden until the first key-down input, then follow the visibility
 * setting.
 */
using Egg.Characters;
using Egg.Characters.Player;
using Egg.Managers;
using Egg.Manager;
using Egg.Messages;
using Egg.UI;
using Egg.Utils;
using SollaVik;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Egg.Ghost
{
    public class GhostManager : MonoSingleton<GhostManager>
    {
        /// <summary>
        /// Past this game time (300 s), LateUpdate stops periodic sampling, though message-driven
        /// frames keep being added until recording ends.
        /// </summary>
        private const float CutdownTime = 5 * 60f;
        /// <summary>
        /// Past this game time (600 s), the recording is dropped entirely, so a later new-best
        /// score saves nothing.
        /// </summary>
        private const float maxRecordTime = 10 * 60f;
        /// <summary>
        /// One loaded timeline, plus the tracker object and animator that show it.
        /// </summary>
        [System.Serializable]
        public class Replay
        {
            public SerializerData.Timeline timeline;
            public Transform tracker;
            public Animator animator;
            /// <summary>
            /// Last animation state applied to the animator; starting at -1 makes the first sampled
            /// state count as a change, unless that state is itself -1.
            /// </summary>
            public int currentState = -1;
        }

        private float recordInterval = 0.5f;
        /// <summary>
        /// With 3, LateUpdate sampling keeps calls 1, 4, 7 and so on.
        /// </summary>
        private int recordFrameInterval = 3;
        /// <summary>
        /// Game time of the last kept periodic sample; a frame whose clock equals it is skipped
        /// before the counter moves.
        /// </summary>
        private float lastRecordTime = -1;
        public List<Replay> replays = new List<Replay>();
        public SerializerData.Timeline recording;

        private bool isPlaying;
        private bool isRecording;
        private float startTime;
        public GameObject ghostPrefab;
        public Material ghostMaterial;
        private bool _isVisible;
        /// <summary>
        /// True until the first left or right key-down; while it is set, visibility changes are
        /// stored but trackers stay inactive.
        /// </summary>
        private bool _isWaitingForFirstInput;

        /// <summary>
        /// Reads PlayerController.instance and LoadManager.currentLevel, so both must exist when
        /// this runs.
        /// </summary>
        public override void Init()
        {
            _isWaitingForFirstInput = true;
            _isVisible = SaveManager.isSettingsGhost;

            Messenger.AddListener<NLevelStarted>(OnLevelStart);
            Messenger.AddListener<NLevelCompleted>(OnLevelEnd);
            Messenger.AddListener<NPostScore>(OnNewScoreData);
            Messenger.AddListener<CTriggerLeftInput>(OnTriggerLeftInput);
            Messenger.AddListener<CTriggerRightInput>(OnTriggerRightInput);
            Messenger.AddListener<CTriggerPlayerBounce>(OnTriggerBounce);
            Messenger.AddListener<CTriggerTrampoline>(OnTriggerTrampoline);
            Messenger.AddListener<CRestoreStartPositions>(OnPlayerRespawn);
            Messenger.AddListener<NPlayerTeleportInStart>(OnTeleportInStart);
            Messenger.AddListener<NPlayerTeleportTimeOut>(OnTeleportTimeOut);

            // This listener is registered with the player's game object as an extra argument,
            // unlike the others above.
            Messenger.AddListener<NAnimationStateTrigger>(OnPlayerAnimationChange, PlayerController.instance.gameObject);

            if (ghostMaterial != null)
            {
                // The ghost tint comes from the current level's data.
                ghostMaterial.SetColor("_Color", LoadManager.currentLevel.ghostColor);
            }

            // A missing local replay gives null, which AddReplay ignores, so a level with no saved
            // run has no ghost.
            AddReplay(GhostFileManager.GetLocalReplay(LoadManager.currentLevel.levelID));
        }

        private void AddReplay(SerializerData.Timeline timeline)
        {
            if (timeline == null)
                return;

            // The tracker is created from ghostPrefab under this manager, and its Animator is
            // taken from the same object.
            var replay = new Replay
            {
                timeline = timeline,
                tracker = GOAssembler.Instantiate(ghostPrefab)
                    .SetName("GhostTracker")
                    .SetParent(this.transform)
                    .transform,
            };

            replay.animator = replay.tracker.GetComponent<Animator>();
            // Starts inactive; TriggerFirstInput activates it later if ghosts are visible.
            replay.tracker.gameObject.SetActive(false);
            SetTrackerState(replay, 0);

            replays.Add(replay);
        }

        /// <summary>
        /// Always stores the flag, so the setting survives the wait for first input, and after that
        /// wait sets every tracker active or inactive.
        /// </summary>
        public void ToggleGhostVisible(bool isVisible)
        {
            _isVisible = isVisible;

            D.Log("Toggle ghost visible");

            if (_isWaitingForFirstInput)
                return;

            int numReplays = replays.Count;
            for (int i = 0; i < numReplays; i++)
            {
                // SetTrackerState does not move inactive trackers, so a ghost that is shown again
                // jumps to its place on the next LateUpdate.
                replays[i].tracker.gameObject.SetActive(isVisible);
            }
        }

        /// <summary>
        /// Teleport, respawn, trampoline and bounce messages each add one frame at the current game
        /// time while recording, so sudden moves are caught between periodic samples.
        /// </summary>
        private void OnTeleportTimeOut(NPlayerTeleportTimeOut msg)
        {
            if (!isRecording)
                return;

            AddFrame(UIController.instance.GetCurrentGameTime());
        }
        private void OnTeleportInStart(NPlayerTeleportInStart msg)
        {
            if (!isRecording)
                return;

            AddFrame(UIController.instance.GetCurrentGameTime());
        }
        private void OnPlayerRespawn(CRestoreStartPositions msg)
        {
            if (!isRecording)
                return;

            AddFrame(UIController.instance.GetCurrentGameTime());
        }
        private void OnTriggerTrampoline(CTriggerTrampoline msg)
        {
            if (!isRecording)
                return;

            AddFrame(UIController.instance.GetCurrentGameTime());
        }

        private void OnTriggerBounce(CTriggerPlayerBounce msg)
        {
            if (!isRecording)
                return;

            AddFrame(UIController.instance.GetCurrentGameTime());
        }

        /// <summary>
        /// A key-down ends the wait for first input even when not recording; the frame itself is
        /// added only while recording.
        /// </summary>
        private void OnTriggerRightInput(CTriggerRightInput msg)
        {
            if (msg.isKeyDown)
            {
                TriggerFirstInput();
            }

            if (!isRecording)
                return;

            AddFrame(UIController.instance.GetCurrentGameTime());
        }

        private void OnTriggerLeftInput(CTriggerLeftInput msg)
        {
            if (msg.isKeyDown)
            {
                TriggerFirstInput();
            }

            if (!isRecording)
                return;

            AddFrame(UIController.instance.GetCurrentGameTime());
        }

        /// <summary>
        /// Its body runs only once; it reapplies the stored visibility now that trackers may be
        /// shown.
        /// </summary>
        private void TriggerFirstInput()
        {
            if (!_isWaitingForFirstInput)
                return;

            _isWaitingForFirstInput = false;
            ToggleGhostVisible(_isVisible);
        }

        private void OnPlayerAnimationChange(NAnimationStateTrigger msg)
        {
            if (!isRecording)
                return;

            // Uses the state carried by the message rather than the player's current state.
            AddFrame(msg.state.value, UIController.instance.GetCurrentGameTime());
        }

        private void OnLevelStart(NLevelStarted msg)
        {
            // This guard keeps a second start message from resetting the start time or restarting
            // recording.
            if (isPlaying)
                return;

            startTime = Time.time;
            isPlaying = true;

            StartRecording();
        }

        private void StartRecording()
        {
            if (isRecording)
                return;

            isRecording = true;
            // A fresh timeline on each start, so an earlier discarded or saved one is not reused.
            recording = new SerializerData.Timeline(2000);
            AddFrame(UIController.instance.GetCurrentGameTime());
            // Adds a second frame one frame later, through NextFrameRoutine.
            AddNextFrame();
            D.Log("Ghost begin record");
        }

        private void OnLevelEnd(NLevelCompleted msg)
        {
            EndRecording();
        }

        /// <summary>
        /// Returns early when not recording, so both the level-complete and score messages can call
        /// it; the closing frame forces the idle state so the ghost ends idle.
        /// </summary>
        public void EndRecording()
        {
            if (!isRecording)
                return;

            AddFrame(CharacterStates.GilbertIdle.value, UIController.instance.GetCurrentGameTime());
            isRecording = false;
            D.Log("Ghost end record");
        }

        /// <summary>
        /// When we've received the new score data via the levels complete panel, with a potential new best stat
        /// </summary>
        /// <param name="msg"></param>
        private void OnNewScoreData(NPostScore msg)
        {
            // Finished and calculated the final time for the recording
            EndRecording();

            // Null when the run passed maxRecordTime; then nothing is saved or submitted.
            if (recording == null)
                return;

            D.Log("Ghost saving " + msg.newBest);

            if (msg.newBest)
            {
                // Only a new best overwrites the local file and is submitted with the run's time
                // score.
                GhostFileManager.SaveLocalReplay(LoadManager.currentLevel.levelID, recording);
                GhostFileManager.SubmitReplay(LoadManager.currentLevel.levelID, msg.timeScore);
            }
        }

        private void LateUpdate()
        {
            // Playback runs every frame, even after recording stops, so ghosts keep following the
            // clock.
            var currentTime = UIController.instance.GetCurrentGameTime();
            Playback(currentTime);

            // Skips sampling when the game clock has not moved since the last kept sample.
            if (!isRecording || lastRecordTime == currentTime)
                return;

            // Example: at 601 s, recording is switched off and the timeline dropped; the next
            // check then returns, since 601 exceeds 300.
            if (currentTime > maxRecordTime)
            {
                isRecording = false;
                recording = null;
            }

            if (currentTime > CutdownTime)
                return;

            Record(currentTime);

        }

        private void FixedUpdate()
        {
        }

        private void Playback(float time)
        {
            if (!isPlaying)
                return;

            int numReplays = replays.Count;
            for (int i = 0; i < numReplays; i++)
            {
                Replay replay = replays[i];
                SetTrackerState(replay, time);
            }
        }

        private int recordFrameCount = 0;
        private void Record(float time)
        {
            if (!isRecording)
                return;

            recordFrameCount++;

            // Counter 1 samples, 2 and 3 skip, 4 samples; only kept frames update lastRecordTime.
            if ((recordFrameCount % recordFrameInterval) != 1)
                return;

            AddFrame(time);

            lastRecordTime = time;
        }

        private void SetTrackerState(Replay replay, float time)
        {
            // Hidden trackers are left where they are.
            if (!replay.tracker.gameObject.activeSelf)
                return;

            var data = replay.timeline.GetPositionAt(time);

            replay.tracker.position = data.position;
            // Only the z angle is replayed, and facing is mirrored through a negative x scale.
            replay.tracker.rotation = Quaternion.Euler(0, 0, data.rotation);
            replay.tracker.localScale = new Vector3(data.flipped ? -1 : 1, 1, 1);

            if (replay.currentState == data.animationState)
                return;

            // The state is updated even while ghosts are hidden, so a change made while hidden
            // does not fire a trigger when they reappear.
            replay.currentState = data.animationState;

            if(_isVisible)
                replay.animator.SetTrigger(GetAnimationTrigger(data.animationState));
        }

        /// <summary>
        /// Lazily built map from Gilbert's state values to animator trigger names, shared by all
        /// instances; the names list must be at least as long as the values list, and a duplicate
        /// value throws on Add.
        /// </summary>
        private static Dictionary<int, string> states = null;
        private string GetAnimationTrigger(int state)
        {
            if (states == null)
            {
                states = new Dictionary<int, string>();
                List<int> triggerValues = CharacterStates.GetValues(CharacterID.Gilbert);
                List<string> triggerNames = CharacterStates.GetTriggerNames(CharacterID.Gilbert);

                for (int i = 0; i < triggerValues.Count; i++)
                {
                    states.Add(triggerValues[i], triggerNames[i]);
                }
            }

            string stateTriggerName;
            if (states.TryGetValue(state, out stateTriggerName))
            {
                return stateTriggerName;
            }

            // Unknown states give null.
            return null;
        }

        private void AddNextFrame()
        {
            StartCoroutine(NextFrameRoutine());
        }

        /// <summary>
        /// Waits one frame, then adds a frame only if recording is still on.
        /// </summary>
        private IEnumerator NextFrameRoutine()
        {
            yield return null;
            if (isRecording)
            {
                AddFrame(UIController.instance.GetCurrentGameTime());
            }
        }

        /// <summary>
        /// Uses the player's current state.
        /// </summary>
        private void AddFrame(float time)
        {
            AddFrame(PlayerController.instance.currentState.value, time);
        }

        private void AddFrame(int stateValue, float time)
        {
            // Reads the player's animator transform; flipped comes from world scale, so a mirrored
            // parent counts too.
            var animator = PlayerController.instance.animator;
            recording.Add(
                time,
                new SerializerData.GhostData
                {
                    position = animator.transform.position,
                    rotation = animator.transform.rotation.eulerAngles.z,
                    flipped = animator.transform.lossyScale.x < 0,
                    animationState = stateValue
                }
            );
        }
    }
}
