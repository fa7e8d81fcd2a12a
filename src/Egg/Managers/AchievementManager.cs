/*
 * Awards achievements by listening for gameplay messages and by checking saved statistics when a
 * level ends. Init subscribes the handlers once, and every award goes through DispatchAchievment.
 * DispatchAchievment skips ids that SaveManager has already recorded and forwards new ones to
 * GameServerManager when the game service is connected. Handlers for one-off awards unsubscribe
 * themselves after firing. The per-level counters for swimming, puking and direction changes are
 * reset whenever a level loads.
 */
namespace Egg.Managers
{
	using Egg.Characters.Objects;
	using Egg.Characters;
	using Egg.Messages;
	using UnityEngine;
	using SollaVik;
	
	public static class AchievementManager
	{
		private static bool _hasInited;
		/// <summary>
		/// When false, awards are only logged and are neither saved nor sent to the game service;
		/// nothing in this class changes it from true.
		/// </summary>
		private static bool _isAchievementsEnabled = true;
		private static float _playerSwimmingDuration;
		private static bool _hasTriggeredJumpman;
		/// <summary>
		/// The object that last killed the player; _playerKillerCount counts the consecutive deaths
		/// to that same source.
		/// </summary>
		private static GameObject _prevPlayerKiller;
		private static int _playerKillerCount;
		private static int _changeDirectionCounter;
		private static float _playerPukeCounter;

		public static bool isAchievementsEnabled { get { return _isAchievementsEnabled; } }

		public static void Init()
		{
			// Calling InitListeners directly does not pass through this check.
			if (_hasInited)
			{
				return;
			}

			InitListeners();

			_hasInited = true;
		}

		public static void InitListeners()
		{
			Messenger.AddListener<NEnemyKilled>(OnEnemyKilled);
			Messenger.AddListener<NTogglePlayerPuke>(OnTogglePlayerPuke);
			Messenger.AddListener<NSuperSecretPickup>(OnSuperSecretPickup);
			Messenger.AddListener<CTriggerPlayerDeath>(OnTriggerDeath);
			Messenger.AddListener<NPoolFull>(OnPoolFull);
			Messenger.AddListener<NPlayerStandingStill>(OnPlayerStandingStill);
			Messenger.AddListener<NLevelLoaded>(OnLevelLoaded);
			Messenger.AddListener<ASwimming>(OnPlayerSwimming);
			Messenger.AddListener<NPlayerJump>(OnPlayerJump);
			Messenger.AddListener<NPlayerChangeDirection>(OnPlayerChangeDirection);
		}

		public static void CheckForEndOfLevelAchievements(NPostScore resultData)
		{
			// Super Completionist
			if (SaveManager.CheckSuperCompletionist(20))
			{
				DispatchAchievment("SuperCompletionist");
			}

			// NuggetMaster (get 2000 coins in total)
			if (SaveManager.GetStatNumCoins() >= 2000)
			{
				DispatchAchievment("NuggetMaster");
			}

			// Egg Master (save 100 eggs in total)
			if (SaveManager.GetStatNumEggs() >= 100)
			{
				DispatchAchievment("EggMaster");
			}

			// Kill Master (kill 5 enemies in one level)
			if (StatsManager.numEnemiesKilledOnCurrentLevel >= 5)
			{
				DispatchAchievment("KillMaster");
			}

			// High Score Master (get highscore under reference time)
			if (SaveManager.GetHighscoreTimeCurrentLevel() < 60f)
			{
				DispatchAchievment("HighScoreMaster");
			}

			// Playthrough Master
			if (SaveManager.GetPlayThroughsCurrentLevel() >= 10)
			{
				DispatchAchievment("PlaythroughMaster");
			}

			// Star Master
			CheckForStarManAchievment(resultData.numStars);
			// Game Master X
			CheckForSuperSecretLevelAchievement();
			// No Nuggets
			CheckForNoCoinsAchievement(resultData.numCoins);
		}

		/// <summary>
		/// Returns true and awards LevelCompletionist only when there are at least 50 coins, the
		/// egg count passes StatsManager's egg completionist check and the secret was found. The
		/// first condition that fails returns false.
		/// </summary>
		public static bool CheckForLevelCompletionist(int numCoins, int numEggs, bool isSecretFound)
		{
			if (numCoins < 50)
			{
				return false;
			}

			if (!StatsManager.CheckCompletionistType(CompletionistTypes.Egg, numEggs))
			{
				return false;
			}

			if (!isSecretFound)
			{
				return false;
			}

			DispatchAchievment("LevelCompletionist");
			return true;
		}

		/// <summary>
		/// Disabled achievements are only logged and ids that are already registered are ignored. A
		/// new id is saved along with whether the service was connected, and then unlocked online
		/// if connected. The id is passed on unprefixed, because GameServerManager adds the service
		/// prefix itself.
		/// </summary>
		private static void DispatchAchievment(string id)
		{
			if (!_isAchievementsEnabled)
			{
				D.Log("Internal achievement achieved :: " + id);
				return;
			}

			if (SaveManager.GetIsAchievementRegistered(id))
			{
				D.Log("Achievement already achieved :: " + id);
				return;
			}

			D.Log("Achievement achieved :: " + id);
			SaveManager.RegisterAchievement(id, GameServerManager.IsConnectedToGameServices);
				
			if (GameServerManager.IsConnectedToGameServices)
			{
				GameServerManager.GiveAchievement(id);
			}
		}

