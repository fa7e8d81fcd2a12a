using Egg.Controllers;
using UnityEngine;
using UnityEngine.Events;

namespace Start
{
    /// <summary>
    /// The tutorial level's intro, added to the shared level layout: the story frames on their own
    /// canvas (IntroMovieController with its Start button), then the fall into the huge egg, the
    /// jump out of it along a spline and the mega chicken's chase (IntroController).
    /// </summary>
    public static class IntroLevel
    {
        private static readonly Vector2 EggAt = new Vector2(-2f, 1f), ChickenAt = new Vector2(-25f, 0f);

        public static void Build()
        {
            Movie();
            Intro();
        }

        private static void Movie()
        {
            var canvas = Make.Object("Intro Movie", null, true);
            canvas.AddComponent<Canvas>();
            var movie = Make.Wire(Make.Ui<IntroMovieController>("IntroMovieController", canvas.transform, 640, 360, 1280, 720), 1);
            movie.frame8.gameObject.SetActive(false);
            Make.Ui<IntroBalloons>("Balloon", movie.frame8.transform, 0, 400);
        }

        private static void Intro()
        {
            IntroController intro = Make.Wire(Make.Add<IntroController>("IntroController"));
            intro.HugeEgg.transform.position = EggAt;
            intro.FallingGilbert.transform.position = EggAt + new Vector2(0f, 20f);
            intro.ManualGilbert.transform.position = EggAt;
            intro.GilbertPukePoint.transform.SetParent(intro.ManualGilbert.transform, false);
            intro.ManualPuke.AddComponent<ParticleSystem>();
            foreach (GameObject hidden in new[] { intro.SplatTop, intro.SplatSide, intro.legSplashLeft, intro.legSplashRight }) hidden.SetActive(false);

            // Out of the egg's top and down onto the ground in front of it.
            intro.exitEggSpline.transform.position = EggAt;
            intro.exitEggSpline.AddSplineNode();
            intro.exitEggSpline.AddSplineNode().transform.position = EggAt + new Vector2(1f, 2f);
            intro.exitEggSpline.AddSplineNode().transform.position = EggAt + new Vector2(2f, 0f);

            // The intro's clips replace the player's: no warp-in while the cutscene holds the player.
            intro.introController = new AnimatorOverrideController();
            intro.introController["Warp_in"] = new AnimationClip { name = "IntroJump_land", length = 1f };
            intro.standardController = new AnimatorOverrideController();

            // Each stride of a leg shakes the camera.
            IntroMegaChicken chicken = intro.megaChicken;
            chicken.transform.position = ChickenAt;
            foreach (Animator leg in new[] { chicken.leftLeg, chicken.rightLeg })
            {
                leg.gameObject.AddComponent<IntroChickenListener>();
                leg.AddState("Idle", 1f, true);
                leg.AddState("Enter", 0.5f, false, "Idle");
                leg.AddState("Run", 0.6f, true);
                leg.AddEvent("Run", 0.3f, "ChickenLegEvent", 0);
            }
            foreach (string state in new[] { "AttackHover", "Attack", "Unstuck" }) chicken.head.AddState(state, 1f, state == "AttackHover");
        }

        /// <summary>
        /// The chicken of the aunt's outro, hidden until the event given (the aunt's death) shows
        /// it: its clip then keeps drawing a new bottom and top and stacks the head on them.
        /// </summary>
        public static OutroChicken OutroChicken(UnityEvent outroStarts, Vector2 at)
        {
            OutroChicken chicken = Make.Add<OutroChicken>("OutroChicken");
            chicken.transform.position = at;
            chicken.head = Make.Object("Head", chicken.transform).transform;
            chicken.Bottoms = new[] { Part(chicken, "Bottom 1", 1f), Part(chicken, "Bottom 2", 1.5f) };
            chicken.Tops = new[] { Part(chicken, "Top 1", 1f), Part(chicken, "Top 2", 2f) };
            chicken.Bottom = chicken.Bottoms[0];
            chicken.Top = chicken.Tops[0];
            chicken.Bottoms[1].gameObject.SetActive(false);
            chicken.Tops[1].gameObject.SetActive(false);

            Animator animator = chicken.gameObject.AddComponent<Animator>();
            animator.AddState("Outro", 1f, true);
            for (int i = 0; i < 4; i++) animator.AddEvent("Outro", i * 0.25f, "Randomize");
            chicken.gameObject.SetActive(false);
            outroStarts.AddPersistentListener(chicken.gameObject, "SetActive", true);
            return chicken;
        }

        private static OutroChickenPart Part(OutroChicken chicken, string name, float height)
        {
            OutroChickenPart part = Make.Add<OutroChickenPart>(name, chicken.transform);
            part.connectPoint = Make.Object("Connect", part.transform).transform;
            part.connectPoint.localPosition = new Vector3(0f, height, 0f);
            return part;
        }
    }
}
