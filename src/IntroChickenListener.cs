/*
 * Waits until the camera controller singleton exists. On each chicken leg event, it resets the
 * main camera to its stored local position and shakes it briefly.
 */
using DG.Tweening;
using Egg.CameraSystem;
using Egg.Messages;
using System.Collections;
using UnityEngine;

public class IntroChickenListener : MonoBehaviour
{
	private CameraController _cameraController;

	private NCameraMoved _cameraMoved = new NCameraMoved();

	private IEnumerator Start()
	{
		while (CameraController.Instance == null)
		{
			yield return null;
		}
		_cameraController = CameraController.Instance;
	}

	public void ChickenLegEvent(int i)
	{
		Camera.main.transform.localPosition = _cameraController.cameraOrgLocalPos;
		Camera.main.transform.DOShakePosition(0.2f, 0.6f, 1, 10f).OnUpdate(delegate
		{
			// Each update of the shake broadcasts the same reused camera-moved message.
			SollaVik.Messenger.Dispatch(_cameraMoved, null);
		}).SetTarget(base.transform);
	}

	private void OnDestroy()
	{
		base.transform.DOKill();
	}
}