		private static void CheckForStarManAchievment(int numStars)
		{
			if (numStars == 3)
			{
				DispatchAchievment("StarMaster");
			}
		}

		private static void CheckForSuperSecretLevelAchievement()
		{
			string levelID = LoadManager.currentLevel.levelID;

			if (levelID == "supersecret_rocket")
			{
				DispatchAchievment("GameMaster1");
			}
			else if (levelID == "supersecret_clouds")
			{
				DispatchAchievment("GameMaster2");
			}
			else if (levelID == "supersecret_gripsandbeaks")
			{
				DispatchAchievment("GameMaster3");
			}
			else if (levelID == "supersecret_ridiculous")
			{
				DispatchAchievment("GameMaster4");
			}
			else if (levelID == "supersecret_supervomitboy")
			{
				DispatchAchievment("GameMaster5");
			}
		}

		private static void CheckForNoCoinsAchievement(int numCoins)
		{
			if (numCoins == 0)
			{
				DispatchAchievment("NoNuggets");
			}
		}

		private static void OnEnemyKilled(NEnemyKilled msg)
		{
			DispatchAchievment("FirstKill");
			// Once FirstKill has fired, later kills no longer reach this handler.
			Messenger.RemoveListener<NEnemyKilled>(OnEnemyKilled);
		}

		private static void OnTogglePlayerPuke(NTogglePlayerPuke msg)
		{
			// Counts puke starts, not puke time. Because OnLevelLoaded resets the counter, the
			// 100th start within one level awards Jumpman. _hasTriggeredJumpman is never reset, so
			// the award fires at most once per session.
			if (msg.isStarting)
			{
				_playerPukeCounter++;

				if (!_hasTriggeredJumpman && _playerPukeCounter >= 100f)
				{
					_hasTriggeredJumpman = true;
					DispatchAchievment("Jumpman");
				}
			}
		}

		private static void OnPlayerJump(NPlayerJump msg)
		{
			// A jump resets the swim timer, so SwimMaster needs 30 seconds of swimming without
			// jumping.
			_playerSwimmingDuration = 0f;
		}

		private static void OnSuperSecretPickup(NSuperSecretPickup msg)
		{
			DispatchAchievment("FirstSecret");
			Messenger.RemoveListener<NSuperSecretPickup>(OnSuperSecretPickup);
		}

		private static void OnTriggerDeath(CTriggerPlayerDeath msg)
		{
			// A death with no source breaks the chain of repeat deaths.
			if (msg.source == null)
			{
				_playerKillerCount = 0;
				_prevPlayerKiller = null;
				return;
			}

			// Dying three times in a row to the same source gives counts 1, 2 and 3, and
			// RepeatDeath is awarded on the third; a different source restarts the count at 1.
			if (msg.source == _prevPlayerKiller)
			{
				_playerKillerCount++;
			}
			else
			{
				_playerKillerCount = 1;
				_prevPlayerKiller = msg.source;
			}

			if (_playerKillerCount >= 3)
			{
				DispatchAchievment("RepeatDeath");
			}

			// Dying to an EggShooterBullet awards BulletDeath regardless of the repeat count.
			if (msg.source.GetComponent<EggShooterBullet>() != null)
			{
				DispatchAchievment("BulletDeath");
			}
		}

		private static void OnPoolFull(NPoolFull msg)
		{
			DispatchAchievment("FullPool");
			Messenger.RemoveListener<NPoolFull>(OnPoolFull);
		}

		private static void OnPlayerStandingStill(NPlayerStandingStill msg)
		{
			// Durations under 60 are ignored and the listener stays subscribed.
			if (msg.duration >= 60f)
			{
				DispatchAchievment("StandingStill");
				Messenger.RemoveListener<NPlayerStandingStill>(OnPlayerStandingStill);
			}
		}

		private static void OnLevelLoaded(NLevelLoaded msg)
		{
			_changeDirectionCounter = 0;
			_playerSwimmingDuration = 0f;
			_playerPukeCounter = 0f;
		}

		private static void OnPlayerSwimming(ASwimming msg)
		{
			// Only Gilbert's swimming counts. Time.deltaTime is added once per message, so the
			// total tracks seconds only if the message arrives once per frame.
			if (msg.characterID == CharacterID.Gilbert)
			{
				_playerSwimmingDuration += Time.deltaTime;

				if (_playerSwimmingDuration >= 30f)
				{
					DispatchAchievment("SwimMaster");
					Messenger.RemoveListener<ASwimming>(OnPlayerSwimming);
				}
			}
		}
		
		private static void OnPlayerChangeDirection(NPlayerChangeDirection msg)
		{
			// The counter resets on each level load, so the 200th direction change within a single
			// level awards the achievement.
			_changeDirectionCounter++;

			if (_changeDirectionCounter >= 200)
			{
				DispatchAchievment("ChangeDirectionMaster");
				Messenger.RemoveListener<NPlayerChangeDirection>(OnPlayerChangeDirection);
			}
		}
	}
}
