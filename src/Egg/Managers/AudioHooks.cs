/*
 * Turns game messages into audio. The constructor subscribes one handler per message type on
 * Messenger. Each handler builds an event path such as "SFX/Characters/{id}/{state}" from the
 * message's fields and calls AudioManager to play, stop, switch, set a parameter on, or step a
 * sequence of that sound, often attached to a GameObject. The only state kept between messages is
 * the time of the last nugget pickup, used to restart the pickup sequence, and a map of looping
 * "mad" coroutines per sponge, which respawn clears. Several handlers read
 * PlayerController.instance or AuntBoss.Instance, so those singletons must exist by the time their
 * messages arrive.
 */
using System.Collections;
using System.Collections.Generic;
using Egg.Messages;
using SollaVik;
using Fabric;
using UnityEngine;
using Egg.Characters;
using Egg.AnimatorUtilities;
using Egg.Characters.Player;
using PukeToGrow;

namespace Egg.Managers
{
    /// <summary>
    /// Plain class, not a MonoBehaviour, so it cannot start coroutines itself. Every delayed or
    /// repeating sound is started on the CoroutineHelper singleton instead.
    /// </summary>
    public class AudioHooks
    {

        /// <summary>
        /// When true, enables the D.Log tracing in several handlers. It defaults to false and is
        /// public, so it can only be turned on after construction.
        /// </summary>
        public bool isDebugging;

        /// <summary>
        /// Real-time stamp of the previous nugget pickup. Starting at negative infinity makes the
        /// first gap infinite, so the first pickup always resets the sequence.
        /// </summary>
        private float lastPickupTime = float.NegativeInfinity;
        /// <summary>
        /// One running repeat coroutine per sponge GameObject. The key check in OnSpongeFaceUpdated
        /// keeps a sponge from ever getting two loops.
        /// </summary>
        private Dictionary<GameObject, Coroutine> MadSoundRepeatingDict = new Dictionary<GameObject, Coroutine>();

        /// <summary>
        /// Subscribing happens inside the constructor, so handlers go live as soon as the instance
        /// exists.
        /// </summary>
        public AudioHooks()
        {
            if (isDebugging) D.Log("Starting AudioHooks!");
            InitListeners();
        }

        /// <summary>
        /// Registers every handler with its message type. A message type registered here with an
        /// empty handler produces no sound.
        /// </summary>
        public void InitListeners()
        {
            // Character
            Messenger.AddListener<ACharacterAnimationStarted>(OnCharacterAnimationStarted);
            // User for element character
            Messenger.AddListener<AAnimatorEvent>(OnAudioAnimationEventHandler);
            Messenger.AddListener<AAnimatorSimpleEvent>(OnAudioAnimationSimpleEventHandler);
            // User for aunt & bullet
            Messenger.AddListener<AEggShooterBulletImpact>(OnEggShooterBulletImpact);
            Messenger.AddListener<AAuntBulletFire>(OnAuntBulletFire);
            Messenger.AddListener<AHomingMissileFired>(OnAuntHomingBulletFire);
            Messenger.AddListener<ARainbowEggFired>(OnAuntRainbowBulletFire);
            Messenger.AddListener<AAuntStateChanged>(OnAuntStateChanged);
            Messenger.AddListener<AAuntSequenceChanged>(OnAuntSequenceChanged);
            Messenger.AddListener<AAuntGlassBreak>(OnAuntGlassBreak);
            Messenger.AddListener<AAuntFaceBreak>(OnAuntFaceBreak);
            Messenger.AddListener<AAuntGetHit>(OnAuntGetHit);
            Messenger.AddListener<AAuntDeath>(OnAuntDeath);

            // Footstep
            Messenger.AddListener<AFootstep>(OnCharacterFootstep);

            // Body-Animator
            // Start or stop puke sound
            Messenger.AddListener<NTogglePlayerPuke>(OnToggleGilbertPuke);
            // Switch WallSlide sound to puke type
            Messenger.AddListener<AWallSliding>(OnGilbertWallSlide);
            // Set Current offset velocity with Swimming
            Messenger.AddListener<ASwimming>(OnGilbertSwimming);
            // Trigger effect when Trun on Swimming
            Messenger.AddListener<ASwimmingTurn>(OnGilbertSwimmingTurn);
            // Trigger Coin Pickup Message
            Messenger.AddListener<ACoinPickup>(OnCoinPickup);
            // Trigger CoinPiecePickup Message
            Messenger.AddListener<NCoinPiecePickup>(OnCoinPiecePickup);
            // Trigger GoldenEggPickup Message
            Messenger.AddListener<AGoldenEggPickup>(OnGoldenEggPickup);
            // Trigger GoldenEggPiecePickup
            Messenger.AddListener<NGoldenEggPiecePickup>(OnGoldenEggPiecePickup);
            // Trigger SuperSecretPickup
            Messenger.AddListener<NSuperSecretPickup>(OnSuperSecretPickup);
            // Teleport
            Messenger.AddListener<NPlayerTeleportInStart>(OnPlayerTeleportInStart);
            Messenger.AddListener<NPlayerTeleportTimeOut>(OnPlayerTeleportOut);

            // Music manager
            Messenger.AddListener<ATriggerMusic>(OnTriggerMusic);

            // Simple animator
            Messenger.AddListener<APlatformLegsUpdated>(OnPlatformLegsUpdated);
            // Sponge
            Messenger.AddListener<ASpongeStateUpdated>(OnSpongeStateUpdated);
            Messenger.AddListener<ASpongeFaceUpdated>(OnSpongeFaceUpdated);

            // SimpleAnimation, AnimationEvent
            Messenger.AddListener<NSimpleAnimatorEvent>(OnSimpleAnimationEventHandler);

            // MiniGilbert - UI
            Messenger.AddListener<ATogglePreloaderFaceTalking>(OnTogglePreloaderFaceTalkingHandler);

            // PausePanel
            Messenger.AddListener<APauseUnpause>(OnPauseUnpause);

            // Timer
            Messenger.AddListener<AToggleScoreTimeTicking>(OnToggleScoreTimeTicking);

            // WinScreen
            Messenger.AddListener<ANewBestTime>(OnNewBestTime);

            // IntroStoryPanel
            Messenger.AddListener<AIntroFirstPart>(OnIntroFirstPart);
            Messenger.AddListener<AIntroSecondPart>(OnIntroSecondPart);

            // Secret Path
            Messenger.AddListener<AElevatorMovement>(OnElevatorMovement);

            // Special Platform Activation
            Messenger.AddListener<ASecretPathActivated>(OnPathActivated);

            // Special Platform Mechanics
            Messenger.AddListener<AButtonSequenceComplete>(OnButtonSequenceComplete);

            Messenger.AddListener<ADimensionPlatformUpdate>(OnDimensionPlatformUpdated);

            Messenger.AddListener<AMiniGilbertJump>(OnMiniGilbertJump);

            Messenger.AddListener<CRestoreStartPositions>(OnPlayerRespawn);

            Messenger.AddListener<AMenuShowHiddenLevel>(OnMenuShowHiddenLevel);

            Messenger.AddListener<AMenuClickLockedLevel>(OnMenuClickLockedLevel);

            Messenger.AddListener<AIntroCameraCut>(IntroCameraCut);

            Messenger.AddListener<AOutroStart>(OutroStart);

            // Skip cutscene
            Messenger.AddListener<CSkipIntro>(SkipCutscene);
        }

