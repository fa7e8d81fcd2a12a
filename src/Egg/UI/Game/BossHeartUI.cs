/*
 * Boss heart icon that pops in with elastic scale tweens and can be broken and restored. Show
 * resets it and scales the whole icon from 0.7 to full size, and only when that finishes does it
 * enable both heart images. _isActive tracks whether the heart is whole, so Burst acts only on a
 * whole heart and Return only on a broken one. Hide scales the icon to zero, runs the stored
 * callback once and deactivates the object.
 */
using UnityEngine;

using DG.Tweening;
using System;

namespace Egg.UI.Game
{
	public class BossHeartUI : MonoBehaviour
	{
		public GameObject inactiveHeart;
		public GameObject activeHeart;

		private Action _callback;
		private bool _isActive;

		public void Reset()
		{
			_isActive = true;

			inactiveHeart.SetActive(false);
			activeHeart.SetActive(false);

			activeHeart.transform.localScale = Vector3.one;
		}

		public void Show(float delay=0)
		{
			Reset();

			transform.localScale = Vector3.one * 0.7f;
			gameObject.SetActive(true);

			transform.DOScale(1.0f, 0.6f).SetDelay(delay).SetEase(Ease.OutElastic).OnComplete(ShowComplete);
		}

		public void Hide(float delay=0, Action callback=null)
		{
			_callback = callback;

			_isActive = false;
			// The delay is also the tween's duration, so Hide(0) collapses at once.
			transform.DOScale(0.0f, delay).SetDelay(delay).OnComplete(HideComplete);
		}

		public void Burst()
		{
			if( !_isActive ) { return; } //Cant break a broken heart

			_isActive = false;
			activeHeart.transform.DOScale(1.1f, 0.4f).SetEase(Ease.OutElastic).OnComplete(BurstComplete);
		}

		public void Return()
		{
			if( _isActive ) { return; } //Cant fix a non broken heart

			_isActive = true;
			activeHeart.SetActive(true);

			activeHeart.transform.DOKill();
			// Burst leaves the heart at zero scale, so it restarts from 0.8 here.
			activeHeart.transform.localScale = Vector3.one * 0.8f;
			activeHeart.transform.DOScale(1.0f, 0.4f).SetEase(Ease.OutElastic).OnComplete(ReturnComplete);
		}

		//Event Handlers

		private void ShowComplete()
		{
			inactiveHeart.SetActive(true);
			activeHeart.SetActive(true);
			transform.DOScale(1.1f, 0.4f).SetEase(Ease.OutElastic).OnComplete(ScaleUpComplete);
		}

		private void ScaleUpComplete()
		{
			transform.DOScale(1.0f, 0).SetEase(Ease.OutQuad).OnComplete(ScaleDownComplete);
		}

		private void ScaleDownComplete()
		{
		}

		private void HideComplete()
		{
			if( _callback != null ) { _callback(); _callback = null; } //Prevent Multicall
			gameObject.SetActive(false);
		}

		private void BurstComplete()
		{
			activeHeart.SetActive(false);
			activeHeart.transform.localScale = Vector3.zero;
		}

		private void ReturnComplete()
		{
		}
	}
}
