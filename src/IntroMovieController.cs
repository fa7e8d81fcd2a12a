/*
 * Plays a scripted eight-frame intro once a level has loaded. Awake shows only frame1 and waits
 * for NLevelLoaded, which starts IntroCoroutine. On a first play the coroutine shows the start
 * button and polls shouldStartIntro until StartIntro sets it; returning players go straight on. It
 * then swaps the active frame groups in turn, dispatching a camera-cut message numbered 1 to 8 at
 * each cut, and ends with NIntroMovieComplete. Every tween is tagged with this transform, so
 * transform.DOKill stops them all, either at the end or when NIntroAfterSkipComplete reaches
 * IntroComplete.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SollaVik;
using DG.Tweening;
using Egg.UI.Panels;
using Egg.UI;
using Egg.Managers;
using Egg.Messages;
using Egg.UI.Buttons;

public class IntroMovieController : MonoBehaviour
{
    /// <summary>
    /// Made visible only when the first level has not been played; its delayed click hides it and
    /// sets shouldStartIntro.
    /// </summary>
    public BasicButton startButton;
    public RectTransform bg;

    [Header("House in the distance")]
    public CanvasGroup frame1;
    public RectTransform egggLogo;
    public RectTransform frame1House;
    /// <summary>
    /// Seconds for the logo to slide up and the house to rise; the coroutine waits exactly this
    /// long before moving on.
    /// </summary>
    public float frame1LogoTransitionDuration = 1.0f;
    public float frame1Duration = 1.5f;
    /// <summary>
    /// Also drives frame2's zoom-in, and frame1 fades over half of it, so with 0.35 the fade takes
    /// 0.175s.
    /// </summary>
    public float frame1Transition = 0.35f;

    [Header("House window close up")]
    public CanvasGroup frame2;
    public Image GilbertFrame2;
    public float frame2Duration = 0.75f;
    public float frame2Transition = 0.3f;

    [Header("Looking out window")]
    public CanvasGroup frame3;
    public RectTransform frame3House;
    public RectTransform frame3HouseArm;
    public RectTransform frame3GilbertArm;
    public RectTransform frame3Gilbert;
    public RectTransform frame3Curtain;
    public RectTransform frame3Shadows;
    public Image frame3windowBg;
    public Image frame3ColorBg;
    public Color frame3ColorFadeTo;
    public Color frame3ColorBackgroundNormal;
    public Color frame3ColorFadeToBackground;

    public float frame3Duration = 0.8f;
    /// <summary>
    /// Drives the frame 4 curtain, arm and colour tweens; the wait after them is frame3Transition +
    /// frame4Duration, 0.3 + 0.8 = 1.1s with the defaults.
    /// </summary>
    public float frame3Transition = 0.3f;

    [Header("Pulling down curtain")]
    public CanvasGroup frame4;
    public RectTransform frame4Gilbert;
    public RectTransform frame4Curtain;
    public RectTransform frame4AuntArm;
    public RectTransform frame4CurtainDown;
    public RectTransform frame4CurtainRope;

    public float frame4Duration = 0.8f;

    [Header("Pointing fingers")]
    public CanvasGroup frame5;
    public RectTransform frame5aunthand;

    public float frame5Duration = 2;


    [Header("Door closed")]
    public CanvasGroup frame6;
    public RectTransform frame6Eyes;
    public RectTransform frame6Mouth;
    public RectTransform frame6sadFace;
    public RectTransform frame6flash;

    public float frame6Duration = 0.5f;
    public float frame6Transition = 0.5f;

    [Header("Running")]
    public CanvasGroup frame7;
    public RectTransform frame7Gilbert;


    public float frame7Duration = 0.5f;

    public CanvasGroup frame8;
    [Header("Jumped")]
    public float frame8Duration = 0.5f;

    /// <summary>
    /// One instance is reused and its cut field is overwritten before each dispatch, so a listener
    /// that keeps the object sees later cut numbers.
    /// </summary>
    private AIntroCameraCut cameraCutEvent = new AIntroCameraCut();

    /// <summary>
    /// Polled every frame by the coroutine and set only by StartIntro.
    /// </summary>
    private bool shouldStartIntro = false;

    // Use this for initialization
    void Awake()
    {
        // Only frame1 starts visible; the coroutine enables each later frame at its cut.
        frame1.gameObject.SetActive(true);
        frame2.gameObject.SetActive(false);
        frame3.gameObject.SetActive(false);
        frame4.gameObject.SetActive(false);
        frame5.gameObject.SetActive(false);
        frame6.gameObject.SetActive(false);
        frame7.gameObject.SetActive(false);
        frame8.gameObject.SetActive(false);
        startButton.OnClickDelayed += OnClickStartHandler;


        // The intro does not start here but on NLevelLoaded; OnDestroy removes this listener.
        Messenger.AddListener<NLevelLoaded>(OnLevelLoaded);
    }

    private void OnLevelLoaded(NLevelLoaded m)
    {
        // Every NLevelLoaded message received starts another run of the coroutine.
        StartCoroutine(IntroCoroutine());
    }

    private void OnClickStartHandler(BasicButton btn)
    {

        // The button is hidden before the flag is set; StartIntro is public so other code can also
        // release the wait.
        btn.Hide();


        StartIntro();
    }

    private IEnumerator IntroCoroutine()
    {
        // Waits frame by frame for the UIController singleton, since later steps show FramePanel
        // through it.
        while (UIController.instance == null)
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.5f);

        // The skip listener is added only once the coroutine runs; IntroComplete removes it again.
        Messenger.AddListener<NIntroAfterSkipComplete>(IntroComplete);

        RectTransform frame1rect = frame1.GetComponent<RectTransform>();
        RectTransform frame2rect = frame2.GetComponent<RectTransform>();

        if (SaveManager.hasPlayedFirstLevel)
        {
            startButton.gameObject.SetActive(false);
        }
        else
        {
            // Before the first play an analytics event is sent and the coroutine blocks until
            // shouldStartIntro turns true.
            GoogleAnalytics.Client.SendEventHit("Level", "tutorial", "Start", -1);
            startButton.gameObject.SetActive(true);
            startButton.Show();
            while (!shouldStartIntro)
            {
                yield return null;
            }
        }

        Messenger.Dispatch(new AIntroFirstPart());

		Messenger.Dispatch(new CShowSkipIntroButton());

        cameraCutEvent.cut = 1;
        Messenger.Dispatch(cameraCutEvent);

        if (UIController.instance != null) {
            // FramePanel is shown again after each of the next waits as well.
            UIController.instance.Show<FramePanel>();
        }

        // Start positions are reset each run so the logo slides from y 95 to 1388 while the house
        // rises from -1441 to -150.
        egggLogo.anchoredPosition = new Vector2(-23, 95);
        frame1House.anchoredPosition = new Vector2(0, -1441);
        // SetTarget(transform) on every tween lets transform.DOKill stop them all at once.
        egggLogo.DOAnchorPosY(1388, frame1LogoTransitionDuration).SetEase(Ease.InOutSine).SetTarget(transform);
        frame1House.DOAnchorPosY(-150, frame1LogoTransitionDuration).SetEase(Ease.InOutSine).SetTarget(transform);


        yield return new WaitForSeconds(frame1LogoTransitionDuration);
        if (UIController.instance != null) {
            UIController.instance.Show<FramePanel>();
        }

        yield return new WaitForSeconds(frame1Duration);

        if (UIController.instance != null) {
            UIController.instance.Show<FramePanel>();
        }

        
        frame2.gameObject.SetActive(true);
		
		cameraCutEvent.cut = 2;
        Messenger.Dispatch(cameraCutEvent);
        // Frame1 grows to 10x and moves off while frame2 grows from 0.1 at (400,180) to full size
        // at the origin over the same time, giving a zoom-in cut.
        frame1rect.DOScale(10*Vector3.one, frame1Transition).SetEase(Ease.InOutSine).SetTarget(transform);
        frame1rect.DOAnchorPos(new Vector2(-4600, -2400), frame1Transition).SetEase(Ease.InOutSine).SetTarget(transform);

        frame1.DOFade(0, frame1Transition / 2f).SetTarget(transform);

        frame2rect.anchoredPosition = new Vector2(400, 180);
        frame2rect.localScale = .1f * Vector3.one;
        frame2rect.DOScale(Vector3.one, frame1Transition).SetEase(Ease.InOutSine).SetTarget(transform);
        frame2rect.DOAnchorPos(new Vector2(0, 0), frame1Transition).SetEase(Ease.InOutSine).SetTarget(transform);

        yield return new WaitForSeconds(frame1Transition);
        UIController.instance.Show<FramePanel>();
        frame1.gameObject.SetActive(false);

        yield return new WaitForSeconds(frame2Duration);
        frame1.gameObject.SetActive(false);
        frame2.gameObject.SetActive(false);
        frame3.gameObject.SetActive(true);

		cameraCutEvent.cut = 3;
        Messenger.Dispatch(cameraCutEvent);

        frame3Shadows.gameObject.SetActive(true);
        frame3Gilbert.gameObject.SetActive(true);
        frame3Curtain.gameObject.SetActive(true);

        // DOMove works in world space, so the arm moves 10 left and 30 down from where it is now,
        // with z forced to 0.
        frame3GilbertArm.DOMove(new Vector3(frame3GilbertArm.transform.position.x - 10, frame3GilbertArm.transform.position.y - 30, 0), frame3Duration).SetEase(Ease.InSine).SetTarget(transform);
        frame3ColorBg.color = frame3ColorBackgroundNormal;
        frame3windowBg.color = Color.white;

        // Each punch lasts 0.5s and loops 10 times, so the house shakes for about 5s, longer than
        // frame3Duration.
        frame3House.DOPunchScale(new Vector3(0, -0.07f, 0), 0.5f, 5, 1).SetEase(Ease.InOutBounce).SetLoops(10).SetTarget(transform);
        frame3House.DOPunchPosition(new Vector3(0, 40, 0), 0.5f, 5, 1).SetLoops(10).SetTarget(transform);

        // Loops forever; only DOKill on the transform, at the end or on skip, stops it.
        frame3HouseArm.DORotate(new Vector3(0, 0, 9), 0.7f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine).SetTarget(transform);

        yield return new WaitForSeconds(frame3Duration);
        frame3Shadows.gameObject.SetActive(false);

        frame4.gameObject.SetActive(true);
        
		cameraCutEvent.cut = 4;
        Messenger.Dispatch(cameraCutEvent);
        frame3Gilbert.gameObject.SetActive(false);
        frame3Curtain.gameObject.SetActive(false);
        frame4Curtain.gameObject.SetActive(true);


        // Frame 4 parts are reset to their start positions every run, then tweened in with OutBack
        // overshoot.
        frame4AuntArm.anchoredPosition = new Vector2(-380, 1003);
        frame4CurtainDown.anchoredPosition = new Vector2(237, 1130);
        frame4Gilbert.anchoredPosition = new Vector2(245, 0);
        frame4CurtainRope.anchoredPosition = new Vector2(-47, 32);

        frame4CurtainDown.DOAnchorPos(new Vector2(129, 245), frame3Transition).SetEase(Ease.OutBack).SetTarget(transform);
        frame4AuntArm.DOAnchorPos(new Vector2(-317, 110), frame3Transition).SetEase(Ease.OutBack).SetTarget(transform);
        frame4CurtainRope.DOAnchorPos(new Vector2(-47, 1147), frame3Transition).SetEase(Ease.OutBack).SetTarget(transform);
        frame4Gilbert.DOAnchorPos(new Vector2(30, 0), frame3Transition).SetEase(Ease.OutBack).SetTarget(transform);

        // Frame3 stays active beneath frame4 until both are switched off, so its colour fades
        // remain visible.
        frame3ColorBg.DOColor(frame3ColorFadeToBackground, frame3Transition).SetEase(Ease.InSine).SetTarget(transform);
        frame3windowBg.DOColor(frame3ColorFadeTo, frame3Transition).SetEase(Ease.InSine).SetTarget(transform);

        yield return new WaitForSeconds(frame3Transition + frame4Duration);

        frame3.gameObject.SetActive(false);
        frame4.gameObject.SetActive(false);
        frame5.gameObject.SetActive(true);
        cameraCutEvent.cut = 5;
        Messenger.Dispatch(cameraCutEvent);


        frame5aunthand.eulerAngles = new Vector3(0, 0, 0);

        // Six yoyo loops of 0.3s after a 0.2s delay take 2.0s, matching the default frame5Duration
        // of 2.
        frame5aunthand.DOLocalRotate(new Vector3(0, 0, 6), 0.3f).SetLoops(6, LoopType.Yoyo).SetEase(Ease.InOutSine).SetDelay(0.2f).SetTarget(transform);


        yield return new WaitForSeconds(frame5Duration);



        // The flash stays on for only 0.1s at the start of frame 6.
        frame6flash.gameObject.SetActive(true);
        frame5.gameObject.SetActive(false);
        frame6.gameObject.SetActive(true);
        
		cameraCutEvent.cut = 6;
        Messenger.Dispatch(cameraCutEvent);

        // The sad face shows first and is swapped for the mouth after frame6Duration.
        frame6sadFace.gameObject.SetActive(true);
        frame6Mouth.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.1f);
        frame6flash.gameObject.SetActive(false);

        yield return new WaitForSeconds(frame6Duration);


        frame6sadFace.gameObject.SetActive(false);
        frame6Mouth.gameObject.SetActive(true);

        yield return new WaitForSeconds(frame6Transition);


        frame6.gameObject.SetActive(false);
        frame7.gameObject.SetActive(true);
        
		cameraCutEvent.cut = 7;
        Messenger.Dispatch(cameraCutEvent);

        frame7Gilbert.anchoredPosition = new Vector2(-150, -154);

        yield return new WaitForSeconds(frame7Duration);
        frame7.gameObject.SetActive(false);
        frame8.gameObject.SetActive(true);
		cameraCutEvent.cut = 8;
        Messenger.Dispatch(cameraCutEvent);

        yield return new WaitForSeconds(frame8Duration);

        frame8.gameObject.SetActive(false);
        // The background is hidden and every tagged tween is killed before the completion message
        // goes out.
        bg.gameObject.SetActive(false);
        transform.DOKill();
        
        Messenger.Dispatch(new NIntroMovieComplete());


    }

    void IntroComplete(NIntroAfterSkipComplete msg)
    {
        // Stops the running intro, kills its tweens, deactivates the object and destroys this
        // component, but not the GameObject.
        Messenger.RemoveListener<NIntroAfterSkipComplete>(IntroComplete);

        StopAllCoroutines();
        transform.DOKill();
        this.gameObject.SetActive(false);
        Destroy(this);
    }

    void OnDestroy()
    {
        // Stops any tweens still tagged with this transform when the component goes away.
        transform.DOKill();
        Messenger.RemoveListener<NLevelLoaded>(OnLevelLoaded);
    }

    public void StartIntro()
    {
        // Has effect only while the coroutine is waiting in its start-button loop.
        shouldStartIntro = true;
    }
}
