/*
 * Every frame, also in edit mode, gives the listed cameras this camera's orthographic size and
 * scales the render planes to its view.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class CameraRiggAdjuster : MonoBehaviour {
	public Camera[] cameras;
	public Transform[] renderPlanes;
	
	private Camera c;

	void Start () {
		c = GetComponent<Camera> ();
	}
	
	void Update () {
		foreach(Camera cam in cameras) {
			cam.orthographicSize = c.orthographicSize;
		}
		foreach (Transform plane in renderPlanes) {
			// The orthographic size is half the view height, so planes are 2*size tall and twice
			// that wide.
			plane.localScale = new Vector3 (c.orthographicSize * 4, c.orthographicSize * 2);
		}
	}
		
}
