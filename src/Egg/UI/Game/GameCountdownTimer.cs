/*
 * Countdown shown as whole seconds in a text label, ticking down on scaled time while running.
 * Play sets the duration and starts it. Update clamps the time at zero, then stops, dispatches a
 * completion message through Messenger and hides the timer after two seconds. Hide runs a
 * coroutine that deactivates the object and calls Stop, and Show cancels a pending hide.
 */
using UnityEngine;

using Egg.Messages;
using Egg.Utils;

using SollaVik;
using TMPro;
using System.Collections;

namespace Egg.UI.Game
{
	public class GameCountdownTimer : MonoBehaviour
	{
		public TextMeshProUGUI label;

		private float _time;
		private Coroutine _hideRoutine = null;

		//Defaults
		private bool _isTimerRunning = false;
		private float _duration = 30;

		private NCountdownTimerComplete _countdownCompleteMsg = new NCountdownTimerComplete();

		public float currentTime { get { return _time; } }

		private void Awake()
		{
			label.gameObject.SetActive(false);
			SetTime();
			Hide(0);
		}

		private void Update()
		{
			if( !_isTimerRunning ) { return; }

			_time -= Time.deltaTime;
			_time = Mathf.Max(_time, 0.0f);

			SetTime();

			if( _time == 0.0f )
			{
				_isTimerRunning = false;
				Messenger.Dispatch(_countdownCompleteMsg);

				Hide(2);
			}
		}

		public void Play(float duration=30)
		{
			label.gameObject.SetActive(true);

			_duration = duration;
			_time = _duration;
			_isTimerRunning = true;
		}

		public void Pause()
		{
			_isTimerRunning = false;
		}

		public void Resume()
		{
			_isTimerRunning = true;
		}

		public void Stop()
		{
			label.gameObject.SetActive(false);

			_time = 0.0f;
			_isTimerRunning = false;
			SetTime();
		}

		public void Show()
		{
			gameObject.SetActive(true);

			if( _hideRoutine != null )
			{
				StopCoroutine(_hideRoutine);
				_hideRoutine = null;
			}
		}

		public void Hide(float delay=0) 
		{
			// StartCoroutine needs an active object, so an already hidden timer is left alone.
			if( !gameObject.activeInHierarchy ) { return; }
			_hideRoutine = StartCoroutine(HideDelayed(delay));
		}

		private IEnumerator HideDelayed(float delay)
		{
			yield return new WaitForSeconds(delay);
			gameObject.SetActive(false);
			Stop();

			_hideRoutine = null;
		}

		//Internal

		private void SetTime()
		{
			// The modulo keeps only the seconds within a minute: 75.4 shows as 15.
			label.text = Mathf.Floor(_time % 60f).ToString();
		}
	}
}
