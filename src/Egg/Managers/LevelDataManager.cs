/*
 * Loads level definitions once from the JSON text resource LevelData and turns them into LevelData
 * values. The levelOrder array fixes each level's index and ID, and the fields for an ID are read
 * from the levels object. Lookups by index, scene name or ID call Init first, so the data loads on
 * first use. The balloon letter is the character at the level's index in the superSecretWord
 * string.
 */
using Egg.Manager;
using Egg.Managers;
using Egg.Messages;
using SollaVik;
using SimpleJSON;
using UnityEngine;

namespace Egg.Managers
{
    /// <summary>
    /// The data needed to unlock a gameobject (of any kind)
    /// </summary>
    [System.Serializable]
    public struct LevelData
    {
        /// <summary>
        /// Position of the level ID in levelOrder.
        /// </summary>
        public int index;
        public string levelID;
        public string sceneID;
        public string musicTrack;
        /// <summary>
        /// Falls back to a fixed colour when the JSON value is missing or cannot be parsed.
        /// </summary>
        public Color ghostColor;
        public string requiredLevelToStart;
        public int numRequiredStars;

        /// <summary>
        /// Computed on each read and does not load data itself, so the manager must already be
        /// loaded.
        /// </summary>
        public string baloonLetter
        {
            get
            {
                return LevelDataManager.GetSecretBaloonLetter(index);
            }
        }

        /// <summary>
        /// Quotes every value, including the computed balloon letter.
        /// </summary>
        public override string ToString()
        {
            return "{ \"index\": \""+ index + "\"" +
                "\"levelID\": \"" + levelID + "\"" +
                "\"sceneID\": \"" + sceneID + "\"" +

                "\"baloonLetter\": \"" + baloonLetter + "\"" +
                "\"musicTrack\": \"" + musicTrack + "\"" +
                "\"ghostColor\": \"" + ghostColor + "\"" +
                "\"requiredLevelToStart\": \"" + requiredLevelToStart + "\"" +
                "\"numRequiredStars\": \"" + numRequiredStars + "\" }";
        }
    }

    /// <summary>
    /// The level data manager handles keeping track of each group of levels
    /// this should remain static overtime
    /// </summary>
    public class LevelDataManager
    {
        private const string LEVELDATA_NAME = "LevelData";
        private const string LEVELDATA_ORDER = "levelOrder";
        private const string LEVELDATA_VALIDATOR = "validator";
        private const string LEVELDATA_CHECK = "check";
        private const string LEVELDATA_SECRET = "superSecretWord";
        private const string LEVELDATA_ROOT = "levels";
        private const string LEVELDATA_SCENE = "sceneID";
        private const string LEVELDATA_TRACK = "musicTrack";
        private const string LEVELDATA_COLOR = "ghostColor";
        private const string LEVELDATA_REQ = "requiredLevelToStart";
        private const string LEVELDATA_NUMSTARS = "numRequiredStars";

        /// <summary>
        /// Set even when the validator check fails, so Init never reloads.
        /// </summary>
        public static bool hasLoaded = false;

        static JSONNode _levelData = null;
        static int _levelCount = -1;

        public static void Init()
        {
            if (hasLoaded)
                return;

            // Parsed once; later calls return at the hasLoaded check.
            _levelData = JSON.Parse(Resources.Load<TextAsset>(LEVELDATA_NAME).text);
            _levelCount = _levelData[LEVELDATA_ORDER].AsArray.Count;
            // A missing validator check entry only logs an error, and loading goes on.
            if (_levelData[LEVELDATA_VALIDATOR][LEVELDATA_CHECK] == null)
            {
                D.Err("The levelData json file is not valid");
            }
            hasLoaded = true;
        }

        public static int GetLevelCount()
        {
            Init();
            return _levelCount;
        }

        public static string GetSecretBaloonLetter(int levelIndex)
        {
            // Prefixing string.Empty turns the single character into a string; an index past the
            // word's length throws.
            return string.Empty + _levelData[LEVELDATA_SECRET].Value[levelIndex];
        }

        public static LevelData GetLevelData(int levelIndex)
        {
            Init();
            // The index must lie between 0 and GetLevelCount() - 1.
            string levelID = _levelData[LEVELDATA_ORDER].AsArray[levelIndex];
            
            return GenerateLevelData(levelIndex, levelID);
        }

        public static bool GetLevelDataFromScene(string sceneName, out LevelData levelData)
        {
            Init();
            var levelOrder = _levelData[LEVELDATA_ORDER].AsArray;
            int n = levelOrder.Count;

            for (int i = 0; i < n; i++)
            {
                // Compares each level's sceneID in levelOrder order, and the first match wins.
                if (string.Equals(_levelData[LEVELDATA_ROOT][(string)levelOrder[i]][LEVELDATA_SCENE], sceneName))
                {
                    levelData = GetLevelData(i);
                    return true;
                }
            }

            // No match yields a default LevelData and false.
            levelData = new LevelData();
            return false;
        }

        public static bool GetLevelData(string levelID, out LevelData levelData)
        {
            Init();
            var levelOrder = _levelData[LEVELDATA_ORDER].AsArray;
            int index = -1;

            int n = levelOrder.Count;
            // Only IDs listed in levelOrder are found; an entry present only under levels returns
            // false.
            for (int i = 0; i < n; i++)
            {
                string l = levelOrder[i];
                if (l == levelID)
                {
                    index = i;
                    break;
                }
            }

            if (index == -1)
            {
                levelData = new LevelData();
                return false;
            }

            levelData = GenerateLevelData(index, levelID);
            return true;
        }

        /// <summary>
        /// Every field is read from the levels object under this ID.
        /// </summary>
        private static LevelData GenerateLevelData(int index, string levelID)
        {
            return new LevelData
            {
                index = index,
                levelID = levelID,
                sceneID = _levelData[LEVELDATA_ROOT][levelID][LEVELDATA_SCENE],
                musicTrack = _levelData[LEVELDATA_ROOT][levelID][LEVELDATA_TRACK],
                ghostColor = GetColor(_levelData[LEVELDATA_ROOT][levelID][LEVELDATA_COLOR]),
                requiredLevelToStart = _levelData[LEVELDATA_ROOT][levelID][LEVELDATA_REQ],
                numRequiredStars = _levelData[LEVELDATA_ROOT][levelID][LEVELDATA_NUMSTARS].AsInt
            };
        }

        private static Color GetColor(string colorString)
        {
            Color result;
            // Accepts anything Unity's HTML colour parser takes, such as "#RRGGBB"; empty or
            // unparseable strings get the fallback.
            if (string.IsNullOrEmpty(colorString) || !ColorUtility.TryParseHtmlString(colorString, out result))
            {
                return new Color(0.24705882f, 0.24705882f, 0.24705882f, 0.27450982f);
            }
            return result;
        }
    }
}
