using Egg.CharacterController;
using Egg.Messages;
using SollaVik;
using UnityEngine;

namespace Egg.AnimatorUtilities
{
    /// <summary>
    /// Sits beside an Animator and turns the events of its clips into messages. A clip event names
    /// one of the two public methods and passes the event as its argument; the message goes out
    /// filtered on the target object (NAnimatorEvent, NSimpleAnimatorEvent).
    /// </summary>
    public class AnimatorEventSender : MonoBehaviour
    {
        [Tooltip("The object the events are about; defaults to the Character above this animator, else this object")]
        public GameObject target;

        private Character _character;

        private NAnimatorEvent _eventMsg = new NAnimatorEvent();
        private NSimpleAnimatorEvent _simpleEventMsg = new NSimpleAnimatorEvent();

        void Awake()
        {
            _character = GetComponentInParent<Character>();
            if (target == null) target = _character != null ? _character.gameObject : gameObject;
        }

        public void CharacterEvent(CharacterAnimatorEvent animEvent)
        {
            _eventMsg.target = target;
            _eventMsg.animEvent = animEvent;
            Messenger.Dispatch(_eventMsg, target);
        }

        public void SimpleEvent(AnimatorEvent animEvent)
        {
            _simpleEventMsg.target = target;
            _simpleEventMsg.animEvent = animEvent;
            Messenger.Dispatch(_simpleEventMsg, target);
        }
    }
}
