/*
 * Elapsed-time display that counts up by Time.deltaTime only when its owner calls ManualUpdater
 * each frame. The label is refreshed only while the object is active, and Stop resets the time to
 * zero.
 */
using UnityEngine;

using Egg.Messages;
using Egg.Utils;

using TMPro;

namespace Egg.UI.Game
{
	public class GameTimer : MonoBehaviour
	{
		public TextMeshProUGUI label;

		private float _time;
		private bool _isTimerRunning = true;

		public float currentTime { get { return _time; } }

		public void ManualUpdater()
		{
			if( !_isTimerRunning ) { return; }

			_time += Time.deltaTime;

			if( gameObject.activeSelf ) { SetTime(); }
		}

		public void Play() { _isTimerRunning = true; }
		public void Pause() { _isTimerRunning = false; }

		public void Stop()
		{
			_time = 0.0f;
			_isTimerRunning = false;
			SetTime();
		}

		//Internal

		private void SetTime()
		{
			label.text = StringUtils.FormatTimeToString(_time, false);
		}
	}
}
