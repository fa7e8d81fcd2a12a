/*
 * Places the object on its Patroller path by the player's horizontal distance from it divided by
 * movementModifier, sampled with a zero step each frame; a player 10 units to the right with the
 * default 20 maps to path position 0.5.
 */
using Egg;
using UnityEngine;

public class MoveWithPlayerPosition : Patroller
{
    public float movementModifier = 20f;

    Transform _playerTransform;
    
    // Use this for initialization
    void Start()
    {
        _playerTransform = Egg.Characters.Player.PlayerController.instance.transform;
    }

    protected override void Update()
    {
        if (!_playerTransform)
        {
            _playerTransform = Egg.Characters.Player.PlayerController.instance.transform;
        }
        Vector3 translation;
        float position = (_playerTransform.position.x - transform.position.x) / movementModifier;
        path.GetNextPosition(ref position, 0, out translation);
        transform.position = translation;
    }
}
