using UnityEngine;

[RequireComponent(typeof(Controller2D))]
public class ControllerTester : MonoBehaviour
{
    public Transform velocityObject;
    public Vector2 playerInput;

    Controller2D _controller;

    // Use this for initialization
    void Start()
    {
        _controller = GetComponent<Controller2D>();
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 pos = transform.position;
        _controller.Move(velocityObject.right, playerInput);
        transform.position = pos;
    }
}
