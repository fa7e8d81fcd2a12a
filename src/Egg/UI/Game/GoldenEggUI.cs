using UnityEngine;

namespace Egg.UI.Game
{
	public class GoldenEggUI : MonoBehaviour
	{
		public const int MAX_PIECES = 11;

		private RectTransform _rectTransform;
		private Animator _anim;
		private int _currentCounter = 0;

		public RectTransform rectTransform { get { return _rectTransform; } }
		/// <summary>
		/// Every path clamps the counter to at most MAX_PIECES, so reaching exactly 11 means full.
		/// </summary>
		public bool isFull { get { return _currentCounter == MAX_PIECES; } }

		private void Awake()
		{
			_rectTransform = GetComponent<RectTransform>();
			_anim = GetComponent<Animator>();
			// In Awake, not Start: a panel shown for the first time sets its count before Start runs.
			ResetPieceCount(); //Defensive: Ensures Egg will start in empty state
		}

		private void OnEnable()
		{
			// Re-applies the count when the object is re-enabled so the animator shows the current
			// piece count.
			if( _anim == null || !_anim.isInitialized ) { return; }
			_anim.SetInteger("NumPieces", _currentCounter);
		}

		//Public

		public void AddPiece()
		{
			// The += increments the field before clamping, so at 11 the counter stays 11.
			_currentCounter = Mathf.Min(_currentCounter += 1, MAX_PIECES);
			_anim.SetInteger("NumPieces", _currentCounter);
		}

		public void SetPieceCount(int count)
		{
			// Only the upper bound is clamped. The value is passed on as given otherwise.
			_currentCounter = Mathf.Min(count, MAX_PIECES);
			_anim.SetInteger("NumPieces", _currentCounter);
		}

		public void ResetPieceCount()
		{
			_currentCounter = 0;

			// Start calls this, and the guard covers an Animator that is missing or not yet
			// initialised.
			if( _anim == null || !_anim.isInitialized ) { return; }
			_anim.SetInteger("NumPieces", _currentCounter);
		}
	}
}
