/*
 * Destroys its own GameObject, together with all of its children, as soon as Start runs.
 */
using UnityEngine;

public class EditorOnly : MonoBehaviour
{
    private void Start()
    {
        Destroy(this.gameObject);
    }
}