        #region Character
        /// <summary>
        /// Builds "SFX/Characters/{id}/{triggerName}{suffix}" for any character animation start.
        /// For example, id Gilbert, a triggerName "JumpEnd" and a pukeType of Sticky give
        /// "SFX/Characters/Gilbert/JumpEnd/Sticky".
        /// </summary>
        private void OnCharacterAnimationStarted(ACharacterAnimationStarted msg)
        {
            // An empty suffix is kept for every state not matched below, so most animations map to
            // the bare trigger path.
            string pathSuffix = string.Empty;

            // Gilbert Animation
            if (msg.state == CharacterStates.GilbertRunFlip
                || msg.state == CharacterStates.GilbertWallSlideJump
                || msg.state == CharacterStates.GilbertWallSlide
                || msg.state == CharacterStates.GilbertWallSlideEnd
                || msg.state == CharacterStates.GilbertJumpStart
                || msg.state == CharacterStates.GilbertJumpEnd) {
                // Only these six Gilbert movement states get a puke-type subfolder, so each
                // movement sound exists once per puke variant.
                pathSuffix = "/" + msg.pukeType;
            }

            if (msg.id == CharacterID.Gilbert && msg.state == CharacterStates.GilbertJumpEnd)
            {
                // Set before PlaySound runs at the end of this method, so the landing sound sees
                // the current fall speed. Abs turns a downward velocity such as -9.5 into 9.5.
                EventManager.Instance.SetGlobalParameter("GilbertVelocityY", Mathf.Abs(msg.character.velocity.y));
                if (isDebugging)
                    D.Log(Mathf.Abs(msg.character.velocity.y));
            }

            // The cast assumes the character behind a Gilbert message is a PlayerController; any
            // other type would throw here. This branch cannot clash with the puke suffix, because
            // GilbertDeath is not one of the six states above.
            if (msg.id == CharacterID.Gilbert && msg.state == CharacterStates.GilbertDeath && ((PlayerController)msg.character).killType == KillType.Instant)
            {
                // Replaces the suffix, so an instant kill plays ".../{triggerName}_instant"
                // instead of the ordinary death sound.
                pathSuffix = "_instant";
            }

            // Relies on string concatenation calling ToString on msg.id, so the path uses that
            // value's text form.
            string path = "SFX/Characters/" + msg.id + "/" + msg.state.triggerName + pathSuffix;
            AudioManager.PlaySound(path, msg.character.gameObject);
        }

        /// <summary>
        /// Generic path for animator events. Both the character ID and the event name come from the
        /// message, so adding a new event only needs a matching sound path, not new code.
        /// </summary>
        private void OnAudioAnimationEventHandler(AAnimatorEvent msg)
        {
            string path = string.Format("SFX/Characters/{0}/{1}", msg.characterID, msg.animEvent);
            AudioManager.PlaySound(path, msg.character.gameObject);
        }

