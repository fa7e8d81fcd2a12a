/*
 * Passes one activation on to every active TriggerByPlayerDistance on this object or below it,
 * calling Trigger(true) on each. The array is filled in Start, so ActivateTrigger needs Start to
 * have run first.
 */
using UnityEngine;

namespace Egg
{
    public class GroupTrigger : MonoBehaviour, ITriggerable
    {
        private TriggerByPlayerDistance[] children;

        public TriggerByPlayerDistance[] Children => children;

        void Start()
        {
            children = GetComponentsInChildren<TriggerByPlayerDistance>();
        }

        public void ActivateTrigger()
        {
            for (int i = 0, lim = Children.Length; i < lim; i++)
            {
                Children[i].Trigger(true);
            }
        }
    }
}
