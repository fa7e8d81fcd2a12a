/*
 * Raises OnPlayerEnter or OnPlayerExit when an object tagged Player enters or leaves this 2D
 * trigger; other objects are ignored.
 */
using UnityEngine;
using UnityEngine.Events;
using Egg;
namespace Egg
{
[RequireComponent(typeof(Collider2D))]
public class PlayerTrigger : MonoBehaviour
{
    public UnityEvent OnPlayerEnter;
    public UnityEvent OnPlayerExit;

    void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.gameObject.CompareTag("Player"))
        {
            return;
        }
        OnPlayerEnter.Invoke();
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (!other.gameObject.CompareTag("Player"))
        {
            return;
        }
        OnPlayerExit.Invoke ();
    }
}
}
