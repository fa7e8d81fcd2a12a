/*
 * Keeps ghost timelines as files under the persistent data folder, one file per level and ghost ID
 * at ghosts/levelID/ghostID.ggg, written and read with GameDataSerializer. The player's own run
 * uses the ghost ID "local". Init loads a JSON map from the PlayerPrefs key GhostFiles, nested by
 * level ID. RefreshLocalFiles walks that map for every level and passes each entry on to
 * DownloadReplay. Downloaded bytes are written straight to a ghost file, and only then is the map
 * entry set and saved back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ProtoBuf;
using System.IO;
using SimpleJSON;
using Egg.Manager;
using Egg.Ghost;

namespace Egg.Manager
{
    public partial class GhostFileManager
    {
        private static GameDataSerializer m_serializer = new GameDataSerializer();
        /// <summary>
        /// Null until Init runs; RefreshLocalFiles and GetGhostDataRoutine read it, so Init must
        /// come first.
        /// </summary>
        private static JSONNode localData;

        /// <summary>
        /// Rebuilt on each use from Application.persistentDataPath.
        /// </summary>
        private static string folderPath => Application.persistentDataPath + "/ghosts/";

        public static void Init()
        {
            localData = PlayerPrefs.HasKey("GhostFiles") ? JSON.Parse(PlayerPrefs.GetString("GhostFiles")) : new JSONClass();
        }

        public static SerializerData.Timeline GetLocalReplay(string levelID)
        {
            return GetReplay(levelID, "local");
        }
        public static void SaveLocalReplay(string levelID, SerializerData.Timeline timeline)
        {
            SaveReplay(levelID, "local", timeline);
        }
        /// <summary>
        /// Get the ghost file. 
        /// </summary>
        /// <param name="levelID"></param>
        /// <param name="ghostID"></param>
        /// <returns></returns>
        public static SerializerData.Timeline GetReplay(string levelID, string ghostID)
        {
            // Returns null when the file is missing or cannot be deserialized.
            return LoadFile(folderPath + levelID + "/" + ghostID + ".ggg");
        }

        private static void SaveReplay(string levelID, string ghostID, byte[] bytes)
        {
            SaveFile(folderPath + levelID + "/" + ghostID + ".ggg", bytes);
        }
        private static void SaveReplay(string levelID, string ghostID, SerializerData.Timeline timeline)
        {
            SaveFile(folderPath + levelID + "/" + ghostID + ".ggg", timeline);
        }

        private static void RefreshLocalFiles()
        {
            // The level count comes from LevelDataManager, which loads its data on first use.
            int levelCount = Egg.Managers.LevelDataManager.GetLevelCount();
            for (int l = 0; l < levelCount; l++)
            {
                var levelData = Egg.Managers.LevelDataManager.GetLevelData(l);
                var levelNode = localData[levelData.levelID];
                // Levels without an entry in the map are skipped.
                if (levelNode == null)
                    continue;

                int numLevelNodes = levelNode.Count;
                for (int n = 0; n < numLevelNodes; n++)
                {
                    var ghostNode = levelNode[n];
                    D.Log("Update ghost: " + (string)ghostNode + " = " + ghostNode.Value);
                    DownloadReplay(ghostNode, levelData.levelID);
                }
            }
        }

        private static SerializerData.Timeline LoadFile(string filePath)
        {
            // No file means no ghost, not an error.
            if (!File.Exists(filePath))
            {
                return null;
            }
            D.Log("Loading ghost: " + filePath);
            FileStream stream = new FileStream(filePath, FileMode.Open);
            try
            {
                // Any deserialization failure is caught below, logged as a warning and turned into
                // null; the stream is closed on both paths.
                SerializerData.Timeline timeline = m_serializer.Deserialize(stream, null, typeof(SerializerData.Timeline)) as SerializerData.Timeline;
                stream.Close();

                return timeline;
            }
            catch (System.Exception e)
            {
                D.LogWarning("unable to load ghost: " + filePath + "\n" + e);
                stream.Close();
                return null;
            }
        }
        private static void SaveFile(string filePath, SerializerData.Timeline timeline)
        {
            // Creates the level folder on first save; FileMode.Create then replaces any existing
            // file for the same ghost.
            string dirPath = Path.GetDirectoryName(filePath);
            if (!Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }

            FileStream stream = new FileStream(filePath, FileMode.Create);
            m_serializer.Serialize(stream, timeline);
            stream.Close();
        }
        private static void SaveFile(string filePath, byte[] bytes)
        {
            string dirPath = Path.GetDirectoryName(filePath);
            if (!Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }

            // Writes the raw bytes unchanged, without going through the serializer.
            FileStream stream = new FileStream(filePath, FileMode.Create);
            stream.Write(bytes, 0, bytes.Length);
            stream.Close();
        }

        /// <summary>
        /// Downloads raw ghost bytes from ghostUrl, writes them to disk, then records
        /// friendID to ghostID for the level and persists the map. On a download error nothing is
        /// written.
        /// </summary>
        private static IEnumerator GetGhostDataRoutine(string levelID, string friendID, string ghostID, string ghostUrl)
        {
            WWW request = new WWW(ghostUrl);
            // Suspends the coroutine until the request finishes.
            yield return request;

            if (!string.IsNullOrEmpty(request.error))
            {
                D.LogError("Error downloading ghost data from path '" + ghostUrl + "': " + request.error);
                yield break;
            }

            SaveReplay(levelID, ghostID, request.bytes);
            // Set only after the file is written, so the map does not list a ghost whose download
            // failed.
            localData[levelID][friendID] = ghostID;
            SaveLocalData();
        }

        private static void SaveLocalData()
        {
            // Stores the whole map as one JSON string and flushes PlayerPrefs to disk.
            PlayerPrefs.SetString("GhostFiles", localData.ToString());
            PlayerPrefs.Save();
        }
    }
}
