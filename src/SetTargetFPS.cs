/*
 * Sets the application's target frame rate to fps once, at Start.
 */
using UnityEngine;

public class SetTargetFPS : MonoBehaviour
{
    public int fps = 60;
    void Start()
    {
        Application.targetFrameRate = fps;
    }
}
