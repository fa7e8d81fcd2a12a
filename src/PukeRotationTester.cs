/*
 * Every LateUpdate, in the editor too, copies the target's rotation turned 180 degrees about z,
 * with the quaternion's x and z components negated.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PukeRotationTester : MonoBehaviour
{
    public Transform target;
    void LateUpdate ()
    {
        Quaternion rot = Quaternion.Euler(0, 0, 180) * target.rotation;
        rot.x *= -1;
        rot.z *= -1;
        transform.rotation = rot;
    }
}
