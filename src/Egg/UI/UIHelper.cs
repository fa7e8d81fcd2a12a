/*
 * Attaches callbacks to a UI object's EventTrigger, adding the component when it is absent, and
 * removes them by event type. Each AddListener call appends a new entry, so repeated calls for one
 * type stack separate entries that all fire.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using System.Collections.Generic;

namespace Egg.UI {
  public class UIHelper {
    /// <summary>
    /// Wraps the parameterless action so the event data is discarded.
    /// </summary>
    public static void AddListener(UIBehaviour behaviour, EventTriggerType triggerType, UnityAction action) {
      EventTrigger eventTrigger = behaviour.gameObject.GetComponent<EventTrigger>();
      if(eventTrigger == null) {
        eventTrigger = behaviour.gameObject.AddComponent<EventTrigger>();
      }

      EventTrigger.TriggerEvent triggerEvent = new EventTrigger.TriggerEvent();
      triggerEvent.AddListener((eventData) => action());

      EventTrigger.Entry entry = new EventTrigger.Entry {
        callback = triggerEvent,
        eventID = triggerType
      };

      // A trigger whose list is null gets an empty one before the append.
      if(eventTrigger.triggers == null) {
        eventTrigger.triggers = new List<EventTrigger.Entry>();
      }
      eventTrigger.triggers.Add(entry);
    }

    public static void AddListener(UIBehaviour behaviour, EventTriggerType triggerType, UnityAction<BaseEventData> action) {
      EventTrigger eventTrigger = behaviour.gameObject.GetComponent<EventTrigger>();
      if(eventTrigger == null) {
        eventTrigger = behaviour.gameObject.AddComponent<EventTrigger>();
      }

      EventTrigger.TriggerEvent triggerEvent = new EventTrigger.TriggerEvent();
      triggerEvent.AddListener((eventData) => action(eventData));

      EventTrigger.Entry entry = new EventTrigger.Entry {
        callback = triggerEvent,
        eventID = triggerType
      };

      if(eventTrigger.triggers == null) {
        eventTrigger.triggers = new List<EventTrigger.Entry>();
      }
      eventTrigger.triggers.Add(entry);
    }

    /// <summary>
    /// Removes the first entry of the type, then recurses until none is left, so recursion depth
    /// equals the number of matching entries; a missing EventTrigger only logs a warning.
    /// </summary>
    public static void RemoveListeners(UIBehaviour behaviour, EventTriggerType triggerType) {
      EventTrigger eventTrigger = behaviour.gameObject.GetComponent<EventTrigger>();
      if(eventTrigger == null) {
        D.Warn(behaviour.name + " is missing the EventTrigger component. Can't remove event " + triggerType);
        return;
      }

      EventTrigger.Entry foundEntry = null;
      foreach(EventTrigger.Entry entry in eventTrigger.triggers) {
        if(entry.eventID == triggerType) {
          foundEntry = entry;
          break;
        }
      }

      if(foundEntry == null) return;

      eventTrigger.triggers.Remove(foundEntry);
      // Every entry of the type goes, one per call.
      RemoveListeners(behaviour, triggerType);
    }
  }
}
