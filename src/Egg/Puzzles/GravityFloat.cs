/*
 * Simulates one float moving between minValue and maxValue under a gravity whose direction
 * SetDirection picks. Each Update adds activatedGravity upward or deactivatedGravity downward to
 * the velocity, caps its magnitude, moves the position, bounces off either limit with a bounciness
 * fraction, and fires OnValueUpdated only when the position changed. Respawn puts position and
 * velocity back to zero and reports it.
 */
using UnityEngine;
using System;
using UnityEngine.Events;

namespace Egg.Puzzles
{
public class GravityFloat : MonoBehaviour, IRespawnable
{
    public float activatedGravity = 2f;
    public float deactivatedGravity = 0.2f;

    private float velocity = 0;
    private float position = 0;

    public float maxActiveVelocity = 10f;
    public float maxDeactiveVelocity = 10f;

    public float minValue = 0f;
    public float maxValue;

    [Range(0, 1)]
    public float bounciness = 0.2f;

    /// <summary>
    /// False means falling toward minValue; the default until SetDirection(true) is called.
    /// </summary>
    private bool direction;

    public FloatUnityEvent OnValueUpdated;

    void Update()
    {
        float oldPosition = position;
        velocity += (direction ? activatedGravity : -deactivatedGravity) * Time.deltaTime;
        // Caps magnitude with the limit for the current direction and keeps the sign. Example:
        // velocity -12 while falling with maxDeactiveVelocity 10 becomes -10.
        velocity = Mathf.Min(Mathf.Abs(velocity), direction ? maxActiveVelocity : maxDeactiveVelocity) * Mathf.Sign(velocity);

        position += velocity * Time.deltaTime;
        if (position < minValue)
        {
            // Below the floor: the velocity is turned upward and scaled. Example: -5 with
            // bounciness 0.2 becomes 1, and position snaps to minValue.
            velocity = Mathf.Abs(velocity * bounciness);
            position = minValue;
        }
        if (position > maxValue)
        {
            // Above the ceiling the velocity is forced downward the same way; the snap keeps
            // position inside the range.
            velocity = -Mathf.Abs(velocity * bounciness);
            position = maxValue;
        }

        // Skips the event on frames where the position did not move, so listeners are not called
        // needlessly.
        if (position != oldPosition)
        {
            OnValueUpdated.Invoke(position);
        }
    }

    public void SetDirection(bool dir)
    {
        direction = dir;
    }

    public void Respawn()
    {
        // Resets to 0 rather than minValue, and the event fires even if the position was already 0
        // so listeners resync.
        position = 0f;
        velocity = 0f;
        direction = false;
        OnValueUpdated.Invoke(position);
    }
}
}
