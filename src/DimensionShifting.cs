/*
 * Cycles a list of objects in and out of the scene once triggered: every appearTime seconds the
 * next object is enabled, announced with a dimension-platform message whose status is true, and
 * handed to a coroutine that disables it again appearTime plus overlapTime later, so neighbouring
 * objects overlap. After the last object, one interval passes with nothing new enabled, then the
 * cycle restarts at index zero. One static message object is shared by every instance and refilled
 * just before each dispatch.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Egg.TriggerByPlayerDistance))]
public class DimensionShifting : MonoBehaviour, Egg.ITriggerable
{

    static Egg.Messages.ADimensionPlatformUpdate dimMsg = new Egg.Messages.ADimensionPlatformUpdate();

    public List<GameObject> ShiftingObjects;
    public float appearTime = 2f;
    public float overlapTime = .8f;

    int _nextIndexToChange;
    public float _timeSinceLastShift;
    public bool _isTriggered;

    void Start()
    {
        // Every object starts hidden; Update only begins showing them after ActivateTrigger.
        foreach (GameObject shiftingObject in ShiftingObjects)
        {
            shiftingObject.SetActive(false);
        }
    }

    void Update()
    {
        if (!_isTriggered) return;
        _timeSinceLastShift += Time.deltaTime;
        if (_timeSinceLastShift > appearTime)
        {
            _timeSinceLastShift = 0;
            if (_nextIndexToChange < ShiftingObjects.Count)
            {
                ShiftingObjects[_nextIndexToChange].SetActive(true);

                dimMsg.target = ShiftingObjects[_nextIndexToChange].transform;
                dimMsg.status = true;
                SollaVik.Messenger.Dispatch(dimMsg);

                // Example with appearTime 2 and overlapTime 0.8: object 0 turns on at about 0s and
                // off at about 2.8s, while object 1 turns on at about 2s.
                StartCoroutine(TurnOffAfterAliveTime(_nextIndexToChange, appearTime + overlapTime));

                _nextIndexToChange++;
            }
            else
            {
                _timeSinceLastShift = 0;
                _nextIndexToChange = 0;
            }
        }
    }

    public void ActivateTrigger()
    {
        _isTriggered = true;
        // Priming the timer to appearTime makes the next Update exceed it, so the first object
        // appears at once instead of after a full interval.
        _timeSinceLastShift = appearTime;
    }

    System.Collections.IEnumerator TurnOffAfterAliveTime(int index, float time)
    {
        float t = time;

        // The countdown runs until t reaches zero; setting t to -2 afterwards ends the loop after
        // one more frame, so each object is handled once.
        while (t > -.1f)
        {
            if (t <= 0)
            {
                // An object whose Pickup has been picked up is left active, and no off message is
                // sent for it.
                if (ShiftingObjects[index].GetComponent<Egg.Pickup>() != null)
                {
                    if (!ShiftingObjects[index].GetComponent<Egg.Pickup>().isPickedUp)
                    {
                        ShiftingObjects[index].SetActive(false);

                        dimMsg.target = ShiftingObjects[index].transform;
                        dimMsg.status = false;
                        SollaVik.Messenger.Dispatch(dimMsg);

                        t = -2;
                    }
                    else
                    {
                        t = -2;
                    }
                }
                else
                {
                    ShiftingObjects[index].SetActive(false);

                    dimMsg.target = ShiftingObjects[index].transform;
                    dimMsg.status = false;
                    SollaVik.Messenger.Dispatch(dimMsg);

                    t = -2;
                }

            }
            yield return null;

            t -= Time.deltaTime;
        }

    }
}