        /// <summary>
        /// Fixed lookup from animator event to sound, each placed on msg.target. An event not
        /// listed here falls through every branch and plays nothing.
        /// </summary>
        private void OnAudioAnimationSimpleEventHandler(AAnimatorSimpleEvent msg)
        {
            // Sounds, unrelated to music
            if (msg.animEvent == CharacterAnimatorEvent.TrampolineIdle)
            {
                // World props share the animator event enum with characters, so they are routed
                // through this same handler.
                AudioManager.PlaySound("SFX/World/Trampoline/Idle", msg.target);
            }
            else if (msg.animEvent == CharacterAnimatorEvent.TrampolineJump)
            {
                AudioManager.PlaySound("SFX/World/Trampoline/Jump", msg.target);
            }
            else if (msg.animEvent == CharacterAnimatorEvent.NumberedButtonFlipOn)
            {
                AudioManager.PlaySound("SFX/World/NumberedButton/Press", msg.target);
            }
            else if (msg.animEvent == CharacterAnimatorEvent.NumberedButtonFlipOff)
            {
                AudioManager.PlaySound("SFX/World/NumberedButton/Depress", msg.target);
            }
            else if (msg.animEvent == CharacterAnimatorEvent.GoalPostExplode)
            {
                AudioManager.PlaySound("SFX/World/LevelComplete", msg.target);
            }
            else if (msg.animEvent == CharacterAnimatorEvent.CheckPointExplode)
            {
                AudioManager.PlaySound("SFX/World/CheckPoint", msg.target);
            }
            // Mega Chicken Animation Event
            else if (msg.animEvent == CharacterAnimatorEvent.MegaChickenFootstep)
            {
                // Uses the "None" ground variant directly rather than building it from a ground
                // type, as OnCharacterFootstep does.
                AudioManager.PlaySound("SFX/Characters/MegaChickenLeg/Footstep/None", msg.target);
            }
            else if (msg.animEvent == CharacterAnimatorEvent.MegaChickenWalk)
            {
                AudioManager.PlaySound("SFX/Characters/MegaChickenLeg/MegaChickenLegWalk", msg.target);
            }
            else if (msg.animEvent == CharacterAnimatorEvent.MegaChickenAttack)
            {
                AudioManager.PlaySound("SFX/Characters/MegaChickenHead/MegaChickenAttack", msg.target);
            }
            else if (msg.animEvent == CharacterAnimatorEvent.MegaChickenLegAttack)
            {
                AudioManager.PlaySound("SFX/Characters/MegaChickenLeg/Stomp_start", msg.target);
            }
            else if (msg.animEvent == CharacterAnimatorEvent.MegaChickenLegRetrieve)
            {
                AudioManager.PlaySound("SFX/Characters/MegaChickenLeg/Stomp_end", msg.target);
            }
            else if (msg.animEvent == CharacterAnimatorEvent.MegaChickenLegStuck)
            {
                AudioManager.PlaySound("SFX/Characters/MegaChickenLeg/Stuck", msg.target);
            }
            else if (msg.animEvent == CharacterAnimatorEvent.MegaChickenEndgameAttack)
            {
                AudioManager.PlaySound("SFX/Characters/MegaChickenHead/MegaChickenEndgameAttack", msg.target);
            }
            else if (msg.animEvent == CharacterAnimatorEvent.MegaChickenEndgameEntrance)
            {
                AudioManager.PlaySound("SFX/Characters/MegaChickenHead/MegaChickenEndgameEntrance", msg.target);
            }
            else if (msg.animEvent == CharacterAnimatorEvent.MegaChickenShadowShow)
            {
                AudioManager.PlaySound("SFX/Characters/MegaChickenLeg/StompShadow", msg.target);
            }
            // Aunt Animation Event
            else if (msg.animEvent == CharacterAnimatorEvent.AuntIdle)
            {
                AudioManager.PlaySound("SFX/Characters/Aunt/AuntIdle", msg.target);
            }
            else if (msg.animEvent == CharacterAnimatorEvent.AuntDeath)
            {
                AudioManager.PlaySound("SFX/Characters/Aunt/AuntDeath", msg.target);
            }
            else if (msg.animEvent == CharacterAnimatorEvent.AbilityEggCrackOpenTop)
            {
                AudioManager.PlaySound("SFX/Characters/Gilbert/CrackAbilityEgg", msg.target);
            }
			else if (msg.animEvent == CharacterAnimatorEvent.ChickenBeakBite)
            {
                AudioManager.PlaySound("SFX/World/ChickenBeak/Bite", msg.target);
            }
			else if (msg.animEvent == CharacterAnimatorEvent.ChickenBeakSquawk)
            {
                AudioManager.PlaySound("SFX/World/ChickenBeak/Squawk", msg.target);
            }              
        }

