/*
 * Serializable event whose inspector-wired listeners receive an NPukeCollision argument.
 */
using UnityEngine;
using UnityEngine.Events;
using Egg.Messages;

namespace Egg {
  [System.Serializable]
  public class PukeTriggerUnityEvent : UnityEvent<NPukeCollision> {
  }

}
