using UnityEngine;


/// <summary>
/// This is just a connector defintion, allows you to specify a point which is used to connect two parts together
/// </summary>
public class OutroChickenPart : MonoBehaviour
{
    /// <summary>
    /// Anchor whose position and rotation the next stacked part or the head takes on.
    /// </summary>
    public Transform connectPoint;
}
