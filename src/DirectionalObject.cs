/*
 * Each frame sets every listed object's active state from the player's facing: when the player's x
 * scale is exactly -1 they are set to DisableMovingRight, for any other scale to its opposite.
 * With the default true, they show only while that scale is -1.
 */
using Egg.Characters.Player;
using UnityEngine;
using System.Collections.Generic;

public class DirectionalObject : MonoBehaviour
{
    public List<GameObject> objects;
    public bool DisableMovingRight = true;

    PlayerController _player;

    void Start()
    {
        _player = PlayerController.instance;
    }

    void Update()
    {
        // Re-fetches the player whenever the reference is missing.
        if (!_player)
        {
            _player = PlayerController.instance;
        }
        if (_player.transform.localScale.x == -1)
        {
            foreach (var go in objects)
            {
                go.SetActive(DisableMovingRight);
            }
        }
        else
        {
            foreach (var go in objects)
            {
                go.SetActive(!DisableMovingRight);
            }
        }
    }
}