        /// <summary>
        /// Second fixed lookup, for the simple animator. The GUI entries pass no GameObject, so
        /// those sounds play unattached, while the world entries pass msg.target.
        /// </summary>
        private void OnSimpleAnimationEventHandler(NSimpleAnimatorEvent msg)
        {
            // Score WinScreen
            if (msg.animEvent == AnimatorEvent.AudioScoreBalloonInflate1)
            {
                // The five balloon-inflate events map one-to-one to numbered sound events.
                AudioManager.PlaySound("GUI/WinScreen/BalloonInflate1");
            }
            else if (msg.animEvent == AnimatorEvent.AudioScoreBalloonInflate2)
            {
                AudioManager.PlaySound("GUI/WinScreen/BalloonInflate2");
            }
            else if (msg.animEvent == AnimatorEvent.AudioScoreBalloonInflate3)
            {
                AudioManager.PlaySound("GUI/WinScreen/BalloonInflate3");
            }
            else if (msg.animEvent == AnimatorEvent.AudioScoreBalloonInflate4)
            {
                AudioManager.PlaySound("GUI/WinScreen/BalloonInflate4");
            }
            else if (msg.animEvent == AnimatorEvent.AudioScoreBalloonInflate5)
            {
                AudioManager.PlaySound("GUI/WinScreen/BalloonInflate5");
            }
            else if (msg.animEvent == AnimatorEvent.AudioScoreBalloonPop)
            {
                AudioManager.PlaySound("GUI/WinScreen/BalloonPop");
            }
            else if (msg.animEvent == AnimatorEvent.ScoreBalloonFlyAway)
            {
                AudioManager.PlaySound("GUI/WinScreen/BalloonDeflate");
            }
            else if (msg.animEvent == AnimatorEvent.LetterBalloonAppear)
            {
                AudioManager.PlaySound("GUI/WinScreen/SuperSecretBalloon");
            }
            else if (msg.animEvent == AnimatorEvent.TeleporterFaceEnter)
            {
                AudioManager.PlaySound("SFX/World/TeleporterFace/Enter", msg.target);
            }
            else if (msg.animEvent == AnimatorEvent.TeleporterFaceClose)
            {
                AudioManager.PlaySound("SFX/World/TeleporterFace/Close", msg.target);
            }
            else if (msg.animEvent == AnimatorEvent.TeleporterNestEnter)
            {
                AudioManager.PlaySound("SFX/World/Nest/Enter", msg.target);
            }
            else if (msg.animEvent == AnimatorEvent.TeleporterNestDeath)
            {
                AudioManager.PlaySound("SFX/World/Nest/Break", msg.target);
            }
            else if (msg.animEvent == AnimatorEvent.ChickenTrapClose)
            {
                AudioManager.PlaySound("SFX/World/ChickenTrap/Close", msg.target);
            }
            else if (msg.animEvent == AnimatorEvent.ChickenTrapOpen)
            {
                AudioManager.PlaySound("SFX/World/ChickenTrap/Open", msg.target);
            }
            else if (msg.animEvent == AnimatorEvent.EggBulletDestroy)
            {
                AudioManager.PlaySound("SFX/Characters/AuntBoss/BulletImpact", msg.target);
            }
            else if (msg.animEvent == AnimatorEvent.EggShieldAppear)
            {
                AudioManager.PlaySound("SFX/Characters/AuntBoss/EggShield/Appear", msg.target);
            }
            else if (msg.animEvent == AnimatorEvent.EggShieldDisappear)
            {
                AudioManager.PlaySound("SFX/Characters/AuntBoss/EggShield/Disappear", msg.target);
            }
            else if (msg.animEvent == AnimatorEvent.EggShieldImpact)
            {
                AudioManager.PlaySound("SFX/Characters/AuntBoss/EggShield/Impact", msg.target);
            }
            else if (msg.animEvent == AnimatorEvent.LevelButtonUnlock)
            {
                AudioManager.PlaySound("GUI/UnlockLevel");
            }
            else if (msg.animEvent == AnimatorEvent.HardcoreTextAppear)
            {
                AudioManager.PlaySound("GUI/HardcoreTextAppear");
            }
            else if (msg.animEvent == AnimatorEvent.GripFlap)
            {
                AudioManager.PlaySound("SFX/World/GripFlap", msg.target);
            }
            else if (msg.animEvent == AnimatorEvent.StartFloatingCutscene)
            {

                // Every puke variant is stopped by name because the message does not say which one
                // is looping. A newly added puke type would need its own stop line here and in
                // OnPlayerTeleportInStart.
                AudioManager.StopSound("SFX/Characters/Gilbert/Puke/Normal");
                AudioManager.StopSound("SFX/Characters/Gilbert/Puke/Sticky");
                AudioManager.StopSound("SFX/Characters/Gilbert/Puke/Rocket");
                AudioManager.StopSound("SFX/Characters/Gilbert/Puke/Fire");
                AudioManager.StopSound("SFX/Characters/Gilbert/Puke/Rainbow");
                // Stopping the puke loops before this keeps them from playing under the space
                // cutscene.
                AudioManager.PlaySound("SFX/Cinematic/GilbertInSpace");
            }
        }
        #endregion


