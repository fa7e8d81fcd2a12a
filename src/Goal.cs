/*
 * Defines a component whose Start and Update do nothing, so adding it changes no behaviour.
 */
using UnityEngine;

public class Goal : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
