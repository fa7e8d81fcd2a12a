using UnityEngine;
using UnityEngine.Events;

namespace Egg {
  // Used in special cases like the PlayerAttachedChecker.cs
  [System.Serializable]
  public class BoolUnityEvent : UnityEvent<bool> {
  }

}
