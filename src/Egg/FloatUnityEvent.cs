/*
 * Serializable float event, so inspector-wired listeners receive a float argument.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Egg {
  [System.Serializable]
  public class FloatUnityEvent : UnityEvent<float> {
  }

}
