/*
 * Tracks per-level enemy kills and completionist element counts from messenger events. Init
 * registers the four listeners once; a level-load message clears both collections, kill and
 * respawn messages add or remove enemies without duplicates, and register messages count elements
 * per completionist type.
 */
using SollaVik;
using UnityEngine;

namespace Egg.Managers {
  	using System.Collections.Generic;
	using Egg.Messages;
	using Egg.Characters;

	public static class StatsManager {

		/// <summary>
		/// Set only after the listeners are registered, so later Init calls add no duplicate
		/// handlers.
		/// </summary>
		static bool _hasInited = false;

		static List<Characters.Enemy> _killedEnemies = new List<Characters.Enemy>();
		static Dictionary<int, int> _completionistElementsCount = new Dictionary<int, int>();

		// Getters
		public static int  numEnemiesKilledOnCurrentLevel { get { return _killedEnemies.Count; } }

		public static bool isAllEnemiesKilled { get { 
			return CheckCompletionistType( CompletionistTypes.Enemy, numEnemiesKilledOnCurrentLevel );
		} }

		// Init
		public static void Init() {
			if (_hasInited) { return; }
			InitListeners();
			_hasInited = true;
		}

		public static void InitListeners() {
			Messenger.AddListener<NLevelLoaded>( OnLevelLoaded );
			Messenger.AddListener<NEnemyKilled>( OnEnemyKilled );
			Messenger.AddListener<NEnemyRespawned>( OnEnemyRespawned );
			Messenger.AddListener<NRegisterCompletionistElement>( OnRegisterCompletionistElement );
		}

		// exposing generalised functionality test rather than specified statistic (e.g. numEnemiesKilled)
		public static bool CheckCompletionistType( CompletionistTypes type, int value ) {
			int id = (int)type;
			// A type with no registered elements counts as complete, so a level with no enemies
			// gives isAllEnemiesKilled true.
			if (!_completionistElementsCount.ContainsKey( id )) { return true; } // when there are none, automatically true
			// Only exact equality passes; a value above the count returns false.
			if (value == _completionistElementsCount[id]) { return true; }
			return false;
		}

		// make messengers to increment various stats
		static void OnLevelLoaded( NLevelLoaded msg ) {
			_killedEnemies.Clear ();
			_completionistElementsCount.Clear();
		}
		static void OnEnemyRespawned( NEnemyRespawned msg ) {
			// A respawned enemy must be killed again to count.
			if (_killedEnemies.Contains( msg.enemy )) { _killedEnemies.Remove( msg.enemy ); }
		}
		static void OnEnemyKilled( NEnemyKilled msg ) {
			if (!_killedEnemies.Contains( msg.enemy )) { _killedEnemies.Add( msg.enemy ); }
		}
		static void OnRegisterCompletionistElement( NRegisterCompletionistElement msg ) {
			int id = (int)msg.type;
			// The first element of a type starts at 1.
			if (_completionistElementsCount.ContainsKey( id )) { _completionistElementsCount[id]++; } else { _completionistElementsCount.Add( id, 1 ); }
		}
	}
}