        #region Footstep
        /// <summary>
        /// Example: characterID Gilbert on ground whose groundPuke is Fire gives
        /// "SFX/Characters/Gilbert/Footstep/Fire". That matches the "Footstep/None" form used for
        /// the mega chicken.
        /// </summary>
        private void OnCharacterFootstep(AFootstep msg)
        {
            string path = "SFX/Characters/" + msg.characterID + "/Footstep/" + msg.groundPuke;
            if (isDebugging) D.Log("Play fabric sound => " + path);
            AudioManager.PlaySound(path, msg.character.gameObject);
        }
        #endregion
        #region AuntBoss

        /// <summary>
        /// Plays at the bullet's own GameObject, so the impact sounds where the bullet is.
        /// </summary>
        private void OnEggShooterBulletImpact(AEggShooterBulletImpact msg)
        {
            if (isDebugging) D.Log("OnEggShooterBulletImpact => " + msg.bullet);
            // Takes the character folder from CharacterID.EggShooter rather than from the message,
            // so every bullet impact sends here.
            string path = "SFX/Characters/" + CharacterID.EggShooter + "/BulletImpact";
            AudioManager.PlaySound(path, msg.bullet.gameObject);
        }

        private void OnAuntBulletFire(AAuntBulletFire msg)
        {
            // Placed at the muzzle object carried by the message, not at the aunt.
            AudioManager.PlaySound("SFX/Characters/AuntBoss/Shoot", msg.muzzle);

        }

        private void OnAuntRainbowBulletFire(ARainbowEggFired msg)
        {
            // Passes no GameObject, unlike the other fire handlers, so this one plays unattached.
            AudioManager.PlaySound("SFX/Characters/AuntBoss/RainbowEgg");
        }

        private void OnAuntHomingBulletFire(AHomingMissileFired msg)
        {
            AudioManager.PlaySound("SFX/Characters/AuntBoss/HomingMissile", msg.bullet);
        }

        /// <summary>
        /// Separate from the AuntDeath animator event handled in
        /// OnAudioAnimationSimpleEventHandler, which uses the "Aunt" folder rather than "AuntBoss".
        /// </summary>
        private void OnAuntDeath(AAuntDeath msg)
        {
            AudioManager.PlaySound("SFX/Characters/AuntBoss/Death", msg.aunt);
        }
        private void OnAuntGetHit(AAuntGetHit msg)
        {
            // Reads the damage count at handling time, so it reflects whatever AuntBoss has
            // recorded by then. With a face damage of 2 the voice path is ".../GetHit_voice/2".
            int currentFaceDamage = AuntBoss.Instance.GetFaceDamage;
            string voicePath = "SFX/Characters/AuntBoss/GetHit_voice/" + currentFaceDamage;
            AudioManager.PlaySound(voicePath, msg.aunt);
            // The numbered voice line and the generic hit sound play together on the same aunt
            // object.
            AudioManager.PlaySound("SFX/Characters/AuntBoss/GetHit", msg.aunt);
        }
        private void OnAuntFaceBreak(AAuntFaceBreak msg)
        {
            // Only steps the two sequence events and plays nothing. Later GetHit and
            // InitiateNewAttack sounds then use the next entry of their sequences.
            AudioManager.AdvanceSequence("SFX/Characters/AuntBoss/GetHit");
            AudioManager.AdvanceSequence("SFX/Characters/AuntBoss/InitiateNewAttack");
        }

        private void OnAuntGlassBreak(AAuntGlassBreak msg)
        {
            // Same numbering scheme as the hit voice, for example a glass damage of 1 gives
            // ".../GlassBreak/1".
            int currentGlassDamage = AuntBoss.Instance.GetGlassDamage;
            string path = "SFX/Characters/AuntBoss/GlassBreak/" + currentGlassDamage;
            AudioManager.PlaySound(path, msg.aunt);
        }

        /// <summary>
        /// Chooses the attack-start sound by face damage, so the aunt's cue changes as her face
        /// takes damage.
        /// </summary>
        private void OnAuntSequenceChanged(AAuntSequenceChanged msg)
        {
            int currentFaceDamage = AuntBoss.Instance.GetFaceDamage;
            string path = "SFX/Characters/AuntBoss/InitiateNewAttack/" + currentFaceDamage;
            AudioManager.PlaySound(path, msg.aunt);
        }

        /// <summary>
        /// Plays the same path as OnAuntSequenceChanged, so both a state change and a sequence
        /// change sound the attack cue.
        /// </summary>
        private void OnAuntStateChanged(AAuntStateChanged msg)
        {
            int currentFaceDamage = AuntBoss.Instance.GetFaceDamage;
            string path = "SFX/Characters/AuntBoss/InitiateNewAttack/" + currentFaceDamage;
            AudioManager.PlaySound(path, msg.aunt);
        }
        /// <summary>
        /// Stops every long cinematic sound that might still be running when the intro or outro is
        /// skipped.
        /// </summary>
        void SkipCutscene(CSkipIntro msg)
        {
            AudioManager.StopSound("SFX/Characters/Gilbert/EndGameSwirl");
            AudioManager.StopSound("SFX/Cinematic/GilbertInSpace");
            AudioManager.StopSound("SFX/Cinematic/Outro");
        }
        #endregion


