/*
 * Checks puke on the default level through the harness: stains on the wall and ground, footstep
 * sounds, the sticky egg's holds on wall and ceiling, the puke a checkpoint gives back, the pit
 * pool and the puke bucket. Tests drive the player with Tap, RunTo and held touches at the Right
 * and Left screen points, and listen for messages with Messenger listeners or Heard. Stains and
 * Pool look up the scene each time they are called, so a test calls Stains again after anything
 * that can add or remove puke.
 */
using System.Collections.Generic;
using System.Linq;
using Egg.Characters;
using Egg.Characters.Player;
using Egg.Managers;
using Egg.Messages;
using Egg.Puke;
using Egg.UI.Game;
using Egg.World;
using Puke;
using SollaVik;
using Start;
using UnityEngine;
using Xunit;
using static Egg.Tests.PlayTests;

namespace Egg.Tests
{
    public class PukeTests : EngineTest
    {
        /// <summary>
        /// Two screen points at the same height, one further right than the other; a touch held at
        /// one of them is the held finger.
        /// </summary>
        private static readonly Vector2 Right = new Vector2(960f, 360f), Left = new Vector2(320f, 360f);

        /// <summary>
        /// A fresh look-up of the WorldPuke children under the first WorldPukeParent, taken when
        /// called.
        /// </summary>
        private static WorldPuke[] Stains() { return Object.FindObjectOfType<WorldPukeParent>().GetComponentsInChildren<WorldPuke>(); }
        private static DynamicPukePool Pool() { return Object.FindObjectOfType<DynamicPukePool>(); }

        /// <summary>Runs left to the wall and jumps up along it, the finger held while the player rises.</summary>
        private static void JumpAtTheWall()
        {
            // The first tap turns the player toward the wall; the held 0.5 second tap jumps him at
            // it and keeps the finger down while he rises, and 2 seconds let him land.
            Tap(false);
            Engine.Run(0.8f);
            Tap(false, 0.5f);
            Engine.Run(2f);
        }

