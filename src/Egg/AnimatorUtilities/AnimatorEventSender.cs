using Egg.CharacterController;
using Egg.Messages;
using SollaVik;
using UnityEngine;

namespace Egg.AnimatorUtilities
{
    /// <summary>
    /// Sits beside an Animator and turns the events of its clips into messages. A clip event names
    /// one of the four public methods and passes the event as its argument: game events go out
    /// filtered on the target object (NAnimatorEvent, NSimpleAnimatorEvent), sound cues unfiltered
    /// for AudioHooks (AAnimatorEvent for a character, AAnimatorSimpleEvent for anything else).
    /// </summary>
    public class AnimatorEventSender : MonoBehaviour
    {
        [Tooltip("The object the events are about; defaults to the Character above this animator, else this object")]
        public GameObject target;

        private Character _character;

        private NAnimatorEvent _eventMsg = new NAnimatorEvent();
        private NSimpleAnimatorEvent _simpleEventMsg = new NSimpleAnimatorEvent();
        private AAnimatorEvent _audioMsg = new AAnimatorEvent();
        private AAnimatorSimpleEvent _simpleAudioMsg = new AAnimatorSimpleEvent();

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

        /// <summary>
        /// Plays "SFX/Characters/{id}/{event}" for the character; without one it is a simple cue.
        /// </summary>
        public void CharacterAudioEvent(CharacterAnimatorEvent animEvent)
        {
            if (_character == null)
            {
                AudioEvent(animEvent);
                return;
            }

            _audioMsg.character = _character;
            _audioMsg.characterID = _character.id;
            _audioMsg.animEvent = animEvent;
            Messenger.Dispatch(_audioMsg);
        }

        public void AudioEvent(CharacterAnimatorEvent animEvent)
        {
            _simpleAudioMsg.target = target;
            _simpleAudioMsg.animEvent = animEvent;
            Messenger.Dispatch(_simpleAudioMsg);
        }
    }
}