        #region Body-Animator

        /// <summary>
        /// One path serves both start and stop. For example, pukeType Rocket gives
        /// "SFX/Characters/Gilbert/Puke/Rocket".
        /// </summary>
        private void OnToggleGilbertPuke(NTogglePlayerPuke msg)
        {
            string path = string.Format("SFX/Characters/{0}/Puke/{1}", CharacterID.Gilbert, msg.pukeType);
            if (msg.isStarting)
            {
                // Played on the player object, not a GameObject from the message, so
                // PlayerController.instance must exist.
                AudioManager.PlaySound(path, PlayerController.instance.gameObject);
            }
            else
            {
                AudioManager.StopSound(path);
                // Jetpack_start is stopped along with every puke type, not only Rocket.
                AudioManager.StopSound("SFX/Characters/Gilbert/Jetpack_start");
            }
        }

        /// <summary>
        /// Called repeatedly while sliding. SwitchSound picks the variant named after the current
        /// puke type, and VelocityY carries the slide speed, for example -3.2 becomes 3.2.
        /// </summary>
        private void OnGilbertWallSlide(AWallSliding msg)
        {
            // Passes the GilbertWallSlide value itself into Format, not its triggerName as
            // OnCharacterAnimationStarted does, so the path uses that value's ToString.
            string path = string.Format("SFX/Characters/{0}/{1}", CharacterID.Gilbert, CharacterStates.GilbertWallSlide);
            AudioManager.SwitchSound(path, msg.pukeType.ToString(), PlayerController.instance.gameObject);
            AudioManager.SetParameter(path, "VelocityY", Mathf.Abs(msg.velocityY), PlayerController.instance.gameObject);
        }

        private void OnGilbertSwimming(ASwimming msg)
        {
            // Targets the swimming-start sound on the player so its VelocityX parameter follows
            // the swim speed.
            string path = string.Format("SFX/Characters/{0}/{1}", CharacterID.Gilbert, CharacterStates.GilbertSwimmingStart);
            float velocityX = msg.character.velocity.x;

            // Prevent sticking at wall
            if (msg.character.controller.collisions.left || msg.character.controller.collisions.right)
            {
                // While blocked by a wall the parameter drops to 0, even if the character still
                // has horizontal velocity.
                velocityX = 0.0f;
            }

            // Abs makes left and right swimming the same, for example -2.5 and 2.5 both send 2.5.
            AudioManager.SetParameter(path, "VelocityX", Mathf.Abs(velocityX), PlayerController.instance.gameObject);
        }

        private void OnGilbertSwimmingTurn(ASwimmingTurn msg)
        {
            // A one-shot on the swimming character, separate from the parameterised swimming
            // sound.
            string path = "SFX/Characters/Gilbert/Swimming_turn";
            AudioManager.PlaySound(path, msg.character.gameObject);
        }
        #endregion
        #region Pickup

        /// <summary>
        /// Chains quick pickups through the nugget sequence. Pickups 0.4 s apart keep advancing it,
        /// while a gap over 0.7 s restarts it from the beginning first.
        /// </summary>
        private void OnCoinPickup(ACoinPickup msg)
        {
            // Real time, not scaled game time, so the 0.7 s window is measured the same while the
            // game is slowed or paused.
            if (Time.realtimeSinceStartup - lastPickupTime > 0.7)
            {
                AudioManager.ResetSequence("SFX/World/Nugget/Pickup");
            }
            AudioManager.PlaySound("SFX/World/Nugget/Pickup");
            // Recorded after playing, so each pickup measures its gap from the one before.
            lastPickupTime = Time.realtimeSinceStartup;
        }

        private void OnCoinPiecePickup(NCoinPiecePickup msg)
        {
        }

        private void OnGoldenEggPickup(AGoldenEggPickup msg)
        {
            // Played on the pickup's own object, unlike the nugget and super secret pickups, which
            // play unattached.
            AudioManager.PlaySound("SFX/World/GoldenEgg/Pickup", msg.target.gameObject);
        }

        private void OnGoldenEggPiecePickup(NGoldenEggPiecePickup msg)
        {
        }


        private void OnSuperSecretPickup(NSuperSecretPickup msg)
        {
            AudioManager.PlaySound("SFX/World/SuperSecret");
        }
        #endregion
        #region Teleport
        /// <summary>
        /// Starting a teleport ends any puke loop. The five puke paths here match the list in the
        /// floating cutscene branch.
        /// </summary>
        private void OnPlayerTeleportInStart(NPlayerTeleportInStart msg)
        {
            AudioManager.PlaySound("SFX/World/Teleport/InStart", PlayerController.instance.gameObject);

            AudioManager.StopSound("SFX/Characters/Gilbert/Puke/Normal");
            AudioManager.StopSound("SFX/Characters/Gilbert/Puke/Sticky");
            AudioManager.StopSound("SFX/Characters/Gilbert/Puke/Rocket");
            AudioManager.StopSound("SFX/Characters/Gilbert/Puke/Fire");
            AudioManager.StopSound("SFX/Characters/Gilbert/Puke/Rainbow");
        }

