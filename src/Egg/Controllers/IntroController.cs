/*
 * Plays the game's opening cutscene and then hands control to the player during a tutorial chase.
 * When the game manager reports it has loaded, input is switched off and StartIntro waits for the
 * camera, player and UI singletons. It then waits for the intro movie to finish and plays the
 * fall, egg splat and egg exit on a fixed timeline of waits and DOTween tweens. Every tween
 * targets this.transform, so one DOKill cancels them all. StartIntro's normal end and a skip
 * message both lead into GameAfterIntro, which brings in the mega chicken and unlocks the right
 * input. The first right press starts a loop of coroutines in which the chicken attacks, walks and
 * stops.
 */
using System.Collections;
using UnityEngine;
using SollaVik;
using Egg.Messages;
using Egg.Player;
using Egg.UI;
using Egg.UI.Panels;
using Egg.Characters.Player;
using Egg.Characters;
using Egg.CameraSystem;
using DG.Tweening;

namespace Egg.Controllers {

	public class IntroController : MonoBehaviour {

		/// <summary>
		/// Besides the chicken's walk speed in units per second, this value is also used as a plain
		/// 10-unit camera offset from the egg and as the orthographic size the camera settles to,
		/// so changing it also changes the framing.
		/// </summary>
		private const float megaChickenWalkSpeed = 10f;
		/// <summary>
		/// The chicken stops walking once its horizontal gap to the player is at most this.
		/// megaChickenStop waits for a gap of 18.5 before attacking again, so the chicken does not
		/// start and stop on every frame.
		/// </summary>
		private const float megaChickenStopDistance = 18f;

		public ParticleSystem fallingParticles;
		public SpriteRenderer FallingGilbert;
		public SpriteRenderer FallingGilbertThick;
		public GameObject HugeEgg;
		public GameObject EggTop, EggSide;
		public GameObject SplatTop, SplatSide;
		public Animator ManualGilbert;
		public AnimatorOverrideController introController, standardController;
		public GameObject GilbertPukePoint;
		public GameObject ManualPuke;
		public GameObject legSplashLeft, legSplashRight;

		public AnimationCurve JumpCurve, SkipCurve;
		public Spline exitEggSpline, secondJumpSpline;

		private PlayerController player;
		private Transform playerTransform;

		private CameraController cameraController;
		/// <summary>
		/// One instance is reused for every dispatch while the CameraController is disabled and
		/// tweens move the camera directly.
		/// </summary>
		private NCameraMoved cameraMoved = new NCameraMoved();

		public IntroMegaChicken megaChicken;
		public GameObject skipPuke;

		/// <summary>
		/// Assigned in the same frame that the skip listener is added, with no yield in between, so
		/// GameAfterIntro can index it even when the intro is skipped.
		/// </summary>
		private ParticleSystem[] pukeSystems;

		private InputTutorialPanel _tutorialPanel;

		/// <summary>
		/// Set by the NIntroMovieComplete listener; StartIntro polls it once per frame.
		/// </summary>
		private bool introMovieComplete;

		void Awake() {
			Messenger.AddListener<NGameManagerLoaded>(OnGameManagerLoaded);
		}

		private void OnGameManagerLoaded(NGameManagerLoaded msg) {
			// Input stays off until GameAfterIntro turns it back on after the chicken's head
			// appears.
			PlayerInputController.instance.isAcceptingInput = false;
			StartCoroutine("StartIntro");
		}

