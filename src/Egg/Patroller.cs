/*
 * Moves this object along a PatrolPath. Its place is stored as a path position whose whole part
 * picks a segment and whose fraction is progress through that segment. Update advances it by
 * moveSpeed world units per second, or for a one-shot makes a single pass that stops at the last
 * point and then fires OnOneshotComplete and the chained Patroller. Motion can wait for
 * StartMoving, ActivateTrigger or a delayed start, and Respawn restores the state saved in Awake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.Serialization;
namespace Egg
{
[ExecuteInEditMode]
public class Patroller : MovingGameObject, IRespawnable, ITriggerable
{
    /// <summary>
    /// Segment index plus fraction, not a distance; e.g. 1.5 is halfway between the second and
    /// third points.
    /// </summary>
    [SerializeField]
    protected float pathPosition;
    
    [FormerlySerializedAs ("_parentPath")]
    public PatrolPath path;
    
    [FormerlySerializedAs ("speed")]
    public float moveSpeed = 1;
    public bool active = true;

    public UnityEvent OnOneshotComplete;
    [global::Utils.ShowIf("oneshot")]
    public Patroller triggerOnComplete;
    public bool oneshot;
    public bool oneshotstarted;
    public bool oneshotDone;

    private bool isTriggered = false;
    private bool hasTrigger;
    
    float awakePathPosition;
    Vector3 awakePosition;
    bool awakeActive;

    /// <summary>
    /// Seconds for one full traversal; setting it derives the speed, e.g. a path 10 units long with
    /// PathTime 5 gives moveSpeed 2.
    /// </summary>
    [ExposeProperty]
    public float PathTime
    {
        get
        {
            if (path == null)
            {
                return 0;
            }
            return path.pathLength/moveSpeed;
        }
        set
        {
            if (path == null)
            {
                return;
            }

            float newMoveSpeed = path.pathLength/value;
            if (moveSpeed == newMoveSpeed)
            {
                return;
            }
            moveSpeed = newMoveSpeed;
        }
    }

    /// <summary>
    /// Distance along the path from its start; the setter walks value units forward from position 0
    /// and moves the transform there too.
    /// </summary>
    [ExposeProperty]
    public float PathPositionUnits
    {
        get
        {
            if (path == null)
            {
                return 0;
            }
            return path.GetLengthAtPath(pathPosition);
        }
        set
        {
            if (path == null)
            {
                return;
            }

            float newPathPosition = 0;
            Vector3 position;
            path.GetNextPosition(ref newPathPosition, value, out position);
            if (pathPosition == newPathPosition)
            {
                return;
            }
            pathPosition = newPathPosition;
            transform.position = position;
        }
    }

    /// <summary>
    /// Fraction of pathLength, e.g. 0.25 on a 20-unit path becomes 5 units through
    /// PathPositionUnits.
    /// </summary>
    [ExposeProperty]
    public float PathPositionPercent
    {
        get
        {
            if (path == null)
            {
                return 0;
            }

            return PathPositionUnits / path.pathLength;
        }
        set
        {
            if (path == null)
            {
                return;
            }

            float v = value * path.pathLength;
            if (PathPositionUnits == v)
            {
                return;
            }
            PathPositionUnits = v;
        }
    }

    protected virtual void Awake()
    {
        if (path == null)
        {
            path = GetComponentInParent<PatrolPath>();
        }

        // With this component present, play-mode Update returns early until ActivateTrigger is
        // called.
        hasTrigger = (GetComponent<TriggerByPlayerDistance>() != null);

        // Snapshot read back by Respawn.
        awakeActive = active;
        awakePathPosition = pathPosition;
        awakePosition = transform.position;
    }

    public void SetPosition(float position)
    {
        pathPosition = position;
    }

    public void Respawn()
    {
        oneshotDone = false;
        oneshotstarted = false;

        isTriggered = false;

        active = awakeActive;
        pathPosition = awakePathPosition;
        transform.position = awakePosition;
    }

    public void StartMoving()
    {
        // A one-shot starts only once per respawn; a regular patroller that is already active
        // needs nothing.
        if(oneshot && oneshotstarted) return;
        if(!oneshot && active) return;
        if(oneshot) oneshotstarted = true;
        active = true;
        // A standing LegsController has its state switched when motion begins.
        LegsController legs = GetComponent<LegsController>();
        if(legs != null && legs.isStanding)
        {
            legs.SwitchState();
        }
    }

    IEnumerator StartMovingAfterDelay(float time)
    {
        // WaitForSeconds counts scaled game time.
        yield return new WaitForSeconds(time);
        StartMoving();
    }

    public void StartMovingDelayed(float waitTime)
    {
        StartCoroutine(StartMovingAfterDelay(waitTime));
    }

    public void ActivateTrigger()
    {
        isTriggered = true;
        StartMoving();
    }

    protected virtual void Update()
    {
        if (path == null)
        {
            return;
        }

        Vector3 position;

        // Calculate next position without adding time to path position
        if (!Application.isPlaying)
        {
            // Distance is zero here, so changing pathPosition in the inspector places the object
            // at that spot.
            if (oneshot)
            {
                path.GetNextPositionOneshot(ref pathPosition, 0, out position);
            }
            else
            {
                path.GetNextPosition(ref pathPosition, 0, out position);
            }
            transform.position = position;
            return;
        }

        if (hasTrigger && !isTriggered)
        {
            return;
        }

        // Before the run starts or after it ends the position is held; |= keeps oneshotDone
        // latched, and a stored position outside the first to last point gets clamped and also
        // counts as done.
        if (oneshot && (!oneshotstarted || oneshotDone))
        {
            oneshotDone |= path.GetNextPositionOneshot(ref pathPosition, 0, out position);
        }
        else if (oneshot)
        {
            // True on the frame the end is reached; later frames take the branch above, so the
            // event and chained trigger fire once per run.
            oneshotDone = path.GetNextPositionOneshot(ref pathPosition, moveSpeed * Time.deltaTime, out position);
            if (oneshotDone)
            {
                OnOneshotComplete.Invoke();
                if (triggerOnComplete != null) triggerOnComplete.ActivateTrigger();
            }
        }
        else if (active)
        {
            // The distance is in world units; the path converts it into path position.
            path.GetNextPosition(ref pathPosition, moveSpeed * Time.deltaTime, out position);
        }
        else
        {
            path.GetNextPosition(ref pathPosition, 0, out position);
        }
        transform.position = position;
    }
}
}//namespace Egg
