/*
 * When enabled, the balloon is scaled up by a random amount up to randomScale and given a random
 * spin. It then falls 4000 units over duration plus up to randomAdd seconds while turning.
 */
using DG.Tweening;
using UnityEngine;

public class IntroBalloons : MonoBehaviour
{
	public float randomScale;

	public float duration = 10f;

	public float randomAdd = 4f;

	public float rotation = 50f;

	private void OnEnable()
	{
		base.transform.localScale *= 1f + Random.value * randomScale;
		RectTransform rectTransform = GetComponent<RectTransform>();
		rectTransform.eulerAngles = new Vector3(0f, 0f, Random.value * 360f);
		rectTransform.DOMoveY(rectTransform.transform.position.y - 4000f, duration + Random.value * randomAdd).SetEase(Ease.Linear);
		// Turns by a random offset within plus or minus half of rotation. For example, with
		// rotation 50 and a random value of 0.2, the offset is 10 - 25 = -15 degrees.
		rectTransform.DORotate(new Vector3(0f, 0f, rectTransform.eulerAngles.z + rotation * Random.value - rotation / 2f), duration + Random.value * randomAdd);
	}

	private void OnDisable()
	{
		GetComponent<RectTransform>().DOKill();
	}
}
