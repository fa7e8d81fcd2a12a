/*
 * Fires a set of ITriggerable components once the player comes within a box around this object.
 * While not yet triggered, each Update measures the player's offset from the box centre and calls
 * Trigger when it lies inside Distance on both axes; Trigger activates this object's triggerables
 * and, unless the call came from the group, the parent GroupTrigger. It fires only once until
 * Respawn clears the flag.
 */
using UnityEngine;
using Egg.Characters.Player;
using System.Linq;
using System.Collections.Generic;

namespace Egg
{
    [DisallowMultipleComponent]
    public class TriggerByPlayerDistance : MonoBehaviour, IRespawnable
    {
        /// <summary>
        /// Half-extents of the detection box on each axis, not its full size.
        /// </summary>
        public Vector2 Distance = new Vector2(30, 30);
        public Vector2 Offsett = Vector2.zero;
        private GroupTrigger groupTrigger;

        private bool _isTriggered;

        /// <summary>
        /// When left unset, Start fills it and triggerComponents from this object's own components.
        /// </summary>
        public ITriggerable triggerComponent;
        public List<ITriggerable> triggerComponents;

        private void Start()
        {
            if (triggerComponent == null)
            {
                triggerComponent = GetComponent<ITriggerable>();
                // GetComponents gathers every ITriggerable here, and Trigger activates each of
                // them.
                triggerComponents = GetComponents<ITriggerable>().ToList();
            }
            // Searches this object and its ancestors, so a GroupTrigger higher up the hierarchy is
            // found.
            groupTrigger = GetComponentInParent<GroupTrigger>();
        }

        /// <summary>
        /// isTriggeredByGroup marks calls coming from the group, which must not activate the group
        /// again.
        /// </summary>
        public void Trigger(bool isTriggeredByGroup = false)
        {
            // Fires at most once; later calls do nothing until Respawn.
            if (_isTriggered) return;


            if (triggerComponent != null && triggerComponent is ITriggerable)
            {
                foreach (var trigger in triggerComponents)
                {
                    trigger.ActivateTrigger();
                }
            }

            // Set before the group is activated, so any reentrant call reaching this object during
            // group activation returns at the guard above.
            _isTriggered = true;

            // Group-originated calls and ungrouped objects stop here, which prevents a group and
            // its members from triggering each other in a loop.
            if (isTriggeredByGroup || groupTrigger == null)
                return;


            // With the group disabled, only this object's own triggerables have fired; the rest of
            // the group is left untouched.
            if (!groupTrigger.isActiveAndEnabled)
            {
                D.Warn("Grouptrigger is disabled. Triggering objects separately.");

                return;
            }

            //Trigger all grouped objects
            groupTrigger.ActivateTrigger();
        }

        private void Update()
        {
            if (_isTriggered) return;

            // No player registered yet means nothing to measure against.
            if (PlayerController.instance == null) return;

            // Player position relative to the box centre, which is this object's position shifted
            // by Offsett.
            var pos = (Vector2)PlayerController.instance.transform.position - ((Vector2)transform.position + Offsett);
            // Strict test on both axes. Example: Distance (30,30), player 20 right and 35 above: x
            // passes, y fails, so no trigger.
            if (Mathf.Abs(pos.x) < Distance.x && Mathf.Abs(pos.y) < Distance.y)
            {
                Trigger();
            }
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.white;
            // DrawWireCube takes a full size, so Distance is doubled to show the real detection
            // box.
            Gizmos.DrawWireCube((Vector2)transform.position + Offsett, (Vector3)Distance * 2f);
        }

        public void Respawn()
        {
            // Re-arms the trigger so the player can set it off again.
            _isTriggered = false;
        }
    }
}
