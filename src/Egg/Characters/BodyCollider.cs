using UnityEngine;

namespace Egg.Characters
{
    /// <summary>
    /// Marks the player's body collider: enemies, bullets and stomping feet only hurt the player
    /// when the collider they touch carries this component.
    /// </summary>
    public class BodyCollider : MonoBehaviour
    {
    }
}
