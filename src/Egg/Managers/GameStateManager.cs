/*
 * Holds one static game state that every caller shares. It starts at None and changes only through
 * SetState, which accepts any transition.
 */
namespace Egg.Managers
{
	using UnityEngine;

	public class GameStateManager
	{
		public enum GameStates
		{
			None,
			Menu,
			Level,
			Game
		}

		private static GameStates _currentState = GameStates.None;

		public static GameStates currentState { get { return _currentState; } }

		public static void SetState(GameStates state)
		{
			_currentState = state;
		}
	}
}