        /// <summary>
        /// Handles the timeout message, played on the player like the teleport-in sound.
        /// </summary>
        private void OnPlayerTeleportOut(NPlayerTeleportTimeOut msg)
        {
            AudioManager.PlaySound("SFX/World/Teleport/Out", PlayerController.instance.gameObject);
        }

        #endregion

        #region World
        /// <summary>
        /// Start and stop use the same path and the same target, so each elevator controls only its
        /// own loop.
        /// </summary>
        private void OnElevatorMovement(AElevatorMovement msg)
        {
            if (msg.moving)
            {
                AudioManager.PlaySound("SFX/World/PlatformRaise", msg.target.gameObject);
            }
            else
            {
                AudioManager.StopSound("SFX/World/PlatformRaise", msg.target.gameObject);
            }
        }

        /// <summary>
        /// status true plays Appear and false plays Disappear. Both are one-shots on the platform.
        /// </summary>
        private void OnDimensionPlatformUpdated(ADimensionPlatformUpdate msg)
        {
            if (msg.status)
            {
                AudioManager.PlaySound("SFX/World/DimensionPlatform/Appear", msg.target.gameObject);
            }
            else
            {
                AudioManager.PlaySound("SFX/World/DimensionPlatform/Disappear", msg.target.gameObject);
            }
        }

        /// <summary>
        /// Resets the numbered-button press sequence 0.5 s after the sequence is complete, so the
        /// next press after that starts the sequence again.
        /// </summary>
        private void OnButtonSequenceComplete(AButtonSequenceComplete msg)
        {
            // Delay goes through Wait on the CoroutineHelper singleton, because this class cannot
            // host coroutines itself.
            MonoSingleton<CoroutineHelper>.instance.StartCoroutine(Wait(0.5f, () =>
            {
                AudioManager.ResetSequence("SFX/World/NumberedButton/Press");
            }));
        }

        private void OnPathActivated(ASecretPathActivated msg)
        {
            AudioManager.PlaySound("SFX/World/SecretPathRevealed", msg.target.gameObject);
        }

        private void OnTriggerMusic(ATriggerMusic msg)
        {
            // Only null falls back to "Laboratorium". An empty string is passed through as is.
            string track = msg.track == null ? "Laboratorium" : msg.track;
            AudioManager.StartMusic(track);
        }

        /// <summary>
        /// Reversed from the elevator: the raise loop plays while the legs are not standing and
        /// stops once they stand.
        /// </summary>
        private void OnPlatformLegsUpdated(APlatformLegsUpdated msg)
        {
            if (msg.standing)
            {
                AudioManager.StopSound("SFX/World/PlatformLegs/Raise", msg.target.gameObject);
            }
            else
            {
                AudioManager.PlaySound("SFX/World/PlatformLegs/Raise", msg.target.gameObject);
            }
        }

        /// <summary>
        /// On respawn every sponge's mad loop is stopped and its sound cut on that sponge.
        /// </summary>
        private void OnPlayerRespawn(CRestoreStartPositions msg)
        {
            foreach (var item in MadSoundRepeatingDict)
            {
                MonoSingleton<CoroutineHelper>.instance.StopCoroutine(item.Value);
                AudioManager.StopSound("SFX/World/Sponge/mad", item.Key);
            }
            // The dictionary is cleared only after the loop, because removing entries while a
            // foreach runs over the dictionary would throw.
            MadSoundRepeatingDict.Clear();
        }

        /// <summary>
        /// Never ends on its own. It plays at once and then every 3.5 s until StopCoroutine is
        /// called from OnSpongeFaceUpdated or OnPlayerRespawn.
        /// </summary>
        private IEnumerator MadSoundRepeatingRoutine(GameObject target)
        {
            while (true)
            {
                AudioManager.PlaySound("SFX/World/Sponge/mad", target);
                // WaitForSeconds uses scaled time, so the repeat stretches or halts with
                // Time.timeScale.
                yield return new WaitForSeconds(3.5f); // Mad Duration
            }
        }

        /// <summary>
        /// The mad face starts a loop per sponge. Any other face ends that sponge's loop if one
        /// exists, then plays that face's one-shot "SFX/World/Sponge/{face}".
        /// </summary>
        private void OnSpongeFaceUpdated(ASpongeFaceUpdated msg)
        {
            GameObject target = msg.target.gameObject;
            if (msg.face == SpongeFace.mad)
            {
                // A repeated mad message for a sponge that is already mad is ignored, so the loop
                // is never started twice.
                if (!MadSoundRepeatingDict.ContainsKey(target))
                {
                    MadSoundRepeatingDict.Add(target, MonoSingleton<CoroutineHelper>.instance.StartCoroutine(MadSoundRepeatingRoutine(target)));
                }
            }
            else
            {
                Coroutine routine;
                // TryGetValue skips the stop for a sponge that was not mad, but the new face sound
                // below still plays.
                if (MadSoundRepeatingDict.TryGetValue(target, out routine))
                {
                    MonoSingleton<CoroutineHelper>.instance.StopCoroutine(routine);
                    AudioManager.StopSound("SFX/World/Sponge/mad", target);
                    // The entry is removed so a later mad face can start a fresh loop for this
                    // sponge.
                    MadSoundRepeatingDict.Remove(target);
                }

                // The mad face never reaches this line, so "SFX/World/Sponge/mad" is played only
                // by the repeat routine.
                string soundPath = "SFX/World/Sponge/" + msg.face;
                AudioManager.PlaySound(soundPath, target);

            }
        }