		private IEnumerator StartIntro() {
			// Each loop yields one frame until that singleton exists, so the setup below can read
			// them without null checks.
			while(CameraController.Instance == null)
				yield return null;
			while(PlayerController.instance == null)
				yield return null;
			while(PlayerController.instance.animator == null)
				yield return null;
			while(UIController.instance == null)
				yield return null;
			_tutorialPanel = UIController.instance.GetPanel<InputTutorialPanel>();

			yield return new WaitForSeconds(0.5f);
			skipPuke.SetActive(false);
			Messenger.AddListener<CSkipIntro>(SkipIntro);
			Messenger.AddListener<NIntroMovieComplete>(m => {
				Messenger.Dispatch(cameraMoved);
				introMovieComplete = true;
			});
			Messenger.Dispatch(cameraMoved);

			player = PlayerController.instance;
			// The player is kept inactive while the ManualGilbert animator plays its part. It is
			// placed half a unit above ManualGilbert so the later swap lines up.
			player.gameObject.SetActive(false);
			playerTransform = player.transform;
			player.Respawn();
			playerTransform.position = ManualGilbert.transform.position + Vector3.up * 0.5f;

			setAnimatorOverride(player.animator, introController);
			cameraController = CameraController.Instance;
			// With the controller disabled, only the tweens below move the camera.
			// OnFirstRightClick turns it back on.
			cameraController.enabled = false;
			
			ManualGilbert.SetTrigger("Jetpack_start");

			pukeSystems = ManualPuke.GetComponentsInChildren<ParticleSystem>();

			megaChicken.gameObject.SetActive(false);

			cameraController.camera.orthographicSize = 2f;
			// The Vector2 cast sets the camera's z to 0. With a size of 2, the camera sits 2 × 0.7
			// = 1.4 units below the falling sprite.
			cameraController.gameObject.transform.position = (Vector2)FallingGilbert.transform.position - Vector2.up * cameraController.camera.orthographicSize * 0.7f;
			Messenger.Dispatch(cameraMoved);

			//wait for end of fall sequence to trigger
			while(!introMovieComplete)
				yield return null;

			Messenger.Dispatch(new AIntroCameraCut() { cut=9 });

			player.SetNewState(CharacterStates.GilbertIntroJumpLand);
			player.gameObject.SetActive(true);

			// Tweens target this.transform rather than their own objects, so transform.DOKill in
			// GameAfterIntro, OnDisable and OnDestroy stops every intro tween together.
			FallingGilbert.transform.DORotate(new Vector3(0f, 0f, 30f), 3f).SetEase(Ease.Linear).SetTarget(this.transform);
			FallingGilbert.transform.DOMove(FallingGilbert.transform.position + Vector3.down * cameraController.camera.orthographicSize * 1f, 3f).SetEase(Ease.Linear).SetTarget(this.transform);

			yield return new WaitForSeconds(3f);

			FallingGilbertThick.DOColor(Color.white, 0.2f).SetTarget(this.transform);

			cameraController.camera.DOOrthoSize(20f, 0.4f).SetEase(Ease.OutSine).SetTarget(this.transform);
			// The camera pulls back to size 20, centred 10 units above the egg.
			cameraController.transform.DOMove(HugeEgg.transform.position + Vector3.up * megaChickenWalkSpeed, 0.4f)
				.SetEase(Ease.Linear).OnUpdate(() => Messenger.Dispatch(cameraMoved)).SetTarget(this.transform);

			// The dive lasts 0.9s. The waits below add up to 0.2 + 0.4 + 0.24 = 0.84s, so the top
			// splat appears at 0.6s and the shake fires just before landing.
			FallingGilbert.transform.DOMove(HugeEgg.transform.position, 0.9f).SetEase(Ease.InSine).SetTarget(this.transform);

			yield return new WaitForSeconds(0.2f);
			FallingGilbert.sortingLayerName = "Background";

			yield return new WaitForSeconds(0.4f);
			SplatTop.SetActive(true);

			yield return new WaitForSeconds(0.24f);
			DoCameraShake(0.4f, 2f);
			HugeEgg.transform.DOShakeRotation(0.2f, new Vector3(0f, 0f, 10f), 20).SetTarget(this.transform);

			EggTop.SetActive(false);

			yield return new WaitForSeconds(0.5f);

			cameraController.camera.DOOrthoSize(8f, 3f).SetEase(Ease.InOutSine).SetTarget(this.transform);
			cameraController.transform.DOMove(HugeEgg.transform.position + new Vector3(6f, 0f, 0f), 2f)
				.SetEase(Ease.InOutSine).OnUpdate(() => Messenger.Dispatch(cameraMoved)).SetTarget(this.transform);

			yield return new WaitForSeconds(1f);
			HugeEgg.transform.DOShakeRotation(0.5f, new Vector3(0f, 0f, 5f), 10).SetTarget(this.transform);
			
			yield return new WaitForSeconds(1f);
			HugeEgg.transform.DOShakeRotation(0.5f, new Vector3(0f, 0f, 5f), 15).SetTarget(this.transform);

			yield return new WaitForSeconds(0.8f);
			SplatSide.SetActive(true);

			yield return new WaitForSeconds(0.2f);
			EggSide.SetActive(false);

			// The camera pans 27 units right of the egg while Gilbert is thrown out of its side.
			cameraController.transform.DOMove(HugeEgg.transform.position + new Vector3(27f, 0f, 0f), 1f)
				.SetEase(Ease.Linear).OnUpdate(() => Messenger.Dispatch(cameraMoved)).SetTarget(this.transform);

			// Scale and a −90° roll are set before the exit tween starts moving him.
			ManualGilbert.transform.localScale = new Vector3(1f, 1f, 1f);
			ManualGilbert.transform.eulerAngles = new Vector3(0f, 0f, -90f);
			// Drives a value from 0 to 1 over 1.2s. UpdateExitEgg reshapes it through JumpCurve
			// and places Gilbert on exitEggSpline.
			DOTween.To(() => 0f, x => UpdateExitEgg(x, exitEggSpline, JumpCurve), 1f, 1.2f).SetEase(Ease.Linear).SetTarget(this.transform);

			HugeEgg.transform.DOShakeRotation(0.4f, new Vector3(0f, 0f, 5f), 15).SetTarget(this.transform);
			DoCameraShake(0.4f, 1.5f);

			// The puke plays for 0.6 + 0.2 = 0.8s.
			pukeSystems[0].Play();

			yield return new WaitForSeconds(0.6f);
			ManualGilbert.SetTrigger("Intro_slide");
			yield return new WaitForSeconds(0.2f);
			pukeSystems[0].Stop();

			yield return new WaitForSeconds(0.8f);

			// This ends on egg + (10, 0, 0), the same spot GameAfterIntro snaps to, so the
			// unskipped path has no visible jump.
			cameraController.transform.DOMove(HugeEgg.transform.position + new Vector3(megaChickenWalkSpeed, 0f, 0f), 0.5f)
				.SetEase(Ease.OutSine).OnUpdate(() => Messenger.Dispatch(cameraMoved)).SetTarget(this.transform);

			yield return new WaitForSeconds(1.2f);

			UIController.instance.GetPanel<FramePanel>().HideSkipButton();

			StartCoroutine(GameAfterIntro());
		}

