/*
 * Runs the aunt boss level intro and hands control to the fight. StartIntro starts IntroRoutine
 * once. That routine waits for the singletons, pauses game time and plays the player's swirl. It
 * then swaps the backgrounds and hides the player while the cutscene animators play until a
 * BossIntroBeginGilbert event. Last, it tweens the player and camera to their targets and runs
 * FightBegin. A CSkipIntro message and a respawn both go through OnRespawn, which replays the
 * setup through Respawn before FightBegin. FightBegin clamps the player's run area to the screen
 * and enables the boss after its entry tween.
 */
using DG.Tweening;
using Egg.Characters;
using Egg.Characters.Player;
using Egg.Ghost;
using Egg.Messages;
using Egg.Player;
using Egg.UI;
using Egg.UI.Panels;
using SollaVik;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Egg
{
    public class AuntBossIntroController : MonoBehaviour
    {
        /// <summary>
        /// One wait flag shared by every wait step: each step sets it true and an animator event or
        /// tween OnComplete clears it. Only one wait is active at a time.
        /// </summary>
        bool _isWaiting;
        // Level setup
        public Transform oldBackground;
        public Transform newBackground;
        // Gilbert
        public Transform startPosition;
        public Transform auntStartPosition;
        public Checkpoint playerTargetPosition;
        // Camera
        public Transform cameraTargetPosition;
        public Transform cameraStartPosition;
        // Aunt Boss
        public Transform auntTargetPosition;
        // Cutscene
        public Transform cutsceneParent;
        public AuntBoss auntBoss;
        public Animator chickenAss;
        PlayerController player;

        /// <summary>
        /// Makes repeated StartIntro calls do nothing.
        /// </summary>
        bool started = false;
        /// <summary>
        /// Lets a skip dispatch the boss music only if the intro has not done so already.
        /// </summary>
        bool musicTriggered = false;
        /// <summary>
        /// One message instance is reused for every camera move dispatch.
        /// </summary>
        NCameraMoved cameraMoved = new NCameraMoved();

        void Start()
        {
            // The boss stays disabled until FightBegin enables it after its entry tween.
            auntBoss.enabled = false;
			auntBoss.Initialise();
        }

        public void StartIntro()
        {
            if (started)
                return;
            else
                started = true;

            D.Log("start routine");
            StartCoroutine(IntroRoutine());
        }

        /// <summary>
        /// Returns at once when the player is already cached. Otherwise it polls each frame, in
        /// this order, for the input controller, UI, camera, player and the player's animator.
        /// </summary>
        private IEnumerator WaitForPlayer()
        {
            // wait on instance
            if (player != null)
                yield break;
            while (!PlayerInputController.HasInstance)
                yield return null;
            while (!UIController.HasInstance)
                yield return null;
            while (CameraSystem.CameraController.Instance == null)
                yield return null;
            while (PlayerController.instance == null)
                yield return null;
            while (PlayerController.instance.animator == null)
                yield return null;
            player = PlayerController.instance;
        }

        IEnumerator IntroRoutine ()
        {
            yield return WaitForPlayer();

            // Game time stays paused through the cutscene; FightBegin resumes it.
            UIController.instance.PauseGameTime();
            playerTargetPosition.Activate(true);
            playerTargetPosition.savedPukeType = Puke.PukeType.AuntBoss;
            player.isEnteringBossPuke = true;
            PlayerInputController.instance.isAcceptingInput = false;
            UIController.instance.Hide<InputTutorialPanel>();

            // Skipping is allowed only from here until the descent ends. Because the listener is
            // added after WaitForPlayer, player is set whenever OnSkipIntro runs.
            Messenger.AddListener<CSkipIntro>(OnSkipIntro);
            Messenger.Dispatch(new CShowSkipIntroButton());

            UIController.instance.Show<FramePanel>();

            chickenAss.SetTrigger("Open");
            player.SetNewState(CharacterStates.GilbertEndGameSwirl);
            // The swirl plays for three seconds before the player is moved and the backgrounds are
            // swapped.
            yield return new WaitForSeconds(3);
            GhostManager.instance.EndRecording();
            GhostManager.instance.ToggleGhostVisible(false);
            player.transform.position = startPosition.position;
            oldBackground.gameObject.SetActive(false);
            newBackground.gameObject.SetActive(true);
            ResetCamera (cameraStartPosition.position);

            D.Log ("Intro: begin");

            Messenger.Dispatch(new ATriggerMusic {track = "AuntBoss" });
            musicTriggered = true;

            // The player is hidden while the cutscene animators run and is shown again once the
            // animator event arrives.
            player.gameObject.SetActive(false);
            UIController.instance.ToggleGameUI(false);
            ResetCamera(cameraStartPosition.position);

            Animator[] animators = cutsceneParent.GetComponentsInChildren<Animator>();
            foreach (Animator anim in animators)
            {
                anim.SetTrigger("Start");
            }

            // OnAnimationEvent clears _isWaiting, which ends the loop below.
            Messenger.AddListener<NSimpleAnimatorEvent>(OnAnimationEvent);
            _isWaiting = true;
            while (_isWaiting)
                yield return null;

            D.Log ("Intro: player entered egg");

            player.gameObject.SetActive (true);
            player.transform.position = startPosition.position;
            Messenger.Dispatch(new CChangePukeType{type = Puke.PukeType.AuntBoss});

            float distance = Mathf.Abs (playerTargetPosition.transform.position.y - player.transform.position.y);
            // The descent takes 0.05 s per unit of vertical distance, so a 40-unit drop takes 2 s.
            // The camera uses the same duration and arrives with the player.
            float duration = 0.05f * distance;

            _isWaiting = true;
            player.transform.DOMove(playerTargetPosition.transform.position, duration).SetEase(Ease.Linear).OnComplete(delegate
            {
                _isWaiting = false;
            });
            // Dispatching on each update lets camera listeners follow the tweened position.
            CameraSystem.CameraController.Instance.transform.DOMove(cameraTargetPosition.position, duration).SetEase(Ease.Linear).OnUpdate(delegate {
                Messenger.Dispatch (cameraMoved);
            });

            // Only the player tween clears the flag; the camera tween has the same length.
            while (_isWaiting)
                yield return null;

            D.Log("Intro: tween complete");

            Messenger.RemoveListener<CSkipIntro>(OnSkipIntro);

            yield return FightBegin();            
        }

        /// <summary>
        /// Stops both listeners and kills the player and camera tweens. It then sets every cutscene
        /// animator to Skip and repeats the ghost and background steps the intro may not have
        /// reached yet before restarting through OnRespawn.
        /// </summary>
        void OnSkipIntro(CSkipIntro msg) 
        {
            Messenger.RemoveListener<CSkipIntro>(OnSkipIntro);
            Messenger.RemoveListener<NSimpleAnimatorEvent>(OnAnimationEvent);
            player.transform.DOKill();
            CameraSystem.CameraController.Instance.transform.DOKill();
            Animator[] animators = cutsceneParent.GetComponentsInChildren<Animator>();
            foreach (Animator anim in animators)
            {
                anim.SetTrigger("Skip");
            }
            GhostManager.instance.EndRecording();
            GhostManager.instance.ToggleGhostVisible(false);

            oldBackground.gameObject.SetActive(false);
            newBackground.gameObject.SetActive(true);
            if (!musicTriggered)
                Messenger.Dispatch(new ATriggerMusic {track = "AuntBoss" });

            OnRespawn();
        }

        void OnAnimationEvent (NSimpleAnimatorEvent msg)
        {
            // Other animator events are ignored. The listener removes itself on the first match,
            // so later events cannot change _isWaiting.
            if (msg.animEvent == AnimatorUtilities.AnimatorEvent.BossIntroBeginGilbert)
            {
                _isWaiting = false;
                Messenger.RemoveListener<NSimpleAnimatorEvent>(OnAnimationEvent);
            }
        }

        public void OnRespawn ()
        {
            // This stops IntroRoutine or an earlier Respawn/FightBegin, so only one sequence
            // drives _isWaiting and the player.
            StopAllCoroutines();
            D.Log ("boss intro: respawn");
            StartCoroutine(Respawn());
        }

        void ResetCamera (Vector3 position)
        {
            // A disabled controller gets no Update calls, so the position set here stays.
            // Listeners still learn of the move through cameraMoved.
            CameraSystem.CameraController.Instance.enabled = false;
            CameraSystem.CameraController.Instance.transform.position = position;
            CameraSystem.CameraController.Instance.camera.orthographicSize = 10f;
            Messenger.Dispatch (cameraMoved);
        }

        IEnumerator Respawn ()
        {
            yield return WaitForPlayer();
            auntBoss.Respawn();
            auntBoss.enabled = false;
            player.enabled = true;
            // Input and the player's controller stay off until FightBegin turns them back on.
            PlayerInputController.instance.isAcceptingInput = false;

            // wait for player to respawn
            while (player.IsDead)
                yield return null;

            player.Respawn();

            Messenger.Dispatch(new CChangePukeType { type = Puke.PukeType.AuntBoss });
            ResetCamera(cameraTargetPosition.position);

            player.isEnteringBossPuke = true;
            player.controller.enabled = false;
            yield return FightBegin ();
        }

        IEnumerator FightBegin ()
        {
            UIController.instance.ResumeGameTime();
            UIController.instance.Hide<FramePanel>();

            ResetCamera(cameraTargetPosition.position);
            UIController.instance.ToggleGameUI(true);

            auntBoss.transform.position = auntStartPosition.position;
            _isWaiting = true;
            auntBoss.transform.DOMove (auntTargetPosition.position, 2f).SetEase(Ease.Linear).OnComplete(delegate {
                _isWaiting = false;
            });

            // we need to calculate where we're allowed to run
            Vector3 screenPoint = new Vector3(Screen.width, 0, 0);
            Vector3 worldPosMax = Camera.main.ScreenToWorldPoint(screenPoint);
            worldPosMax.y = playerTargetPosition.transform.position.y;
            worldPosMax.z = 0f;

            screenPoint.x -= screenPoint.x;
            Vector3 worldPosMin = Camera.main.ScreenToWorldPoint(screenPoint);
            worldPosMin.y = playerTargetPosition.transform.position.y;
            worldPosMin.z = 0f;

            // Each bound is moved in by auntBossPositionFromScreenEdge: a view from -9 to 9 with
            // an inset of 1 gives a run area of -8 to 8.
            player.auntBossPositionMax = worldPosMax.x - player.auntBossPositionFromScreenEdge;
            player.auntBossPositionMin = worldPosMin.x + player.auntBossPositionFromScreenEdge;

            player.isEnteringBossPuke = false;
            player.controller.enabled = true;
            player.SuggestMoveDirection (false);
            // The player can move while the boss is still sliding in for two seconds. The boss
            // itself is enabled only after that tween completes.
            PlayerInputController.instance.isAcceptingInput = true;

            while (_isWaiting)
                yield return null;

            D.Log("start aunt");

            auntBoss.enabled = true;
            // Runs once the boss has reached auntTargetPosition.
            auntBoss.ResetStartPosition();
        }
    }
}
