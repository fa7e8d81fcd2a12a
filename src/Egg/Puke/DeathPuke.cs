using Egg.Managers;
using UnityEngine;

namespace Egg.Puke
{
    /// <summary>
    /// The burst of puke the player dies in, coloured as the puke the player had.
    /// </summary>
    public class DeathPuke : MonoBehaviour
    {
        public Animator animator;

        void Awake()
        {
            if (animator == null)
            {
                animator = GetComponentInChildren<Animator>(true);
            }
        }

        public void SetPukeType(PukeType type)
        {
            Material material = GameManager.instance.pukeDatabase[type].groundMaterial;
            foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
            {
                r.sharedMaterial = material;
            }
        }
    }
}