		#region After Intro
		private IEnumerator GameAfterIntro() {
			// Kills any intro tweens still running after a skip. The lines below then force the
			// end state of StartIntro, so skipped and unskipped runs continue from the same
			// camera, splats and egg pieces.
			this.transform.DOKill();

			Messenger.Dispatch(new NIntroAfterSkipComplete());
			Messenger.Dispatch(new AIntroSecondPart());

			cameraController.transform.position = HugeEgg.transform.position + new Vector3(megaChickenWalkSpeed, 0f, 0f);
			cameraController.camera.orthographicSize = 8f;
			Messenger.Dispatch(cameraMoved);

			pukeSystems[0].Stop();

			SplatSide.SetActive(true);
			SplatTop.SetActive(true);
			EggSide.SetActive(false);
			EggTop.SetActive(false);

			player.gameObject.SetActive(true);
			// Gilbert is placed at the end point of exitEggSpline, where the exit tween leaves
			// him.
			ManualGilbert.transform.position = exitEggSpline.GetPositionOnSpline(1f);

			megaChicken.gameObject.SetActive(true);
			// The legs step in 0.8s apart, each followed 0.1s later by a camera shake and a
			// splash.
			megaChicken.rightLeg.gameObject.SetActive(false);
			megaChicken.head.gameObject.SetActive(false);
			megaChicken.leftLeg.gameObject.SetActive(true);
			megaChicken.leftLeg.SetTrigger("Enter");

			yield return new WaitForSeconds(0.1f);
			DoCameraShake(0.5f, 1.5f);

			legSplashLeft.SetActive(true);

			yield return new WaitForSeconds(0.7f);
			megaChicken.rightLeg.gameObject.SetActive(true);
			megaChicken.rightLeg.SetTrigger("Enter");

			yield return new WaitForSeconds(0.1f);
			DoCameraShake(0.5f, 1.5f);

			legSplashRight.SetActive(true);

			yield return new WaitForSeconds(0.5f);

			playerTransform.position = ManualGilbert.transform.position + Vector3.up * 0.5f;
			ManualGilbert.gameObject.SetActive(false);

			cameraController.transform.DOMove(playerTransform.position + new Vector3(-5f, 4f, 0f), 1f)
				.SetEase(Ease.OutSine).OnUpdate(() => Messenger.Dispatch(cameraMoved)).SetTarget(this.transform);

			cameraController.camera.DOOrthoSize(megaChickenWalkSpeed, 1f)
				.SetEase(Ease.OutSine).OnUpdate(() => Messenger.Dispatch(cameraMoved)).SetTarget(this.transform);

			yield return new WaitForSeconds(1f);

			megaChicken.head.gameObject.SetActive(true);
			megaChicken.head.SetTrigger("AttackHover");

			yield return new WaitForSeconds(1f);

			// For the tutorial, either side of the screen acts as the right button and the left
			// button is locked.
			Messenger.AddListener<CTriggerRightInput>(OnFirstRightClick);
			PlayerInputController.instance.isAcceptingInput = true;
			PlayerInputController.instance.isBothSidesTriggeringRightButton = true;
			PlayerInputController.instance.isLeftButtonLocked = true;
			PlayerInputController.instance.isRightButtonLocked = false;
			_tutorialPanel.SetAutoHide(false);
			_tutorialPanel.SetLargeSize(true);
			_tutorialPanel.Show(0f);
			_tutorialPanel.ToggleButtonGameObject(true, false, true);

			UIController.instance.Hide<FramePanel>(0f);

			yield return new WaitForSeconds(0.5f);

			UIController.instance.ShowGameUI();

			// Polls every frame until the player reaches x = 240. It then unlocks the left input
			// and returns the player to the standard animator override.
			while(playerTransform.position.x < 240f)
				yield return null;

			Messenger.Dispatch(new ATriggerMusic());

			_tutorialPanel.ToggleButtonGameObject(true, true, true);
			PlayerInputController.instance.isBothSidesTriggeringRightButton = false;
			PlayerInputController.instance.isLeftButtonLocked = false;

			setAnimatorOverride(player.animator, standardController);
		}