        [Fact]
        public void JumpingPukesStainsTheWallAndGroundAndClearingTheWorldPukeTakesThemAway()
        {
            PlayerController player = Ready(dataPath);
            var puking = new List<bool>();
            Messenger.AddListener<NTogglePlayerPuke>(m => puking.Add(m.isStarting));
            JumpAtTheWall();
            Tap(true);
            Engine.Run(0.5f);
            // Two starts and two stops: one puke for the wall jump and one for the jump made with
            // Tap(true).
            Assert.Equal(new[] { true, false, true, false }, puking);
            WorldPuke[] stains = Stains();
            // The x position is compared exactly, so wall stains must sit exactly at
            // LevelScenes.WallAt; ground stains likewise sit at exactly y = 0.
            Assert.Contains(stains, s => s.transform.position.x == LevelScenes.WallAt && s.transform.position.y > 1f);
            Assert.Contains(stains, s => s.transform.position.y == 0f);
            Assert.All(stains, s => Assert.Equal(PukeType.Normal, s.pukeType));
            Messenger.Dispatch(new CClearedWorldPuke());
            // One step is enough for the CClearedWorldPuke message to remove every stain.
            Engine.Step();
            Assert.Empty(Stains());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void FootstepsStopInTheAirAndAfterALandingAndATurnGoOnWithTheSoundOfThePukeOnTheGround()
        {
            PlayerController player = Ready(dataPath);
            var steps = new List<PukeType>();
            Messenger.AddListener<AFootstep>(m => steps.Add(m.groundPuke));
            Tap(true);
            RunTo(player, 5.3f);
            // Footsteps from the run are dropped, so the list holds only what happens from the
            // jump on.
            steps.Clear();
            Tap(true);
            // Up to 60 frames for the jump to end; no footstep may play while he is in the air.
            for (int i = 0; i < 60 && player.currentState != CharacterStates.GilbertJumpEnd; i++) Engine.Step();
            Assert.Empty(steps);
            Engine.Run(0.3f);
            // A landing gives exactly one footstep, on clean ground.
            Assert.Equal(new[] { PukeType.None }, steps);

            // Back over the stains of the jump's puke.
            Tap(false);
            steps.Clear();
            Engine.Run(1.5f);
            Assert.Contains(PukeType.Normal, steps);
            // Right after turning, the first step is still on clean ground; later steps cross the
            // stains from the jump and sound as Normal.
            Assert.Equal(PukeType.None, steps[0]);
            // The Fabric sound event for a Normal footstep is still playing on the player's
            // object.
            Assert.True(Fabric.EventManager.Instance.IsPlaying("SFX/Characters/Gilbert/Footstep/Normal", player.gameObject));
        }

        [Fact]
        public void TheStickyEggsPukeHoldsThePlayerOnTheWallAndUnderTheLedgeAndRestainsTheWall()
        {
            PlayerController player = Ready(dataPath);
            JumpAtTheWall();
            Assert.All(Stains(), s => Assert.Equal(PukeType.Normal, s.pukeType));
            // Counts the normal stains on the wall before the sticky puke, to see later that the
            // sticky puke replaced some of them.
            int normalOnTheWall = Stains().Count(s => s.transform.position.x == LevelScenes.WallAt);
            var hair = new List<CharacterStates>();
            // This listener is tied to the player's object and records his animation state
            // triggers, including the hair change on picking up the sticky egg.
            Messenger.AddListener<NAnimationStateTrigger>(m => hair.Add(m.state), player.gameObject);
            // Off the wall, and up from the start onto the sticky egg's perch.
            Tap(true);
            RunTo(player, 0f);
            Tap(true, 0.3f);
            for (int i = 0; i < 300 && player.currentPukeType != PukeType.Sticky; i++) Engine.Step();
            Assert.Contains(CharacterStates.GilbertHairSticky, hair);

            // Back to the wall and up it, the finger held.
            for (int i = 0; i < 120 && !player.controller.collisions.below; i++) Engine.Step();
            Tap(false);
            for (int i = 0; i < 300 && player.transform.position.x > 0f; i++) Engine.Step();
            Engine.Touch(0, Left, true);
            Engine.Run(1f);
            Assert.Equal(CharacterStates.GilbertStickyWallStart, player.currentState);
            float y = player.transform.position.y;
            Engine.Run(1f);
            // The height is the same a second later, so the sticky puke holds him still on the
            // wall.
            Assert.Equal(y, player.transform.position.y);
            WorldPuke[] stains = Stains();
            var parent = Object.FindObjectOfType<WorldPukeParent>();
            // Every stain maps to its own grid cell, so the sticky puke replaced normal stains
            // instead of stacking more in the same cells.
            Assert.Equal(stains.Length, stains.Select(s => parent.GetLoockupPosition(s.transform.position, WorldPukeController.pukeGridSize)).Distinct().Count());
            WorldPuke[] wall = stains.Where(s => s.transform.position.x == LevelScenes.WallAt).ToArray();
            Assert.True(wall.Count(s => s.pukeType == PukeType.Normal) < normalOnTheWall && wall.Any(s => s.pukeType == PukeType.Sticky));
            // The sticky stains also draw with the sticky material.
            Assert.All(stains.Where(s => s.pukeType == PukeType.Sticky), s => Assert.Equal("Sticky puke", s.GetComponent<SpriteRenderer>().sharedMaterial.name));

            // Down, over the pit and up under the ledge.
            Engine.Touch(0, Left, false);
            Engine.Run(1.5f);
            Tap(true);
            RunTo(player, 10.5f);
            Tap(true, 0.3f);
            RunTo(player, PukeLevel.LedgeFrom.x + 1f);
            Engine.Touch(0, Right, true);
            Engine.Run(0.6f);
            Assert.Equal(CharacterStates.GilbertStickyRoofStart, player.currentState);
            y = player.transform.position.y;
            Engine.Run(1f);
            Assert.Equal(y, player.transform.position.y);
            // Hanging under the ledge, his transform is 1.5 below LedgeFrom, within the
            // one-decimal rounding.
            Assert.Equal(PukeLevel.LedgeFrom.y - 1.5f, y, 1);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheCheckpointGivesBackThePukeThePlayerHadThere()
        {
            PlayerController player = Ready(dataPath, "level_02");
            // Fire from the egg behind the start, past the burnt enemy and the checkpoint, rainbow
            // from the egg past the pit, and back into the pit.
            EnemyTests.BurnTheEnemy(player);
            EnemyTests.ToTheRainbowEgg(player);
            var deaths = Heard<CTriggerPlayerDeath>();
            Tap(false);
            for (int i = 0; i < 300 && deaths.Count == 0; i++) Engine.Step();
            // He dies still carrying rainbow puke, so the fire puke seen after the respawn has to
            // come from the checkpoint.
            Assert.Equal(PukeType.Rainbow, player.currentPukeType);

            Engine.Run(3f);
            Assert.Equal(0f, Vector3.Distance(LevelScenes.CheckpointAt, player.transform.position), 2);
            Assert.Equal(PukeType.Fire, player.currentPukeType);
        }

        [Fact]
        public void PukeFillsThePitsPoolThePlayerSwimsInItAndItEmptiesOnRespawn()
        {
            PlayerController player = Ready(dataPath);
            DynamicPukePool pool = Pool();
            // Heard collects each message of that type as it arrives, so the counts below cover
            // the whole test.
            var full = Heard<NPoolFull>();
            var swimming = Heard<ASwimming>();
            Tap(true);
            RunTo(player, 10.8f);
            Tap(true, 0.4f);
            Engine.Run(0.6f);
            // The jump's puke over the pit fills the pool partly, from half up to just short of
            // full.
            Assert.InRange(pool.FillValue, 0.5f, 0.99f);

            Tap(false);
            Engine.Run(1f);
            Assert.Equal(CharacterStates.GilbertSwimmingStart, player.currentState);
            Assert.NotEmpty(swimming);
            Assert.True(player.transform.position.y < 0f);
            // Holding right while swimming pukes more and fills the pool to exactly 1, and
            // NPoolFull is sent just once.
            Engine.Touch(0, Right, true);
            Engine.Run(0.5f);
            Engine.Touch(0, Right, false);
            Assert.Equal(1f, pool.FillValue);
            Assert.Single(full);

            // A death dispatched directly leads to a respawn within 3 seconds, and the pool is
            // then empty again.
            Messenger.Dispatch(new CTriggerPlayerDeath { killtype = KillType.Normal });
            Engine.Run(3f);
            Assert.Equal(0f, pool.FillValue);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void PukeFillsTheBucketDissolvesTheBlobAndFlipsTheSwitch()
        {
            PlayerController player = Ready(dataPath);
            var bucket = Object.FindObjectOfType<PukeToActivate>();
            GameObject blob = GameObject.Find("Puke blob");
            Animator lamp = GameObject.Find("Puke switch").GetComponent<Animator>();
            Tap(true);
            RunTo(player, 6.5f);
            Tap(true, 0.4f);
            Engine.Run(0.6f);
            // Some puke has landed in the bucket, between 1 and 5, which is already enough to
            // remove the blob and put the switch's animator on its "On" clip.
            Assert.InRange(bucket.currentPuke, 1, 5);
            Assert.False(blob.activeSelf);
            Assert.Equal("On", lamp.GetCurrentAnimatorClipInfo(0)[0].clip.name);
        }
    }
}
