/*
 * Counts puke collisions on this trigger, buffering them in _toAdd and adding them to the public
 * currentPuke once per physics step; GradualMover reads currentPuke and then clears it.
 */
using UnityEngine;
using Egg.Puke;
using Egg;
using Messages = Egg.Messages;

public class PukeToActivate : PukeTrigger
{
    public int pukeToActivate = 20;
    public int currentPuke;

    int _toAdd;

    protected override void OnPukeCollide(Messages.NPukeCollision msg)
    {
        base.OnPukeCollide(msg);
        _toAdd++;
    }

    void FixedUpdate()
    {
        currentPuke += _toAdd;
        _toAdd = 0;
    }

}