		/// <summary>
		/// StopAllCoroutines halts StartIntro and every other coroutine on this component before
		/// GameAfterIntro restarts from the forced end state.
		/// </summary>
		private void SkipIntro(CSkipIntro msg) {
			StopAllCoroutines();
			StartCoroutine(GameAfterIntro());
			skipPuke.SetActive(true);
		}

		/// <summary>
		/// The shake starts from the camera's stored rest position, so a shake that begins while
		/// another was cut short does not add to the leftover offset.
		/// </summary>
		private void DoCameraShake(float duration, float strength, int vibrato = 10, float randomness = 90) {
			cameraController.camera.transform.localPosition = CameraController.Instance.cameraOrgLocalPos;
			cameraController.camera.transform.DOShakePosition(duration, strength, vibrato, randomness).SetTarget(this.transform)
				.OnUpdate(()=>Messenger.Dispatch(cameraMoved));
		}
		#endregion

		#region Clean Up
		private void OnDisable() {
			this.transform.DOKill();
		}

		/// <summary>
		/// Returns the tutorial panel to normal size and toggles its button objects off and then on
		/// again before killing the remaining tweens.
		/// </summary>
		private void OnDestroy() {
			_tutorialPanel.SetLargeSize(false);
			_tutorialPanel.ToggleButtonGameObject(false, true, true);
			_tutorialPanel.ToggleButtonGameObject(true, true, true);
			this.transform.DOKill();
		}
		#endregion

