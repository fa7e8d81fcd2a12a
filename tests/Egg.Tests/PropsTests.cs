/*
 * Plays level_03 through the engine harness and checks its props: coins and egg pieces and how a
 * respawn resets them, the super secret's save flags, the trampoline and sticky pool, the grip
 * point, patrol platforms, the elevator, numbered buttons, dimension platforms, the disappearing
 * bridge, the gravity float and the sticky block. Every test starts from Ready, moves the player
 * by input or teleports him with Put, and advances time with Engine.Step or Engine.Run. It then
 * asserts positions, states, messages caught by listeners and panel text, and most tests end by
 * checking that Engine.Exceptions stayed empty. The tests share only the dataPath inherited from
 * EngineTest.
 */
using System.Collections.Generic;
using System.Linq;
using Egg.Characters;
using Egg.Characters.Player;
using Egg.Managers;
using Egg.Messages;
using Egg.Puke;
using Egg.UI;
using Egg.UI.Panels;
using SollaVik;
using Start;
using UnityEngine;
using Xunit;
using static Egg.Tests.PlayTests;

namespace Egg.Tests
{
    /// <summary>Level03's pickups, props and puzzles.</summary>
    public class PropsTests : EngineTest
    {
        /// <summary>
        /// GameObject.Find gives null for a name with no active object, so reading .transform makes
        /// such a test fail with a null reference instead of an assertion message.
        /// </summary>
        private static Transform Find(string name) { return GameObject.Find(name).transform; }

        /// <summary>Level 3, opened in the save, started from the map; the player warped in.</summary>
        private PlayerController Ready()
        {
            // Same start as the other play tests, with the level name passed in; every test in
            // this class relies on level_03's layout and coordinates.
            return PlayTests.Ready(dataPath, "level_03");
        }

        /// <summary>The player put at a place of the level, feet first.</summary>
        private static void Put(PlayerController player, Vector2 at, int frames = 3)
        {
            // Setting the transform teleports the player. The steps that follow let physics and
            // triggers see the new place before the caller asserts. Callers pass 1 or 2 frames
            // when the first reaction matters, such as the trampoline's start state.
            player.transform.position = at;
            Engine.Step(frames);
        }

        private static void AssertAt(Vector2 expected, Transform t, float tolerance = 0.05f)
        {
            // A plain distance check, so the tolerance is a radius; the message gives the object's
            // actual position to show how far off it was.
            Assert.True(Vector2.Distance(expected, t.position) <= tolerance, t.name + " at " + t.position + ", not " + expected);
        }

