using Egg.Messages;
using SollaVik;
using UnityEngine;

namespace Egg.Puke
{
    /// <summary>
    /// Something that reacts to puke hitting its collider: it gets each NPukeCollision dispatched
    /// with its game object as filter, and passes it on to onPukeCollide.
    /// </summary>
    public class PukeTrigger : MonoBehaviour
    {
        public PukeTriggerUnityEvent onPukeCollide = new PukeTriggerUnityEvent();

        protected virtual void OnEnable()
        {
            Messenger.AddListener<NPukeCollision>(OnPukeCollide, gameObject);
        }

        protected virtual void OnDisable()
        {
            Messenger.RemoveListener<NPukeCollision>(OnPukeCollide);
        }

        protected virtual void OnPukeCollide(NPukeCollision msg)
        {
            onPukeCollide.Invoke(msg);
        }
    }
}