		#region Mega Chicken interaction
		/// <summary>
		/// Key-up events are ignored. The camera is snapped before it is re-enabled so smoothing
		/// does not sweep it from the tween position. The listener then removes itself, so only the
		/// first press starts the chase.
		/// </summary>
		private void OnFirstRightClick(CTriggerRightInput msg) {
			if(!msg.isKeyDown)
				return;
			cameraController.UpdateCameraWithoutSmoothing();
			cameraController.enabled = true;
			Messenger.RemoveListener<CTriggerRightInput>(OnFirstRightClick);
			StartCoroutine(megaChickenAttack());
		}

		/// <summary>
		/// The chicken attacks after 0.2s and frees itself 1s later. It then walks again only while
		/// its x is below 200, which ends the loop.
		/// </summary>
		private IEnumerator megaChickenAttack() {
			yield return new WaitForSeconds(0.2f);
			megaChicken.head.SetTrigger("Attack");
			yield return new WaitForSeconds(1f);
			megaChicken.head.SetTrigger("Unstuck");

			if(megaChicken.transform.position.x < 200f)
				StartCoroutine(megaChickenWalk());
		}

		/// <summary>
		/// The first step only happens below x 210. The left leg starts running, and one frame is
		/// yielded so the animator reports the Run clip. After half that clip's length the right
		/// leg follows and the body jumps 8 units right.
		/// </summary>
		private IEnumerator megaChickenWalk() {
			if(megaChicken.transform.position.x < 210f) {
				megaChicken.leftLeg.SetTrigger("Run");
				yield return null;
				AnimatorClipInfo[] aci = megaChicken.leftLeg.GetCurrentAnimatorClipInfo(0);
				AnimationClip clip = aci[0].clip;
				yield return new WaitForSeconds(clip.length / 2f);
				megaChicken.rightLeg.SetTrigger("Run");
				megaChicken.transform.Translate(Vector3.right * 8f);
			}

			// Both vectors have y set to 0, so this measures only the horizontal gap. The chicken
			// advances 10 units per second and stops early if it reaches x 210.
			while(Vector2.Distance(new Vector2(megaChicken.transform.position.x, 0f), new Vector2(playerTransform.position.x, 0f)) > megaChickenStopDistance) {
				if(megaChicken.transform.position.x < 210f) {
					megaChicken.transform.Translate(Vector3.right * Time.deltaTime * megaChickenWalkSpeed);
				} else {
					StartCoroutine(megaChickenStop());
					yield break;
				}
				yield return null;
			}
			StartCoroutine(megaChickenStop());
		}

		/// <summary>
		/// Sets the chicken to idle and waits for the player to open the gap past 18.5. For
		/// example, with the chicken at 195, the player must pass x 213.5. A new attack follows
		/// only below x 200.
		/// </summary>
		private IEnumerator megaChickenStop() {
			megaChicken.head.SetTrigger("AttackHover");
			megaChicken.leftLeg.SetTrigger("Idle");
			megaChicken.rightLeg.SetTrigger("Idle");
			while(Vector2.Distance(new Vector2(megaChicken.transform.position.x, 0f), new Vector2(playerTransform.position.x, 0f)) < (megaChickenStopDistance + 0.5f))
				yield return null;
			if(megaChicken.transform.position.x < 200f)
				StartCoroutine(megaChickenAttack());
		}
		#endregion

		#region Util
		/// <summary>
		/// With no curve, percent goes straight to the spline. The puke emitter is moved to
		/// Gilbert's puke point on every update, so it follows him.
		/// </summary>
		private void UpdateExitEgg(float percent, Spline spline, AnimationCurve curve = null) {
			float p = (curve != null) ? curve.Evaluate(percent) : percent;
			ManualGilbert.transform.position = spline.GetPositionOnSpline(p);	
			ManualPuke.transform.position = GilbertPukePoint.transform.position;
		}

		private void setAnimatorOverride(Animator anim, AnimatorOverrideController overrideController){
			anim.runtimeAnimatorController = overrideController;
		}

		#endregion
	}
}

/// <summary>
/// Holds the three animators that the intro drives separately: both legs and the head.
/// </summary>
public class IntroMegaChicken : MonoBehaviour {
	public Animator leftLeg, rightLeg, head;
}
