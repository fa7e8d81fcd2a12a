/*
 * Moves an object along a PatrolPath toward a target path position at moveSpeed per second; in the
 * editor it just snaps the object to pathPosition so its placement can be previewed. While
 * playing, if sendAudioMessage is set, a movement message with moving true is sent when travel
 * starts and one with moving false when the target is reached. SetTarget starts a move;
 * SetPosition jumps there and stops.
 */
using Egg.Messages;
using UnityEngine;

[ExecuteInEditMode]
public class PathStepper : MonoBehaviour
{
    [SerializeField]
    protected float pathPosition;
    [SerializeField]
    protected float pathPositionTarget;
    public PatrolPath path;
    public float moveSpeed = 1f;

    public bool sendAudioMessage = true;

    private static AElevatorMovement movementMsg = new AElevatorMovement();

    private bool moving;

    protected virtual void Update()
    {
        if (path == null)
        {
            return;
        }

        Vector3 translation;
        if (!Application.isPlaying)
        {
            path.GetNextPosition(ref pathPosition, 0, out translation);
            transform.position = translation;
            return;

        }

        // Exact equality works because arriving clamps pathPosition to the target value itself.
        if (pathPosition == pathPositionTarget)
        {
            if (moving)
            {
                if (sendAudioMessage)
                {
                    movementMsg.target = transform;
                    movementMsg.moving = false;
                    SollaVik.Messenger.Dispatch(movementMsg);
                }
            }
            moving = false;

            return;
        }

        if (!moving)
        {
            if (sendAudioMessage)
            {
                movementMsg.target = transform;
                movementMsg.moving = true;
                SollaVik.Messenger.Dispatch(movementMsg);
            }
        }

        moving = true;

        bool returning = pathPositionTarget < pathPosition;

        path.GetNextPosition(ref pathPosition, moveSpeed * Time.deltaTime * Mathf.Sign(pathPositionTarget - pathPosition), out translation);

        // Overshoot test: when heading up, ending above the target; when returning, ending at or
        // below it. Example: with target 1 and position 0.9, a step that leaves 1.1 is clamped to
        // 1 and re-sampled with a zero step.
        if (((pathPosition > pathPositionTarget) ^ returning))
        {
            pathPosition = pathPositionTarget;
            path.GetNextPosition(ref pathPosition, 0, out translation);
        }

        transform.position = translation;

    }

    public void SetPosition(float position)
    {
        pathPosition = position;
        // With the target equal to the position, Update sees no distance and does not move; if it
        // was moving, the next Update sends the stop message.
        pathPositionTarget = pathPosition;
        Vector3 translation;
        path.GetNextPosition(ref pathPosition, 0, out translation);
        transform.position = translation;
    }

    public void SetTarget(float position)
    {
        pathPositionTarget = position;
    }
}