        private void OnSpongeStateUpdated(ASpongeStateUpdated msg)
        {
            // Same folder as the face sounds, keyed by the state's text form.
            string soundPath = "SFX/World/Sponge/" + msg.state;
            AudioManager.PlaySound(soundPath, msg.target.gameObject);
        }
        #endregion

        #region NextLevelAnimation
        private void OnMiniGilbertJump(AMiniGilbertJump msg)
        {
            // One unattached GUI sound per jump.
            AudioManager.PlaySound("GUI/MiniGilbertJump");
        }
        #endregion
        #region PreloaderFace

        /// <summary>
        /// Starts the loading-screen talk sound when talking begins and stops it when talking ends.
        /// </summary>
        private void OnTogglePreloaderFaceTalkingHandler(ATogglePreloaderFaceTalking msg)
        {
            if (msg.isTalking)
            {
                AudioManager.PlaySound("GUI/LoadingScreenDudeTalk");
            }
            else
            {
                AudioManager.StopSound("GUI/LoadingScreenDudeTalk");
            }
        }

        #endregion

        #region PausePanel

        private void OnPauseUnpause(APauseUnpause msg)
        {
            // A transition time of 0 switches the mixer snapshot at once.
            AudioManager.TransitionToSnapshot(msg.paused ? "Paused" : "Unpaused", 0f);
            // The snapshot and the SFX pause follow the same flag, so pausing and unpausing keep
            // the two in step.
            AudioManager.TogglePauseSFX(msg.paused);

        }


        #endregion

        #region Timer
        /// <summary>
        /// TimerIncrease loops while the score timer counts. When it stops, the loop is cut before
        /// the TimerStop one-shot plays.
        /// </summary>
        private void OnToggleScoreTimeTicking(AToggleScoreTimeTicking msg)
        {
            if (msg.isStarting)
            {
                AudioManager.PlaySound("GUI/WinScreen/TimerIncrease");
            }
            else
            {
                AudioManager.StopSound("GUI/WinScreen/TimerIncrease");
                AudioManager.PlaySound("GUI/WinScreen/TimerStop");
            }
        }
        #endregion

        #region WinScreen
        private void OnNewBestTime(ANewBestTime msg)
        {
            // Plain unattached GUI sound.
            AudioManager.PlaySound("GUI/WinScreen/NewBestTime");
        }

        #endregion

        #region Intro
        private void OnIntroFirstPart(AIntroFirstPart msg)
        {
        }

        /// <summary>
        /// The cut number is appended after "P0", so cut 3 gives "SFX/Cinematic/Intro/P03". The log
        /// line runs even when isDebugging is false.
        /// </summary>
        private void IntroCameraCut(AIntroCameraCut msg)
        {
            D.Log("Camera cut: " + msg.cut);
            string cut = "SFX/Cinematic/Intro/P0" + msg.cut;
            AudioManager.PlaySound(cut);
        }

        /// <summary>
        /// Unattached, and stopped by name in SkipCutscene.
        /// </summary>
        private void OutroStart(AOutroStart msg)
        {
            AudioManager.PlaySound("SFX/Cinematic/Outro");
        }

        /// <summary>
        /// The falling sound starts first, then the intro landing and intro sounds are cut.
        /// </summary>
        private void OnIntroSecondPart(AIntroSecondPart msg)
        {
            AudioManager.PlaySound("SFX/Cinematic/Gilbertfalling_p2");
            AudioManager.StopSound("SFX/Characters/Gilbert/Intro_Jump_land");
            AudioManager.StopSound("SFX/Cinematic/Intro");
        }


        /// <summary>
        /// Plain GUI sound for the hidden level's reveal in the menu.
        /// </summary>
        private void OnMenuShowHiddenLevel(AMenuShowHiddenLevel msg)
        {
            AudioManager.PlaySound("GUI/SecretLevelAppear");
        }


        /// <summary>
        /// Plays the locked sound when a locked level is clicked.
        /// </summary>
        private void OnMenuClickLockedLevel(AMenuClickLockedLevel msg)
        {
            AudioManager.PlaySound("GUI/LockedLevel");
        }

        #endregion
        #region Utils
        /// <summary>
        /// Runs action once after the delay. WaitForSeconds uses scaled time, so a timeScale of 0
        /// holds the action back.
        /// </summary>
        public IEnumerator Wait(float time, System.Action action)
        {
            yield return new WaitForSeconds(time);
            action();
        }
        #endregion
    }
}
