/*
 * A ScriptableObject asset holding a list of PukeData entries, looked up by PukeType through a
 * linear-search indexer.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Egg.Puke
{
    /// <summary>
    /// What each puke type looks like and how it behaves: one entry per type.
    /// </summary>
    public class PukeDatabase : ScriptableObject
    {
        public List<PukeData> pukeData = new List<PukeData>();

        /// <summary>
        /// Returns the first entry whose type matches, so a later duplicate is never reached. With
        /// no match it logs a warning with this asset as context and returns null, which callers
        /// must handle.
        /// </summary>
        public PukeData this[PukeType type]
        {
            get
            {
                foreach (PukeData d in pukeData)
                {
                    if (d.type == type)
                    {
                        return d;
                    }
                }
                D.Warn("No puke data for " + type, this);
                return null;
            }
        }

        [System.Serializable]
        public class PukeData
        {
            public PukeType type;
            public Material groundMaterial;
            public Material poolMaterial;
            public PoolPhysicsData PoolPhysics = new PoolPhysicsData();
            public WorldPukeData worldPukeData;
        }
    }
}
