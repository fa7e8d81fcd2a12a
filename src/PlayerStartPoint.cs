/*
 * Activates the required Checkpoint with true in Awake, before any Start runs.
 */
using UnityEngine;

[RequireComponent(typeof(Checkpoint))]
public class PlayerStartPoint : MonoBehaviour
{
    void Awake()
    {
        GetComponent<Checkpoint>().Activate(true);
    }
}
