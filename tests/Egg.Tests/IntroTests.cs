/*
 * Plays the tutorial's opening through the engine harness and checks what the player sees and can
 * do at each point. Covered are the story waiting on its Start button, the camera cuts and their
 * sounds, the Skip button, and Gilbert leaving the egg while the giant chicken waits for his first
 * tap. The input tutorial's arrows and the sticky tutorial's pause are checked as well. Cut
 * messages and other notifications are collected by listeners that are added before the game
 * boots. The outro chicken is built on its own from an event and a position, then stepped frame by
 * frame.
 */
using System.Collections.Generic;
using System.Linq;
using Egg.CameraSystem;
using Egg.Characters.Player;
using Egg.Controllers;
using Egg.Managers;
using Egg.Messages;
using Egg.Player;
using Egg.UI;
using Egg.UI.Panels;
using Egg.UI.Panels.Tutorial;
using SollaVik;
using Start;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace Egg.Tests
{
    /// <summary>The tutorial's story and in-level intro, the input and sticky tutorials, the aunt's outro chicken.</summary>
    public class IntroTests : EngineTest
    {
        /// <summary>A first start: the tutorial loads and its story waits on the Start button.</summary>
        private static IntroMovieController FirstStart()
        {
            // With nothing saved, a boot loads the tutorial; 4 s takes it past the logo to the
            // story.
            Scenes.Boot();
            Engine.Run(4f);
            return Object.FindObjectOfType<IntroMovieController>();
        }

        private static List<int> Cuts()
        {
            var cuts = new List<int>();
            // The listener stays for the whole test, so cuts from both the story and the in-level
            // intro are gathered in order.
            Messenger.AddListener<AIntroCameraCut>(m => cuts.Add(m.cut));
            return cuts;
        }

        [Fact]
        public void AFirstStartWaitsOnTheStartButtonThenPlaysTheStoryCutByCutWithItsSounds()
        {
            List<int> cuts = Cuts();
            var firstPart = PlayTests.Heard<AIntroFirstPart>();
            var complete = PlayTests.Heard<NIntroMovieComplete>();
            IntroMovieController movie = FirstStart();
            Assert.Equal("tutorial", LoadManager.currentLevel.levelID);
            Assert.True(movie.startButton.gameObject.activeInHierarchy);
            // Two more seconds without a click must not start the first part.
            Engine.Run(2f);
            Assert.Empty(firstPart);

            Engine.Click(movie.startButton.gameObject);
            Engine.Run(1f);
            Assert.Single(firstPart);
            Assert.True(UIController.instance.GetPanel<FramePanel>().gameObject.activeSelf);
            // 9.5 s after the click, the story has gone through cut 8 and ended.
            Engine.Run(9.5f);
            // The in-level intro goes on with cut 9.
            Assert.Equal(Enumerable.Range(1, 8), cuts.Take(8));
            // Each cut's sound event is named by its number, P01 to P08, and must still be
            // playing.
            Assert.All(cuts.Take(8), cut => Assert.True(Fabric.EventManager.Instance.IsPlaying("SFX/Cinematic/Intro/P0" + cut)));
            Assert.Single(complete);
            Assert.False(movie.bg.gameObject.activeSelf);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheTutorialDropsGilbertIntoTheEggAndHisFirstRightTapStartsTheChickensChase()
        {
            PlayerController player = PlayTests.StartLevel(dataPath, "tutorial");
            var movie = Object.FindObjectOfType<IntroMovieController>();
            var intro = Object.FindObjectOfType<IntroController>();
            Engine.Run(1f);
            // Played before: the story runs without the Start button.
            Assert.False(movie.startButton.gameObject.activeSelf);
            // The camera does not follow during the intro; it turns on only once the chase starts.
            Assert.False(CameraController.Instance.enabled);
            // At 12 s the egg top is shown and input is still off.
            Engine.Run(11f);
            Assert.True(intro.EggTop.activeSelf);
            Assert.False(PlayerInputController.instance.isAcceptingInput);

            // At 21 s the egg has split: both egg halves are hidden, the splat is shown, and the
            // chicken's legs are in view.
            Engine.Run(9f);
            Assert.False(intro.EggTop.activeSelf);
            Assert.False(intro.EggSide.activeSelf);
            Assert.True(intro.SplatSide.activeSelf);
            Assert.True(intro.megaChicken.leftLeg.gameObject.activeInHierarchy);
            // At 24.5 s Gilbert has left the egg along exitEggSpline and stands at its end, within
            // two decimals, with input on.
            Engine.Run(3.5f);
            Assert.False(intro.ManualGilbert.gameObject.activeSelf);
            Assert.Equal(intro.exitEggSpline.GetPositionOnSpline(1f).x, player.transform.position.x, 2);
            Assert.True(PlayerInputController.instance.isAcceptingInput);
            InputTutorialPanel tutorial = UIController.instance.GetPanel<InputTutorialPanel>();
            Assert.True(tutorial.gameObject.activeSelf);
            Assert.False(tutorial.arrowLeft.gameObject.activeSelf);
            // The chicken and camera wait: a second with no tap moves neither.
            float chickenX = intro.megaChicken.transform.position.x;
            Engine.Run(1f);
            Assert.False(CameraController.Instance.enabled);
            Assert.Equal(chickenX, intro.megaChicken.transform.position.x);

            // The first right tap starts the chase. Within 2 s the camera is on, Gilbert is past
            // x=5 and the chicken is more than 8 units on.
            PlayTests.Tap(true);
            Engine.Run(2f);
            Assert.True(CameraController.Instance.enabled);
            Assert.True(player.transform.position.x > 5f);
            Assert.True(intro.megaChicken.transform.position.x > chickenX + 8f);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheSkipButtonJumpsFromTheStoryToTheChase()
        {
            List<int> cuts = Cuts();
            var skipped = PlayTests.Heard<NIntroAfterSkipComplete>();
            IntroMovieController movie = FirstStart();
            Engine.Click(movie.startButton.gameObject);
            Engine.Run(3f);
            FramePanel frame = UIController.instance.GetPanel<FramePanel>();

            // Skip is clicked 3 s into the story, partway through the cuts.
            Engine.Click(frame.btnSkip.gameObject);
            Engine.Run(1f);
            Assert.Single(skipped);
            Assert.False(movie.gameObject.activeInHierarchy);
            int cutCount = cuts.Count;
            // No cut, not even the in-level intro's, follows a skip in the next 3.5 s.
            Engine.Run(3.5f);
            Assert.Equal(cutCount, cuts.Count);
            Assert.False(frame.gameObject.activeSelf);
            Assert.True(PlayerInputController.instance.isAcceptingInput);

            PlayerController player = PlayerController.instance;
            PlayTests.Tap(true);
            Engine.Run(0.5f);
            // Half a second after a right tap, Gilbert is past x=2.
            Assert.True(player.transform.position.x > 2f);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void OnLaterLevelsTheInputTutorialPointsTheWayAndHidesOnceBothSidesWereTappedEnough()
        {
            PlayTests.Ready(dataPath);
            InputTutorialPanel panel = UIController.instance.GetPanel<InputTutorialPanel>();
            Assert.True(panel.gameObject.activeSelf);

            // Three left and two right taps, ending on the left.
            foreach (bool right in new[] { false, true, false, true, false }) PlayTests.Tap(right);
            Engine.Run(0.5f);
            // The side tapped last jumps on its next tap (arrow up); the other turns (arrow outwards).
            Assert.Equal(TutorialArrow.ButtonState.Jump, panel.arrowLeft.State);
            Assert.Equal(TutorialArrow.ButtonState.Turn, panel.arrowRight.State);
            // The left arrow points up at 0°, and the right one points outwards at 270°.
            Assert.Equal(0f, Mathf.DeltaAngle(panel.arrowLeft.arrow.rectTransform.localEulerAngles.z, 0f), 1);
            Assert.Equal(0f, Mathf.DeltaAngle(panel.arrowRight.arrow.rectTransform.localEulerAngles.z, 270f), 1);

            // After 15 s it still waits: presses and releases count, and the right side has 4 of 5.
            Engine.Run(15f);
            Assert.True(panel.gameObject.activeSelf);
            // Left has 6 presses and releases from 3 taps. This tap takes right from 4 to 6, past
            // the 5 each side needs, and the panel hides within a second.
            PlayTests.Tap(true);
            Engine.Run(1f);
            Assert.False(panel.gameObject.activeSelf);
        }

        /// <summary>Nothing in the game shows it (no caller, no message; a level cannot reach the UI scene's panels): this is what it does when shown.</summary>
        [Fact]
        public void TheStickyTutorialStopsTimeUntilItIsClosed()
        {
            // Pause messages are collected only after the level is ready, so the list holds just
            // the sticky panel's pause and unpause: true, then false.
            PlayerController player = PlayTests.Ready(dataPath);
            var pauses = new List<bool>();
            Messenger.AddListener<APauseUnpause>(m => pauses.Add(m.paused));
            // A tap gets play going before the panel is shown.
            PlayTests.Tap(true);
            StickyTutorialPanel sticky = UIController.instance.GetPanel<StickyTutorialPanel>();

            UIController.instance.Show<StickyTutorialPanel>();
            Engine.Run(1f);
            PlayTests.PausedUntilClosed(player, sticky.gameObject, sticky.btnClose.gameObject);
            Assert.Equal(new[] { true, false }, pauses);
        }

        [Fact]
        public void TheOutroChickenShowsWhenTheOutroStartsAndKeepsStackingNewParts()
        {
            var outroStarts = new UnityEvent();
            OutroChicken chicken = null;
            // Engine.Build makes the chicken in the harness scene; outroStarts is the event that
            // shows it.
            Engine.Build(() => chicken = IntroLevel.OutroChicken(outroStarts, Vector2.zero));
            Engine.Run(0.5f);
            // Until the event fires, the chicken stays hidden.
            Assert.False(chicken.gameObject.activeSelf);

            outroStarts.Invoke();
            var bottoms = new HashSet<OutroChickenPart>();
            var tops = new HashSet<OutroChickenPart>();
            bool headOnTop = true;
            // Over 180 steps each slot must switch part at least once, and the head must sit on
            // the top's connect point at every step.
            for (int i = 0; i < 180; i++)
            {
                Engine.Step();
                bottoms.Add(chicken.Bottom);
                tops.Add(chicken.Top);
                headOnTop &= chicken.head.position == chicken.Top.connectPoint.position;
            }
            // Exactly two parts of each kind took turns, and only the current one is active.
            Assert.Equal(2, bottoms.Count);
            Assert.Equal(2, tops.Count);
            Assert.Equal(new[] { chicken.Bottom }, chicken.Bottoms.Where(b => b.gameObject.activeSelf));
            Assert.Equal(new[] { chicken.Top }, chicken.Tops.Where(t => t.gameObject.activeSelf));
            // The top is stacked on the bottom's connect point.
            Assert.Equal(chicken.Bottom.connectPoint.position, chicken.Top.transform.position);
            Assert.True(headOnTop);

            // With one part of each, that part stays shown.
            chicken.Bottoms = new[] { chicken.Bottom };
            chicken.Tops = new[] { chicken.Top };
            Engine.Run(3f);
            Assert.True(chicken.Bottom.gameObject.activeSelf);
            Assert.True(chicken.Top.gameObject.activeSelf);
        }
    }
}