        [Fact]
        public void CoinsAndEggPiecesAreCountedInTheGameAndPausePanelsAndGoWithARespawn()
        {
            // Tap(true) starts the run toward the pit, and the checks happen 2 units short of the
            // pit, after one coin and the first two golden egg pieces.
            PlayerController player = Ready();
            Tap(true);
            RunTo(player, LevelScenes.PitFrom - 2f);
            Engine.Run(0.2f);
            Assert.Equal("1", Game.coinCounterLabel.text);
            Assert.Equal(new[] { true, true, false }, Game.goldenEggs.Select(e => e.isFull));

            // Escape is pressed and released with a step between, so the key stays down for one
            // whole frame; the extra second lets the pause panel open before its labels are read.
            Engine.Key(KeyCode.Escape, true);
            Engine.Step();
            Engine.Key(KeyCode.Escape, false);
            Engine.Run(1f);
            Assert.Equal("1", Pause.txtCoins.text);
            Assert.Equal(new[] { true, true, false }, Pause.eggs.Select(e => e.isFull));
            Engine.Click(Pause.btnContinue.gameObject);
            // On into the pit, and back at the checkpoint.
            Engine.Run(6.5f);
            // The precision argument rounds both values to 2 decimals, so the player must be
            // within about 0.005 of the checkpoint.
            Assert.Equal(0f, Vector3.Distance(LevelScenes.CheckpointAt, player.transform.position), 2);
            Assert.Equal("0", Game.coinCounterLabel.text);
            Assert.DoesNotContain(Game.goldenEggs, e => e.isFull);
            // The first egg piece, taken before the death, is active again, which shows a respawn
            // restores pickups and not only the counters.
            Assert.True(GameObject.Find("Golden Egg 0").activeSelf);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheSuperSecretMarksTheLevelsSecretInTheSaveAndItsLetterIsHiddenOnAScorePanelWithoutIt()
        {
            // The first part plays the default level to its goal without the secret, so the score
            // panel must hide the balloon letter.
            PlayToTheGoal(PlayTests.Ready(dataPath));
            Engine.Run(6f);
            Assert.False(UIController.instance.GetPanel<ScorePanel>().secret.lblBalloonLetter.gameObject.activeInHierarchy);

            Ready();
            GameObject secret = GameObject.Find("SuperSecret");
            // The flag is read before and after, so it has to be the super secret that sets it,
            // not loading the level.
            Assert.False(ProgressTests.SavedLevel("level_03")["hasFoundSecret"].AsBool);
            Tap(false);
            Engine.Run(1f);
            Assert.False(secret.activeSelf);
            Assert.True(ProgressTests.SavedLevel("level_03")["hasFoundSecret"].AsBool);
            Assert.Contains("level_03", ProgressTests.Saved["stats"]["secretFoundLevels"].ToString());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheTrampolineLaunchesThePlayerIntoTheStickyPoolWhoseBounceTriggerBouncesHimOut()
        {
            PlayerController player = Ready();
            // Each bounce trigger message heard is added to this list; the loop below stops on the
            // first one.
            var bounces = Heard<CTriggerPlayerPoolBounce>();
            Tap(true);
            // Teleported onto the trampoline, with only 2 frames so the launch state can be seen
            // before it passes.
            Put(player, new Vector2(43f, 0f), 2);
            Assert.Equal(CharacterStates.GilbertBounceStart, player.currentState);
            float top = 0f, fall = 0f;
            // fall keeps the vertical speed from the frame before the step that produced the
            // bounce, which is the speed the pool reflects; top is the highest point of the
            // flight.
            for (int i = 0; i < 120 && bounces.Count == 0; i++) { fall = player.velocity.y; Engine.Step(); top = Mathf.Max(top, player.transform.position.y); }
            // Launched from its launch point (0.5 up) to the height it is set to (5), and down into the pool.
            Assert.InRange(top, 5f, 5.5f);
            Assert.Single(bounces);
            // Half full: the bounce keeps 0.95 of the fall's speed times the fill (less a frame's gravity).
            Assert.InRange(player.velocity.y, -fall * 0.95f * 0.5f - 1f, -fall * 0.95f * 0.5f);
            Assert.Equal(CharacterStates.GilbertBounceStart, player.currentState);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AGripPointCatchesThePlayerWhoLeapsOnOrTurnsBack()
        {
            PlayerController player = Ready();
            Tap(true);
            // hang is where the player's transform settles while hanging, 0.8 right of and 1.45
            // below the grip point; he is put 1.4 below the grip so he can catch it.
            Vector2 grip = Find("GripPos").position, hang = grip + new Vector2(0.8f, -1.45f);
            Put(player, grip + new Vector2(0f, -1.4f));
            Engine.Run(0.5f);
            Assert.Equal(CharacterStates.GilbertArmHangStart, player.currentState);
            AssertAt(hang, player.transform);

            // A tap while hanging jumps off at once. Within 0.2 seconds he must be more than a
            // unit right of and above the hang point.
            Tap(true);
            Assert.Equal(CharacterStates.GilbertArmHangJump, player.currentState);
            Engine.Run(0.2f);
            Assert.True(player.transform.position.x > hang.x + 1f && player.transform.position.y > hang.y + 1f);

            Put(player, grip + new Vector2(0f, -1.4f));
            Engine.Run(0.5f);
            AssertAt(hang, player.transform);
            // Tapping the other side lets go and turns him: the walk direction goes to -1 and he
            // moves over a unit left of the grip.
            Tap(false);
            Assert.Equal(-1, player.WalkDirection);
            Engine.Run(0.2f);
            Assert.True(player.transform.position.x < grip.x - 1f);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void PatrolPlatformsLoopPingPongOrRunOnceAsSet()
        {
            PlayerController player = Ready();
            Transform loop = Find("Loop Platform"), pingPong = Find("Moving Platform"), once = Find("Oneshot Platform");
            // Both started with the level; set them back to their first points.
            loop.GetComponent<Patroller>().Respawn();
            pingPong.GetComponent<Patroller>().Respawn();
            Engine.Run(1f);
            // After one second both have reached their next points: the loop at (64, 3) and the
            // ping-pong at (71, 2.5).
            AssertAt(new Vector2(64f, 3f), loop);
            AssertAt(new Vector2(71f, 2.5f), pingPong);
            Engine.Run(1f);
            // The loop goes on from its last point to its first; the other turns back.
            Assert.True(loop.position.x < 62f && loop.position.y > 3.5f, "loop at " + loop.position);
            AssertAt(new Vector2(67f, 2.5f), pingPong);
            Engine.Run(0.8f);
            AssertAt(new Vector2(60f, 3f), loop);
            // The oneshot platform has not moved in 2.8 seconds, so it waits for the player.
            AssertAt(new Vector2(75f, 2.5f), once);

            int completed = 0;
            // The listener is added only now, so the count covers just the run the player starts.
            once.GetComponent<Patroller>().OnOneshotComplete.AddListener(() => completed++);
            // Standing under the oneshot platform starts it; in 2 seconds it goes 4 units right
            // and fires OnOneshotComplete once.
            Put(player, new Vector2(75f, 0f));
            Engine.Run(2f);
            AssertAt(new Vector2(79f, 2.5f), once);
            Assert.Equal(1, completed);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AMovingPlatformCarriesThePlayerStandingOnIt()
        {
            PlayerController player = Ready();
            Transform platform = Find("Moving Platform");
            // 0.5 right of the platform's origin and 0.01 above it, with a single frame so the
            // check starts before any drift.
            Put(player, platform.position + new Vector3(0.5f, 0.01f), 1);
            for (int i = 0; i < 150; i++)
            {
                Engine.Step();
                // The precision argument rounds to one decimal, so each of the 150 frames allows
                // about 0.05 of horizontal lag behind the platform.
                Assert.Equal(platform.position.x + 0.5f, player.transform.position.x, 1);
            }
            Assert.Equal(platform.position.y, player.transform.position.y, 1);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AnElevatorCalledRisesToItsStopAndReportsItsMovement()
        {
            PlayerController player = Ready();
            Transform elevator = Find("Elevator");
            var moving = new List<string>();
            // Each AElevatorMovement message becomes a line such as "Elevator moving", so both
            // order and count can be compared.
            Messenger.AddListener<AElevatorMovement>(m => moving.Add(m.target.name + (m.moving ? " moving" : " stopped")));
            Engine.Run(0.5f);
            // With nobody at the call point the elevator sends no message.
            Assert.Empty(moving);

            Put(player, Find("Elevator Call").position);
            Engine.Run(0.5f);
            Assert.Equal(new[] { "Elevator moving" }, moving);
            Engine.Run(1f);
            // The 1.5 seconds after the call cover the whole ride: one start, one stop, and it
            // ends at (86, 6).
            Assert.Equal(new[] { "Elevator moving", "Elevator stopped" }, moving);
            AssertAt(new Vector2(86f, 6f), elevator);
        }

        [Fact]
        public void NumberedButtonsOpenTheDoorOnlyWhenPressedInOrder()
        {
            PlayerController player = Ready();
            GameObject door = GameObject.Find("Button Door");
            // Each press teleports the player onto that button and runs Put's default 3 frames.
            void Press(int n) => Put(player, Find("Button " + n).position);

            // 2, 1, 3 is out of order, so the door stays. The extra press of 2 afterwards also
            // leaves button 1 inactive, so the sequence has gone back to its start.
            Press(2);
            Press(1);
            Press(3);
            Assert.True(door.activeSelf);
            Press(2);
            Assert.True(door.activeSelf);
            Assert.False(Find("Button 1").GetComponent<NumberedButton>().activated);

            // Only 1, 2, 3 in order deactivates the door.
            Press(1);
            Press(2);
            Press(3);
            Assert.False(door.activeSelf);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void NearingTheDimensionGroupSwitchesItsPlatformsInTurnAndStartsTheGroup()
        {
            PlayerController player = Ready();
            var updates = new List<string>();
            // Last() takes the final character of the name, such as '0' from "Dimension Platform
            // 0", and char plus string gives "0+" or "0-".
            Messenger.AddListener<ADimensionPlatformUpdate>(m => updates.Add(m.target.name.Last() + (m.status ? "+" : "-")));
            Transform groupPlatform = Find("Group Platform");
            Engine.Run(1f);
            // Before the player comes near, no platform switches and the group platform stays at
            // (108, 4.5).
            Assert.Empty(updates);
            AssertAt(new Vector2(108f, 4.5f), groupPlatform);

            // Put for one frame at x = 99 is near enough to start the sequence: platform 0 shows
            // and the group platform has moved past 109.
            Put(player, new Vector2(99f, 0f), 1);
            Engine.Run(0.5f);
            Assert.True(GameObject.Find("Dimension Platform 0").activeSelf);
            Assert.True(groupPlatform.position.x > 109f);

            // Each shows for a second, and for half a second with the next; after the last a second with none.
            Engine.Run(3.9f);
            // After the last platform hides, platform 0 shows again, so the cycle repeats.
            Assert.Equal(new[] { "0+", "1+", "0-", "2+", "1-", "2-", "0+" }, updates);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void APlayerTriggerSetsTheBridgeDisappearingBitByBit()
        {
            PlayerController player = Ready();
            Transform bridge = Find("Disappearing Bridge");
            Engine.Run(1f);
            // GetComponentsInChildren skips inactive objects by default, so this counts only the
            // bridge pieces that are still solid.
            Assert.Equal(4, bridge.GetComponentsInChildren<BoxCollider2D>().Length);

            Put(player, Find("Bridge Trigger").position);
            Engine.Run(0.35f);
            // One of the four pieces is gone 0.35 seconds after the trigger, and all are gone a
            // second later.
            Assert.Equal(3, bridge.GetComponentsInChildren<BoxCollider2D>().Length);
            Engine.Run(1f);
            Assert.Empty(bridge.GetComponentsInChildren<BoxCollider2D>());
        }

        [Fact]
        public void AGravityFloatLiftsItsTargetWhileThePlayerStandsOnTheSwitchAndTheFloatTriggerOpensTheGateAtTheTop()
        {
            PlayerController player = Ready();
            Transform lift = Find("Float Lift");
            GameObject gate = GameObject.Find("Float Gate");
            // On the switch, short of the gate.
            Put(player, new Vector2(123.5f, 0f));
            Engine.Run(0.5f);
            Assert.True(lift.position.y > 2.6f && lift.position.y < 6f);
            Assert.True(gate.activeSelf);
            Engine.Run(1.5f);
            // At the top, (129.5, 6.5), the float trigger has removed the gate.
            AssertAt(new Vector2(129.5f, 6.5f), lift);
            Assert.False(gate.activeSelf);

            // Moving the player off the switch shuts the gate again within 0.3 seconds, and the
            // lift sinks back to its low point, 2.5, within 3 seconds.
            Put(player, new Vector2(110f, 0f));
            Engine.Run(0.3f);
            Assert.True(gate.activeSelf);
            Engine.Run(3f);
            AssertAt(new Vector2(129.5f, 2.5f), lift);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheTallBlockSinksWhileAStickyPlayerHoldsItSoHeComesOverItAndRisesWhenHeLetsGo()
        {
            PlayerController player = Ready();
            Transform block = Find("Sticky Block");
            Vector2 start = block.position;
            // From past the gate up onto the sticky egg's perch, and on to the block.
            Put(player, new Vector2(129f, 0f));
            Tap(true);
            RunTo(player, 132.3f);
            Tap(true, 0.3f);
            for (int i = 0; i < 300 && player.currentState != CharacterStates.GilbertWallIdle; i++) Engine.Step();
            Assert.Equal(PukeType.Sticky, player.currentPukeType);

            Vector2 right = new Vector2(960f, 360f);
            // The finger held on the right keeps him holding the block while the heights are
            // recorded each frame.
            Engine.Touch(0, right, true);
            var heights = new List<float>();
            for (int i = 0; i < 90; i++) { Engine.Step(); heights.Add(block.position.y); }
            // It sinks at an even pace, a second for its height, past his feet on the ground.
            Assert.InRange(heights[heights.FindIndex(y => y < start.y) + 29], start.y - 3.2f, start.y - 2.8f);
            Assert.True(heights.Min() < start.y - 5.8f);
            // It rises back once he no longer holds it, and he runs on past it.
            Engine.Run(1.5f);
            AssertAt(start, block);
            Assert.True(player.transform.position.x > start.x + 1f);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
