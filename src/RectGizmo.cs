/*
 * Draws a green wireframe box of the given size, centred on the object, in the Scene view.
 */
using UnityEngine;

public class RectGizmo : MonoBehaviour
{
    public Vector2 size;

    void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireCube(transform.position, size);
    }
}
