/*
 * Keeps this object on the camera: once InitListeners is called, each camera-moved message copies
 * the camera's position here with z fixed at -10.
 */
using UnityEngine;
using SollaVik;
using Egg.Messages;
using DG.Tweening;

namespace Egg.Helpers
{
	public class AudioListenerHelper : MonoBehaviour
	{
		public static AudioListenerHelper instance;

		void Awake ()
		{
			// Whichever instance wakes last becomes the static instance.
			instance = this;
		}

		public void InitListeners()
		{
			Messenger.AddListener<NCameraMoved>( OnCameraMovedHandler );
		}

		#region Handlers

		void OnCameraMovedHandler ( NCameraMoved msg )
		{
			Vector3 newPosition = CameraSystem.CameraController.Instance.transform.position;
			newPosition.z = -10;
			transform.position = newPosition;
		}
		#endregion
	}
}
