/*
 * Switches on the GameObject of every Transform in the list as soon as this component wakes.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActivateOnAwake : MonoBehaviour
{
	public List<Transform> objects;

	private void Awake()
	{
		foreach (Transform trans in objects)
		{
			trans.gameObject.SetActive(true);
		}
	}
}
