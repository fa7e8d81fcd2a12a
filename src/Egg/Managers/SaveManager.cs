namespace Egg.Managers {

	using UnityEngine;
	using SimpleJSON;
	using SollaVik;
	using System.Collections.Generic;

	public static class SaveManager {

		#region CONSTANTS

		/// <summary>
		/// All progress and settings live in one JSON document under this single PlayerPrefs key.
		/// Save rewrites the whole string each time.
		/// </summary>
		private const string SETTINGS_PATH = "settingsData";
		private const string SETTINGS_FILENAME = "SettingsData";
		private const string LEVEL_DEFAULT_DATA_FILENAME = "SaveDataNewLevel";
		
		private const string NODE_ACTIVE_LEVEL = "currentActiveLevel";
		private const string NODE_LEVEL_ID = "levelID";
		private const string NODE_ACTIVATED = "isActivated";
		private const string NODE_HIGHSCORE = "highscoreTime";
		private const string NODE_STARS = "numStars";
		private const string NODE_FOUND_SECRET = "hasFoundSecret";
		private const string NODE_COINS = "numCoins";
		private const string NODE_REQUIRED_LEVEL = "isRequiredLevelComplete";
		private const string NODE_REQUIRED_STARS = "isRequiredStarsComplete";
		private const string NODE_EGGS = "numEggs";
		private const string NODE_ENEMY_KILLS = "numEnemyKills";
		private const string NODE_SECRETS_FOUND = "numSecretsFound";
		private const string NODE_TOTAL_DURATION = "totalDuration";
		private const string NODE_SECRET_IDS = "secretFoundLevels";
		private const string NODE_COMPLETIONIST = "isCompletionist";
		private const string NODE_PLAY_THROUGHS = "numPlayThroughs";
		private const string NODE_SUBMITTED = "isSubmitted";
		private const string NODE_ACHIEVEMENT_ID = "achievementID";

		#endregion

		static string _defaultLevelData;
		static JSONNode _saveData;
		static JSONNode _settingsData;
		static JSONNode _baseStats;
		static JSONNode _levelStats;
		static JSONArray _achievementStats;

		/// <summary>
		/// Reading this creates the first level's entry if it is missing. A stored time of -1
		/// counts as never finished.
		/// </summary>
		public static bool hasPlayedFirstLevel { get {
			JSONNode node = GetLevelData (LevelDataManager.GetLevelData(0).levelID);
			float highscore = GetHighscoreTime (node);
			return (highscore != -1f);
		}}

		static bool _hasInited = false;

		static int    _numLevelStars = 0;

		static Dictionary<string, JSONNode> _levelStatPerID = new Dictionary<string, JSONNode>();
		static Dictionary<string, JSONNode> _achievementStatPerID = new Dictionary<string, JSONNode>();

		/// <summary>
		/// Used by SetBool. OnlySetForTrue makes a flag sticky once set, so a later run without the
		/// pickup cannot clear it.
		/// </summary>
		enum BoolStates { None, OnlySetForTrue, OnlySetForFalse }

		// public Methods - Settings preferences

		public static string settingsLanguage { get { Init(); return _settingsData["language"]; } }

		/// <summary>
		/// The getters do not call Init and fall back to defaults until settings are loaded. The
		/// setters need Init to have run, and they do not save, so call Save afterwards.
		/// </summary>
		public static bool   isSettingsPlaySound    { 
			get { 
				if (_settingsData == null || _settingsData["playSound"] == null) 
					return true; 
				return _settingsData["playSound"].AsBool; 
			} 
			set {
				_settingsData["playSound"].AsBool = value;
			} 
		}

		public static bool   isSettingsPlayMusic    { 
			get { 
				if (_settingsData == null || _settingsData["playMusic"] == null) 
					return true; 
				return _settingsData["playMusic"].AsBool; 
			} 
			set {
				_settingsData["playMusic"].AsBool = value;
			} 
		}
		public static bool   isSettingsGameTimer { 
			get { 
				if (_settingsData == null || _settingsData["showGameTimer"] == null) 
					return false; 
				return _settingsData["showGameTimer"].AsBool; 
			} 
			set {
				_settingsData["showGameTimer"].AsBool = value;
			} 
		}
		/// <summary>
		/// The built-in default settings have no showGhost entry, so this stays false until it is
		/// set.
		/// </summary>
		public static bool   isSettingsGhost { 
			get { 
				if (_settingsData == null || _settingsData["showGhost"] == null) 
					return false; 
				return _settingsData["showGhost"].AsBool; 
			} 
			set {
				_settingsData["showGhost"].AsBool = value;
			} 
		}

		// public Methods - Save Data

		public static int numUniqueLevelStars { get { return _numLevelStars; }}

		/// <summary>
		/// Load saved data or instantiate fresh save data, based on default "SaveDataNewLevel",
		/// to retreive levelData
		/// </summary>
		public static void Init() {
			// The flag is set before any work so that GetLevelData, which calls Init while
			// _defaultLevelData is null, returns at once instead of re-entering.
			if (_hasInited) { return; }
			_hasInited = true;

			if (PlayerPrefs.HasKey( SETTINGS_PATH )) {
				string saveString = PlayerPrefs.GetString ( SETTINGS_PATH );
				_saveData = JSON.Parse( saveString );
			} else {
                var settingsFile =  Resources.Load<TextAsset>( SETTINGS_FILENAME );
				_saveData = JSON.Parse( settingsFile.text );
			}

			_settingsData = _saveData ["settings"];
			if (_settingsData == null) {
				// Used only when the stored document has no settings node. Values are strings and
				// read back through AsBool.
				_saveData["settings"] = JSON.Parse("{\"language\" : \"GBR\", \"playSound\" : \"true\", \"playMusic\" : \"true\", \"showGameTimer\" : \"false\"}");
				_settingsData = _saveData ["settings"];
			}
			_baseStats = _saveData ["stats"];
			_levelStats = _baseStats ["levelStats"];
			JSONArray levelStats = _levelStats ["saveDataPerLevel"].AsArray;
			int n = levelStats.Count;
			for (int i = 0; i < n; i++) {
				JSONNode node = levelStats[i];
				// Level IDs in saveDataPerLevel must be unique. A duplicate makes Dictionary.Add
				// throw and leaves Init half done.
				_levelStatPerID.Add( node[NODE_LEVEL_ID], node );
			}

			// Cache Achievements as well!
			if (AchievementManager.isAchievementsEnabled) {
				// Only cached when achievements are enabled. Otherwise _achievementStats stays
				// null and the ID lookup stays empty.
				_achievementStats = _baseStats["achievementStats"].AsArray;
				levelStats = _achievementStats;
				n = levelStats.Count;
				for (int i = 0; i < n; i++) {
					JSONNode node = levelStats[i];
					_achievementStatPerID.Add( node[NODE_ACHIEVEMENT_ID], node );
				}
			}
				
            // This must be loaded before the GetLevelData call below, which builds missing entries
            // from this template.
            var defaultLevelFile = Resources.Load<TextAsset>( LEVEL_DEFAULT_DATA_FILENAME );
            _defaultLevelData = defaultLevelFile.text;

			JSONNode firstLevelData = GetLevelData( LevelDataManager.GetLevelData(0).levelID );
			if (!GetIsActivated(firstLevelData)) { // @hack - to ensure first level is activated
				SetBool( firstLevelData, NODE_ACTIVATED, true );
				Save();
			}

			InitListeners();
		}

		/// <summary>
		/// Drops the cached nodes and lookups and builds them again from the stored data.
		/// </summary>
		private static void Reinit() {
			_hasInited = false;
			_levelStatPerID.Clear();
			_achievementStatPerID.Clear();
			Init();
		}

		public static void InitListeners() {
			Messenger.AddListener<Egg.Messages.NPostScore>( OnPostScore );
			Messenger.AddListener<Egg.Messages.NSuperSecretPickup>( OnSuperSecretPickup );
			Messenger.AddListener<Egg.Messages.NScoreSubmittedSuccessfully>( OnHighscoreSubmitted );
			Messenger.AddListener<Egg.Messages.NConnectedGameService>( OnConnectedGameService );
			Messenger.AddListener<Egg.Messages.NTextManagerLoadComplete>( OnTextManagerLoadComplete );
		}

		/// <summary>
		/// Gets the current active level's stored playerprefs string; if null, then it is LevelSelect
		/// </summary>
		/// <returns>The active level's playerprefs key.</returns>
		public static string GetCurrentActiveLevel() {
			Init();
			string levelID = _levelStats[NODE_ACTIVE_LEVEL];
			// An empty string is treated like no active level, so callers get null.
			return levelID != string.Empty ? levelID : null;
		}
		public static void    SetCurrentActiveLevel(string levelID, bool isOverwriting = true) {
			Init();
			string currentID = _levelStats[NODE_ACTIVE_LEVEL];
			// With isOverwriting false, an existing non-empty level ID is kept and nothing is
			// saved.
			if (!isOverwriting && currentID != null && currentID != string.Empty) { return; }
			_levelStats[NODE_ACTIVE_LEVEL] = levelID;
			Save();
		}

		public static void ResetSaveData() {
            // DeleteAll removes every PlayerPrefs key, not only the save data key.
            PlayerPrefs.DeleteAll();
            _saveData = SimpleJSON.JSON.Parse ( Resources.Load<TextAsset>( SETTINGS_FILENAME ).text );
			// The cached nodes and lookups are built again from the new data, which Init saves
			// with the first level open.
			Reinit();
		}

		/// <summary>
		/// Turn the required conditions for all levels to be unlocked; used for testing
		/// </summary>
		public static void EnableAllLevels() {
			Init();
			int n = LevelDataManager.GetLevelCount();
			for (int i = 0; i < n; i++) {
				JSONNode node = GetLevelData( LevelDataManager.GetLevelData(i).levelID );
				SetBool( node, NODE_ACTIVATED, true );
				SetBool( node, NODE_REQUIRED_LEVEL, true );
				SetBool( node, NODE_REQUIRED_STARS, true );
			}
			// Logs the full document, as this is a bulk change.
			Save( true );
		}

		public static void ResetSecretLevels() {
			Init();
			int n = LevelDataManager.GetLevelCount();
			for (int i = 0; i < n; i++) {
				LevelData level = LevelDataManager.GetLevelData(i);
				// Levels with a negative numRequiredStars are skipped. Everything else is reset
				// without saving, then saved once below.
				if (level.numRequiredStars < 0) { continue; }

				ResetLevel( i, false );
			}
			Save ();
		}

		public static void ResetLevel( int index, bool isSaving = true) {
			int n = LevelDataManager.GetLevelCount();
			// An index past the last level is ignored.
			if (index >= n) { return; }
			LevelData level = LevelDataManager.GetLevelData( index );
			JSONNode node = GetLevelData ( level.levelID );

			// @note - either entirely wipe all progress
			SetBool( 		node, NODE_ACTIVATED, 			false );
			// SetLowerFloat with -1 replaces any positive time, which returns the level to the
			// never-finished state.
			SetLowerFloat( 	node, NODE_HIGHSCORE, 			-1 );
			SetLowerInt( 	node, NODE_STARS,				0 );
			SetBool( 		node, NODE_FOUND_SECRET,		false );
			SetLowerInt( 	node, NODE_COINS,				0 );
			SetLowerInt( 	node, NODE_EGGS,				0 );
			SetBool(		node, NODE_COMPLETIONIST,		false );
			SetLowerInt( 	node, NODE_PLAY_THROUGHS,		0 );
			SetBool( 		node, NODE_REQUIRED_LEVEL,		false );
			SetBool( 		node, NODE_REQUIRED_STARS,		false );
			if (isSaving) { Save(); }
		}

		public static void ResetStatsData() {

		}

		/// <summary>
		/// Gets the level saved data node
		/// </summary>
		/// <returns>The level data.</returns>
		/// <param name="levelID">Level I.</param>
		/// <param name="isGeneratingEntry">If set to <c>true</c> then creates a new entry if does not exist.</param>
		public static JSONNode GetLevelData( string levelID, bool isGeneratingEntry = true ) {
			// A null ID returns null and never creates an entry.
			if (levelID == null) return null;
			if (_defaultLevelData == null) Init();

			if (_levelStatPerID != null && _levelStatPerID.ContainsKey( levelID )) { return _levelStatPerID[levelID]; }
			// With isGeneratingEntry false, a missing level returns null and the document is left
			// untouched.
			if (!isGeneratingEntry) { return null; }

			var levelStats = JSON.Parse(_defaultLevelData);
			if (levelID != null) {
				levelStats[NODE_LEVEL_ID] = levelID;
				// A new entry is marked submitted so OnConnectedGameService never posts its
				// unplayed default time.
				levelStats[NODE_SUBMITTED].AsBool = true; // @hack - to never submit blank submissions
				// The entry is added both to the lookup and to the saved array so the next Save
				// writes it. It is not saved here.
				_levelStatPerID.Add( levelID, levelStats );

				JSONArray saveDataPerLevel = _levelStats ["saveDataPerLevel"].AsArray;
				saveDataPerLevel.Add( levelStats );
			}

			return levelStats;
		}

		/// <summary>
		/// Gets the stat node for num coins.
		/// </summary>
		/// <returns>The stat node for num coins.</returns>
		public static int GetStatNumCoins() {
            // The stat getters read totals across all runs. They do not call Init, so Init must
            // already have run.
            return _baseStats[NODE_COINS].AsInt;
        }

		/// <summary>
		/// Gets the stat node for num eggs.
		/// </summary>
		/// <returns>The stat node for num eggs.</returns>
		public static int GetStatNumEggs() {
            return _baseStats[NODE_EGGS].AsInt;
        }

		/// <summary>
		/// Gets the stat node for num stars.
		/// </summary>
		/// <returns>The stat node for num stars.</returns>
     	public static int GetStatNumStars() {
            return _baseStats[NODE_STARS].AsInt;
        }

		/// <summary>
		/// Gets the stat node for num enemy kills.
		/// </summary>
		/// <returns>The stat node for num enemy kills.</returns>
		public static int GetStatNumEnemyKills() {
			return GetNumEnemyKills ( _baseStats );
		}

		/// <summary>
		/// Gets the stat node for num secrets found.
		/// </summary>
		/// <returns>The stat node for num secrets found.</returns>
		public static int GetStatNumSecretsFound() {
			return GetNumSecretsFound ( _baseStats );
		}

		/// <summary>
		/// Gets the stat node for total play duration.
		/// </summary>
		/// <returns>The stat node for total play duration.</returns>
		public static float GetStatTotalPlayDuration() {
			return GetTotalPlayDuration ( _baseStats );
		}

		// ==== Level Specific ==== 

		public static bool GetIsActivated( JSONNode node ) {
			return node[NODE_ACTIVATED].AsBool;
		}
		public static void SetIsActivated( JSONNode node, bool isActivated ) {
			SetBool( node, NODE_ACTIVATED, isActivated );
		}

		public static float GetHighscoreTimeCurrentLevel() {
			JSONNode node = GetLevelData ( LoadManager.currentLevel.levelID );
			return GetHighscoreTime( node );
		}
		public static float GetHighscoreTime( JSONNode node ) {
			// -1 is the no-time value. CheckUnlockNewLevel and CheckLevelRequiredComplete also
			// reject 0.
			return node[NODE_HIGHSCORE].AsFloat;
		}
		public static int   GetNumStars( JSONNode node ) {
            return node[NODE_STARS].AsInt;
		}
		public static int   GetNumEnemyKills( JSONNode node ) {
			return node[NODE_ENEMY_KILLS].AsInt;
		}
		public static int   GetNumSecretsFound( JSONNode node ) {
			return node[NODE_SECRETS_FOUND].AsInt;
		}
		public static float GetTotalPlayDuration( JSONNode node ) {
			return node[NODE_TOTAL_DURATION].AsFloat;
		}
		public static bool  GetHasFoundSecret( JSONNode node ) {
			return node[NODE_FOUND_SECRET].AsBool;
		}
		public static int   GetNumCoins( JSONNode node ) {
            return node[NODE_COINS].AsInt;
		}
		public static int   GetNumEggs( JSONNode node ) {
            return node[NODE_EGGS].AsInt;
		}
		public static bool  GetCompletionist( JSONNode node ) {
			return node[NODE_COMPLETIONIST].AsBool;
		}
		public static int	GetNumPlayThroughs( JSONNode node ) {
			return node[NODE_PLAY_THROUGHS].AsInt;
		}

		public static void SetIsRequiredLevelComplete( JSONNode node, bool isActivated ) {
			SetBool( node, NODE_REQUIRED_LEVEL, isActivated );
		}
		public static bool GetIsRequiredLevelComplete( JSONNode node ) {
			return node[NODE_REQUIRED_LEVEL].AsBool;
		}
		public static void SetIsRequiredStarsComplete( JSONNode node, bool isActivated ) {
			SetBool( node, NODE_REQUIRED_STARS, isActivated );
		}
		public static bool GetIsRequiredStarsComplete( JSONNode node ) {
			return node[NODE_REQUIRED_STARS].AsBool;
		}

		public static int GetPlayThroughsCurrentLevel() {
			JSONNode node = GetLevelData ( LoadManager.currentLevel.levelID );
			return node[NODE_PLAY_THROUGHS].AsInt;
		}

		/// <summary>
		/// Checks whether total number of already completed levels is equal to (or greater than) passed value
		/// </summary>
		/// <returns>The super completionist, whether total levels is greater/equal to passed parameter</returns>
		/// <param name="targetCount">Target count.</param>
		public static bool CheckSuperCompletionist( int targetCount ) {
			int n = LevelDataManager.GetLevelCount ();
			int numCompleted = 0;
			JSONNode node;

			for (int i = 0; i < n; i++) {
				// Passing false means levels never played are skipped instead of being created. A
				// targetCount of 0 or less is always met.
				node = GetLevelData( LevelDataManager.GetLevelData( i ).levelID, false);
				if (node != null && GetCompletionist( node )) {
					numCompleted++;
				}
			}
			return numCompleted >= targetCount;
		}

		/// <summary>
		/// Determines if has received achievement for specified game service
		/// </summary>
		/// <returns><c>true</c> if has received achievement the specified id; otherwise, <c>false</c>.</returns>
		/// <param name="id">Identifier.</param>
		public static bool GetIsAchievementRegistered( string id ) {
			// A missing ID gets a new unsubmitted entry added to the array, so this query can grow
			// the document.
			JSONNode node = GetAchievementData( id );
			if (node != null && node[NODE_SUBMITTED].AsBool) { return true; }
			return false;
		}

		/// <summary>
		/// Sets whether an achievement's target score has been achieved and/or submitted to the game service
		/// </summary>
		/// <param name="id">Identifier.</param>
		/// <param name="isSubmitted">Is submitted.</param>
		public static void RegisterAchievement( string id, bool isSubmitted ) {
			JSONNode node = GetAchievementData( id );
			SetBool( node, NODE_SUBMITTED, isSubmitted );
			Save();
		}

		// === WHOLE GAME ===

		/// <summary>
		/// Checks whether the previous level has been completed; is set after level results are submitted for score
		/// </summary>
		/// <returns><c>true</c>, if required level is complete, <c>false</c> otherwise.</returns>
		/// <param name="levelID">Level I.</param>
		public static bool   CheckLevelRequiredComplete( string levelID ) {
			LevelData levelData;
			// An unknown level ID, or an unknown required level, returns false without writing any
			// flag.
			if (LevelDataManager.GetLevelData(levelID, out levelData)) {
				string requiredLevelID = levelData.requiredLevelToStart;
				// A level with no required level is always open.
				if (requiredLevelID == null || requiredLevelID == string.Empty) { return true; } // @note - opens up the first level, always
				LevelData requiredLevelData;
				if (LevelDataManager.GetLevelData(requiredLevelID, out requiredLevelData)) {
					JSONNode node = GetLevelData ( requiredLevelData.levelID );
					bool isActivated 		= GetIsActivated( node );
					float highscoreTime 	= GetHighscoreTime( node );
					// The required level counts as done only when it is activated and its time is
					// above 0, so -1 and 0 both fail. The flag is written either way but not
					// saved.
					if ( isActivated && highscoreTime > 0) { 
						SetBool( GetLevelData( levelData.levelID ), NODE_REQUIRED_LEVEL, true );
						return true;
					} else {
						SetBool( GetLevelData( levelData.levelID ), NODE_REQUIRED_LEVEL, false );
						return false;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Checks whether new levels should be unlocked based on level completion (in order)
		/// </summary>
		public static void   CheckUnlockNewLevel( ref bool isTriggeringSecretLevels, int debugNumStars = -1 ) {
			isTriggeringSecretLevels = false;
			int n = LevelDataManager.GetLevelCount ();
			// This ends up as the index after the last completed level in list order. For example,
			// with 5 levels where 0 and 2 are done, it is 3, even though level 1 is unfinished.
			int highestLevel = -1;
			_numLevelStars = 0;
			List<int> sceneIndexesOfRequiredLevels = new List<int>();
			List<int> sceneIndexesOfRequiredStars = new List<int>();
			for (int i = 0; i < n; i++) {
				LevelData level = LevelDataManager.GetLevelData(i);
				JSONNode node = GetLevelData( level.levelID );
				if (GetIsActivated( node ) && GetHighscoreTime( node ) > 0) {
					highestLevel = (i + 1); 
					// The star total counts completed levels only, and it is what
					// numUniqueLevelStars returns.
					_numLevelStars += GetNumStars( node );
				}
				if (level.requiredLevelToStart != null && level.requiredLevelToStart != string.Empty) {
					sceneIndexesOfRequiredLevels.Add ( i );
				} else { // automatically activate first level
					SetBool( GetLevelData( level.levelID ), NODE_REQUIRED_LEVEL, true );
				}
				if (level.numRequiredStars > 0) { sceneIndexesOfRequiredStars.Add ( i ); }
			}

			if (debugNumStars != -1) { // @hack
				_numLevelStars = debugNumStars;
			}

			int m = sceneIndexesOfRequiredLevels.Count;
			for (int i = 0; i < m; i++) {
				LevelData level = LevelDataManager.GetLevelData( sceneIndexesOfRequiredLevels[i] );
				JSONNode node = GetLevelData( level.levelID );

				// The stored flag must be read before CheckLevelRequiredComplete overwrites it.
				// Only then does the comparison detect a requirement met for the first time.
				bool hasCheckedPreviousCompletion = GetIsRequiredLevelComplete( node );
				bool isHavingPreviousCompletion   = CheckLevelRequiredComplete( level.levelID );
				bool isLevelInactive              = !GetIsActivated( node );
				if ( !hasCheckedPreviousCompletion /*has NOT checked whether any of the required_level for level_i has been completed*/ 
					 && isHavingPreviousCompletion /*has next_level.RequiredLevelToStart*/
					 && isLevelInactive /*is not activated*/) {
					isTriggeringSecretLevels = true; // For automatically allowing pickups, as is at the end of every level
				}
			}

			m = sceneIndexesOfRequiredStars.Count;
			for (int i = 0; i < m; i++) {
				LevelData level = LevelDataManager.GetLevelData( sceneIndexesOfRequiredStars[i] );
				JSONNode node = GetLevelData( level.levelID );
				if (level.numRequiredStars <= _numLevelStars) {
					// Star requirements are only ever switched on here, never cleared.
					SetBool( node, NODE_REQUIRED_STARS, true );
				}
			}

			// At most one level, the one after the highest completed, is activated per call. It
			// needs both its level flag and enough stars.
			if (highestLevel != -1 /*has more than first level finished*/
				&& highestLevel  < n /*highest level finished is not the maximum*/) {

				LevelData nextLevel = LevelDataManager.GetLevelData(highestLevel);
				JSONNode nextLevelData = GetLevelData( nextLevel.levelID );

					if (!GetIsRequiredLevelComplete( nextLevelData ) 
						|| nextLevel.numRequiredStars > _numLevelStars) { 
						// Saved with logging so the flags written above are kept even when nothing
						// is unlocked.
						Save( true ); // ensure required stars and level completions are saved 
						return; }
					SetBool( nextLevelData, NODE_ACTIVATED, true );
					Save (); // since there is no PostScore to save this activation
			}
		}

		/// <summary>
		/// To overwrite save data from ResourceDataLoader, given script-built data replaces entire hierarchy
		/// </summary>
		/// <param name="overwriteData">Overwrite data.</param>
		public static void   OverwriteSaveData( JSONNode overwriteData ) {
			// The whole tree is replaced and saved at once with logging, then the cached nodes and
			// lookups are built again from it.
			_saveData = overwriteData;
			Save(true);
			Reinit();
		}

		// PlayerPrefs Manipulations
		public static void Save( bool isLogging = false ) {
			if (isLogging) {
				D.Log("SAVING settings data => "+_saveData.ToString());
			}
            PlayerPrefs.SetString( SETTINGS_PATH, _saveData.ToString() );
            // Flushes PlayerPrefs to disk rather than waiting for the application to quit.
            PlayerPrefs.Save();
		}

		// Message Received
		static void SetStatsData( Egg.Messages.NPostScore msg ) {
			// Totals add every run, replays included. Per-level bests are kept separately in
			// SetLevelData.
			SetIncrementingFloat( _baseStats, NODE_TOTAL_DURATION, msg.duration );
			SetIncrementingInt( _baseStats, NODE_COINS, msg.numCoins );
			SetIncrementingInt( _baseStats, NODE_EGGS, msg.numGoldenEggs );
			SetIncrementingInt( _baseStats, NODE_STARS, msg.numStars );
			// Read before the next NLevelLoaded clears StatsManager's kill list.
			SetIncrementingInt( _baseStats, NODE_ENEMY_KILLS, StatsManager.numEnemiesKilledOnCurrentLevel );
			if (msg.hasFoundSecret) {
				SetIncrementingInt( _baseStats, NODE_SECRETS_FOUND, 1 );
			}
		}

		static void SetLevelData( string levelID, Egg.Messages.NPostScore msg ) {
			LevelData levelData;
			LevelDataManager.GetLevelData(levelID, out levelData);

			JSONNode levelStats = GetLevelData( levelID );
			// The previous best is captured before SetLowerFloat so the check below compares
			// against the old time.
			float highscoreTime = GetHighscoreTime( levelStats );
			float newHighscoreTime = msg.timeScore;

			SetBool( 		levelStats, NODE_ACTIVATED, 		true );
			SetLowerFloat( 	levelStats, NODE_HIGHSCORE, 		newHighscoreTime );
			SetHigherInt( 	levelStats, NODE_STARS,				msg.numStars );
			SetBool( 		levelStats, NODE_FOUND_SECRET,		msg.hasFoundSecret, BoolStates.OnlySetForTrue );
			SetHigherInt( 	levelStats, NODE_COINS,				msg.numCoins );
			SetHigherInt( 	levelStats, NODE_EGGS,				msg.numGoldenEggs );
			// Play-throughs count every posted score, not only improvements.
			SetIncrementingInt( levelStats, NODE_PLAY_THROUGHS,		1 );

			// GoogleAnalytics
			GoogleAnalytics.Client.SendUserTimingHit("LevelComplete", LoadManager.currentLevel.levelID, Mathf.FloorToInt(msg.timeScore*1000), "CompleteTime");
            GoogleAnalytics.Client.SendEventHit("Level", LoadManager.currentLevel.levelID, "Complete", -1, false);
            GoogleAnalytics.Client.SendEventHit("Level", LoadManager.currentLevel.levelID, "Nuggets", msg.numCoins, false);
            GoogleAnalytics.Client.SendEventHit("Level", LoadManager.currentLevel.levelID, "Eggs", msg.numGoldenEggs, false);
            GoogleAnalytics.Client.SendEventHit("Level", LoadManager.currentLevel.levelID, "Stars", msg.numStars, false);

			// On a first finish or a faster time, the level is marked unsubmitted until
			// NScoreSubmittedSuccessfully arrives. Until then, OnConnectedGameService resends it.
			if (highscoreTime == -1f || newHighscoreTime < highscoreTime) {
				levelStats[NODE_SUBMITTED].AsBool = false;
				GameServerManager.SubmitHighscore( GetHighscoreTime( levelStats ), LoadManager.currentLevel.levelID );
			}
			if (!GetCompletionist( levelStats)) {
				// Uses the best stored coins, eggs and secret, which may come from different runs.
				// Once set to true, it stays true.
				bool isCompletionist = AchievementManager.CheckForLevelCompletionist( GetNumCoins( levelStats ), GetNumEggs( levelStats ), GetHasFoundSecret( levelStats ) );
				SetBool( levelStats, NODE_COMPLETIONIST, isCompletionist, BoolStates.OnlySetForTrue );
			}
		}

		// Helpers to convert values and set them
		static void SetIncrementingFloat( JSONNode data, string statID, float value ) {
			data[statID].AsFloat = data[statID].AsFloat + value;
		}
		static void SetIncrementingInt( JSONNode data, string statID, int value ) {
			data[statID].AsInt = data[statID].AsInt + value;
		}

		static void SetHigherFloat( JSONNode data, string statID, float value ) {
			float dataValue = data[statID].AsFloat;
			if (value > dataValue) { data[statID].AsFloat = value; }
		}
		static void SetHigherInt( JSONNode data, string statID, int value ) {
			int dataValue = data[statID].AsInt;
			if (value > dataValue) { data[statID].AsInt = value; }
		}

		static void SetLowerFloat( JSONNode data, string statID, float value ) {
			float dataValue = data[statID].AsFloat;
			// -1 means no value yet and is always replaced. For example, with 42.5 stored, 40.1 is
			// written but 45 is not.
			if (dataValue == -1 || value < dataValue) { data[statID].AsFloat = value; }
		}
		static void SetLowerInt( JSONNode data, string statID, int value ) {
			int dataValue = data[statID].AsInt;
			if (dataValue == -1 || value < dataValue) { data[statID].AsInt = value; }
		}
		static void SetBool( JSONNode data, string statID, bool value, BoolStates state = BoolStates.None ) {
			if (state == BoolStates.None) {
				data[statID].AsBool = value;
			} else if (state == BoolStates.OnlySetForTrue && value) {
				data[statID].AsBool = value;
			} else if (state == BoolStates.OnlySetForFalse && !value) {
				data[statID].AsBool = value;
			}
			if (data[statID] == null) { // @debug
				data[statID].AsBool = value;
			}
		}
		static void AddStringArrayEntry( JSONNode data, string statID, string value, bool shouldEntriesBeUnique = true ) {
			JSONArray array = data[statID].AsArray;
			if (shouldEntriesBeUnique) {
				// Linear scan, so the cost grows with the array length. Duplicates are dropped
				// only when uniqueness is requested.
				int max = array.Count;
				// lame-yet-functional check for uniqueness
				string entry;
				bool hasFoundExistingEntry = false;
				for (int i = 0; i < max; i++) {
					entry = array[i];
					if (entry == value) {
						hasFoundExistingEntry = true;
						break;
					}
				}
				if (!hasFoundExistingEntry) {
					array.Add(value);
				}
			} else {
				array.Add(value);
			}
		}

		static JSONNode GetAchievementData( string id ) {
			if (_achievementStatPerID != null && id != null && _achievementStatPerID.ContainsKey( id )) { return _achievementStatPerID[id]; }
			// An unknown ID becomes a new unsubmitted entry in both the lookup and the saved
			// array. It is not saved here.
			var achievementStats = JSON.Parse("{}");
			achievementStats[NODE_ACHIEVEMENT_ID] = id;
			achievementStats[NODE_SUBMITTED].AsBool = false;
			_achievementStatPerID.Add( id, achievementStats );
			JSONArray array = _achievementStats.AsArray;
			array.Add( achievementStats );
			return achievementStats;
		}

		// Events

		static void OnPostScore( Egg.Messages.NPostScore msg ) {
			// The order matters: totals, then level bests and submission, then achievement checks,
			// then one Save for all of them.
			SetStatsData( msg );
			SetLevelData( LoadManager.currentLevel.levelID, msg );
			AchievementManager.CheckForEndOfLevelAchievements( msg );
			Save();
		}

		static void OnSuperSecretPickup( Egg.Messages.NSuperSecretPickup msg ) {
			// The level ID is recorded once no matter how often the pickup fires. The level flag
			// is saved right away, before the level ends.
			AddStringArrayEntry( _baseStats, NODE_SECRET_IDS, LoadManager.currentLevel.levelID, true );
			JSONNode node = GetLevelData(LoadManager.currentLevel.levelID);
			SetBool( node, NODE_FOUND_SECRET, true );
			Save();
		}

		static void OnHighscoreSubmitted( Egg.Messages.NScoreSubmittedSuccessfully msg ) {
			D.Log( "Successfully set score for level "+msg.levelID );
			// Passing false means a confirmation for an unknown level creates no entry. The
			// document is saved anyway.
			JSONNode levelData = GetLevelData( msg.levelID, false );
			if (levelData != null) {
                D.Log("success!");
				levelData[NODE_SUBMITTED].AsBool = true;
			}
			Save();
		}

		static void OnConnectedGameService( Egg.Messages.NConnectedGameService msg ) {
			//@dependency - assumes the XML order is accurate
			int n = LevelDataManager.GetLevelCount();
			for (int i = 0; i < n; i++) {
				LevelData levelData = LevelDataManager.GetLevelData(i);
				string levelID = levelData.levelID;
				JSONNode postedLevel = GetLevelData( levelID, false);
				// Resends every stored level still marked unsubmitted, using its best time.
				if (postedLevel != null && !postedLevel[NODE_SUBMITTED].AsBool) {
					GameServerManager.SubmitHighscore( GetHighscoreTime( postedLevel ), levelID );
				}
			}

			// @hack - replicated for achievements; probably would be better/tidier to create a ConnectedToGameServiceCommand, but so be it
			if (AchievementManager.isAchievementsEnabled) {
				n = _achievementStats.Count;
				JSONNode achievementStats;
				bool needsSave = false;
				for (int i = 0; i < n; i++) {
					achievementStats = _achievementStats[i];
					if (achievementStats != null && !achievementStats[NODE_SUBMITTED].AsBool) {
						GameServerManager.GiveAchievement( achievementStats[NODE_ACHIEVEMENT_ID] );
						// An achievement is marked submitted as soon as it is handed to
						// GiveAchievement, without waiting for a reply.
						SetBool( achievementStats, NODE_SUBMITTED, true );
						needsSave = true;
					}
				}
				if (needsSave) {
					Save();
				}
			}
		}

		static void OnTextManagerLoadComplete( Egg.Messages.NTextManagerLoadComplete msg ) {
			string prevLanguage = _settingsData["language"];
			_settingsData["language"] = TextManager.currentLanguage.ToString();
			// Saves only when the language actually changed.
			if (prevLanguage != TextManager.currentLanguage.ToString()) {
				Save();
			}
		}
	}
}
