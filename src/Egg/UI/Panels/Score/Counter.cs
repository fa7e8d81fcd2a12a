/*
 * Drives a score counter made of an icon and a value, delimiter and target label. Initialise
 * records where each part rests. Reset hides everything at zero scale and returns it to those
 * spots. SetData stores the figures and shows 0 against the target, and Show pops the parts in.
 * The owner then pushes running values through UpdateLabel and finishes with Explode, which
 * scatters the parts until the next Reset.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Egg.UI.Panels.Score
{
	public class Counter : MonoBehaviour
	{
		public Image icon;
		public RectTransform label;
		public TMPro.TextMeshProUGUI labelValue;
		public TMPro.TextMeshProUGUI labelDelimiter;
		public TMPro.TextMeshProUGUI labelTarget;

		private RectTransform _rectTransform;
		/// <summary>
		/// These resting positions are filled by Initialise and read by Reset and Explode, so
		/// Initialise must run before either.
		/// </summary>
		private Vector3 _iconOrgPos;
		private Vector3 _lblValueOrgPos;
		private Vector3 _lblDelimOrgPos;
		private Vector3 _lblTargetOrgPos;

		private int _resultValue;
		private int _targetValue;

		public int resultValue
		{
			get
			{
				return _resultValue;
			}
		}

		public int targetValue
		{
			get
			{
				return _targetValue;
			}
		}

		public RectTransform rectTransform
		{
			get
			{
				return _rectTransform;
			}
		}



		public void Initialise()
		{
			_rectTransform = GetComponent<RectTransform>();
			_iconOrgPos = icon.rectTransform.anchoredPosition;
			_lblValueOrgPos = labelValue.rectTransform.anchoredPosition;
			_lblDelimOrgPos = labelDelimiter.rectTransform.anchoredPosition;
			_lblTargetOrgPos = labelTarget.rectTransform.anchoredPosition;
		}

		public void Reset()
		{
			// Running tweens are killed before restoring; otherwise an Explode or Show still in
			// flight would overwrite the restored position or scale on its next update.
			icon.rectTransform.DOKill();
			icon.gameObject.SetActive(false);
			icon.rectTransform.localScale = Vector3.zero;
			icon.rectTransform.anchoredPosition = _iconOrgPos;

			label.DOKill();
			label.gameObject.SetActive(false);
			label.localScale = Vector3.zero;
			labelValue.rectTransform.DOKill();
			labelDelimiter.rectTransform.DOKill();
			labelTarget.rectTransform.DOKill();
			labelValue.rectTransform.anchoredPosition = _lblValueOrgPos;
			labelDelimiter.rectTransform.anchoredPosition = _lblDelimOrgPos;
			labelTarget.rectTransform.anchoredPosition = _lblTargetOrgPos;
		}

		public void SetData(int resultValue, int targetValue)
		{
			_resultValue = resultValue;
			_targetValue = targetValue;

			// The shown value starts at 0 and is raised later through UpdateLabel. _resultValue
			// only holds the final figure that the owner counts towards.
			labelValue.text = "0";
			labelTarget.text = _targetValue.ToString();
		}

		public void Show(float delay = 0)
		{
			const float duration = 0.2f;

			icon.rectTransform.DOKill();
			// Both parts grow from zero to 0.6 in 0.2 s, then ShowComplete springs them to full
			// size over 0.6 s. They are activated on start, so they stay hidden during the delay.
			icon.rectTransform.DOScale(0.6f, duration).SetDelay(delay).SetEase(Ease.OutQuad).OnStart(delegate
			{
				icon.gameObject.SetActive(true);
			});

			label.DOKill();
			label.DOScale(0.6f, duration).SetDelay(delay).SetEase(Ease.OutQuad).OnStart(delegate
			{
				label.gameObject.SetActive(true);
			}).OnComplete(ShowComplete);
		}

		public void UpdateLabel(int value)
		{
			transform.DOKill();
			// The text changes 0.05 s after the call. Because every call waits the same time,
			// successive values land in the order they were sent.
			StartCoroutine(DelayValueUpdate(0.05f, value));
		}

		public void Explode()
		{
			const float duration = 0.6f;
			const float explodeDelay = 0.03f;

			// Each part flies from its resting position, not its current one, over 0.6 s with its
			// own random start delay of up to 0.03 s. The icon goes 800 units up and the labels
			// 1400 down, with the value pushed left and the target pushed right.
			Vector3 posIcon = _iconOrgPos;	
			posIcon.y += 800;
			posIcon.x += Random.Range(-300f, 300f);
			icon.rectTransform.DOAnchorPos(posIcon, duration).SetDelay(Random.Range(0, explodeDelay)).SetEase(Ease.OutQuad);

			int yDelta = 1400;

			Vector3 posLblValue = _lblValueOrgPos;
			posLblValue.y -= yDelta;
			posLblValue.x += Random.Range(-500f, -50f);
			labelValue.rectTransform.DOAnchorPos(posLblValue, duration).SetDelay(Random.Range(0, explodeDelay)).SetEase(Ease.OutQuad);

			Vector3 posLblDelim = _lblDelimOrgPos;		
			posLblDelim.y -= yDelta;			
			posLblDelim.x += Random.Range(-300f, 300f);
			labelDelimiter.rectTransform.DOAnchorPos(posLblDelim, duration).SetDelay(Random.Range(0, explodeDelay)).SetEase(Ease.OutQuad);

			Vector3 posLblTarget = _lblTargetOrgPos;
			posLblTarget.y -= yDelta;
			posLblTarget.x += Random.Range(500f, 50f);			
			labelTarget.rectTransform.DOAnchorPos(posLblTarget, duration).SetDelay(Random.Range(0, explodeDelay)).SetEase(Ease.OutQuad);
		}

		private void ShowComplete()
		{
			const float duration = 0.6f;

			icon.transform.DOScale(1, duration).SetEase(Ease.OutElastic);
			label.transform.DOScale(1, duration).SetEase(Ease.OutElastic);
		}

		private System.Collections.IEnumerator DelayValueUpdate(float delay, int value)
		{
			yield return new WaitForSeconds(delay);
			labelValue.text = value.ToString();
		}
	}
}
