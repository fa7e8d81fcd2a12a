// Stand-in for the Fabric audio middleware: the manager object in the audio scene and its mixing groups.
using UnityEngine;

namespace Fabric
{
    public class FabricManager : MonoBehaviour
    {
        private static FabricManager instance;

        static FabricManager() { Engine.OnReset += () => instance = null; }

        /// <summary>The FabricManager in the loaded scenes, or null.</summary>
        public static FabricManager Instance { get { if (instance == null) instance = FindObjectOfType<FabricManager>(); return instance; } }

        private void Awake() { if (instance == null) instance = this; }
    }

    /// <summary>A mixing group (child of the FabricManager), named by its GameObject, e.g. "Music" or "SFX".</summary>
    public class GroupComponent : MonoBehaviour
    {
        [SerializeField] private bool mute;

        public bool Mute
        {
            get { return mute; }
            set
            {
                if (mute != value) Debug.Log("Fabric: group " + name + (value ? " muted" : " unmuted"));
                mute = value;
            }
        }
    }
}
