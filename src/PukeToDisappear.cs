/*
 * Counts puke collisions, adding them to a total once per physics step, and deactivates the object
 * once the total exceeds pukeToDisappear; with the default 20, that happens at the 21st collision.
 */
using UnityEngine;
using Egg.Puke;
using Egg;
using Messages = Egg.Messages;

public class PukeToDisappear : PukeTrigger
{
    public int pukeToDisappear = 20;

    int _toAdd;
    int _currentPuke;

    protected override void OnPukeCollide(Messages.NPukeCollision msg)
    {
        base.OnPukeCollide(msg);
        _toAdd++;
    }

    void FixedUpdate()
    {
        _currentPuke += _toAdd;
        _toAdd = 0;

        if (_currentPuke > pukeToDisappear)
        {
            transform.gameObject.SetActive(false);
        }
    }
}
