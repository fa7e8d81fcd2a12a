/*
 * Starts the game. Init proceeds only from the None state: it switches to Game and loads the
 * persistent scenes. When loading finishes, the prefab list is instantiated and the audio, save,
 * stats and achievement managers are started. The first completion calls their Init methods,
 * tracked by a static flag that outlives this instance; later completions only re-register
 * listeners. NGameManagerLoaded is dispatched last, once all of this is done.
 */
namespace Egg.Managers
{
	using Egg.Characters;
	using Egg.Helpers;
	using Egg.Messages;
	using Egg.Puke;
	using Egg.UI;
	using System.Collections.Generic;
	using UnityEngine;
	using SollaVik;

	public class GameManager : MonoSingleton<GameManager>
	{
		public List<GameObject> prefabsToLoad;

		private List<GameObject> _loadedObjects;

		public PukeDatabase pukeDatabase;	

		public override void Init()
		{
			// Init continues only while the state is still None; any other state leaves this call
			// doing nothing.
			if (GameStateManager.currentState == GameStateManager.GameStates.Menu
				|| GameStateManager.currentState == GameStateManager.GameStates.Level
				|| GameStateManager.currentState == GameStateManager.GameStates.Game)
			{
				return;
			}
			
			GameStateManager.SetState(GameStateManager.GameStates.Game);
			Initialise();
		}

		public void Initialise()
		{
			CharacterStates.Init();

			LoadManager.LoadPersistentScenes(this, OnLoadPersistentScenesComplete);
		}

		public void InitListeners()
		{
			AudioListenerHelper.instance.InitListeners();
			SaveManager.InitListeners();
			StatsManager.InitListeners();
			AchievementManager.InitListeners();

			UIController.instance.InitPanelListeners();
		}

		private void InitPrefabs()
		{
			_loadedObjects = new List<GameObject>();

			int prefabsLen = prefabsToLoad.Count;
			GameObject prefab;

			for (int i = 0; i < prefabsLen; i++)
			{
				prefab = prefabsToLoad[i];

				GameObject currModel = GameObject.Instantiate(prefab);
				// Each instance is placed at the world origin, and every call starts a fresh list.
				currModel.transform.position = Vector3.zero;
				_loadedObjects.Add(currModel);
			}
		}

		private static bool _isPersistentLoaded = false;
		private void OnLoadPersistentScenesComplete()
		{
			if (GameStateManager.currentState == GameStateManager.GameStates.Game)
			{
				LoadManager.SaveCurrentlyLoadedLevel();
			}

			InitPrefabs();

			if (!_isPersistentLoaded)
			{
				_isPersistentLoaded = true;

				AudioListenerHelper.instance.InitListeners();
				SaveManager.Init();
				StatsManager.Init();
				AchievementManager.Init();
			}
			else
			{
				InitListeners();
			}

			Messenger.Dispatch(new NGameManagerLoaded());
		}

		private void OnLoadLevelComplete()
		{
			InitPrefabs();
		}
	}
}
