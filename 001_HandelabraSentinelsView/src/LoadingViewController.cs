/*
 * Loads the game view scene asynchronously behind a progress bar. Start resets the bar, discards
 * any end-game data and starts the loading coroutine. The coroutine may fade out music, then
 * unloads unused assets, runs a garbage collection and begins the scene load. Update moves the bar
 * forward to match the load progress.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Linq;
using UnityEngine.SceneManagement;

namespace Handelabra.Sentinels.View
{
	public class LoadingViewController : MonoBehaviour
	{
		public UISlider ProgressBar;

		[NonSerialized]
		private AsyncOperation _loadingOperation;

		private void Start()
		{
			ProgressBar.value = 0f;
			ProgressBar.ForceUpdate();

			var container = EndGameDataContainer.Instance;
			if (container != null)
			{
				Destroy(container);
			}

			StartCoroutine(StartLoad());

			MemoryHelper.DebugPrintReport();
		}

		private void Update()
		{
			if (_loadingOperation != null && ProgressBar != null)
			{
				// The bar is only ever raised, so it never moves backward.
				if (ProgressBar.value < _loadingOperation.progress)
				{
					ProgressBar.value = _loadingOperation.progress;
					ProgressBar.ForceUpdate();
				}
			}
		}

		private IEnumerator StartLoad()
		{
			if (AudioController.DoesInstanceExist())
			{
				var music = AudioController.GetCurrentMusic();
				if (music != null)
				{
					var stopMusic = true;

					// The current track keeps playing when its audio id equals the new game's last
					// turn-taker identifier. Otherwise the music fades out and loading waits for
					// the fade time.
					if (NewGameDataContainer.Instance != null)
					{
						var lastTurnTaker = NewGameDataContainer.Instance.TurnTakerIdentifiers.Last();
						stopMusic = music.audioID != lastTurnTaker;
					}

					if (stopMusic)
					{
						Debug.Log("Stopping music " + music.audioID);
						AudioController.StopMusic(GameConstants.MusicFadeOutTime);
						yield return new WaitForSeconds(GameConstants.MusicFadeOutTime);
					}
				}
			}

			yield return Resources.UnloadUnusedAssets();

			// Collects garbage after unused assets are released and before the new scene starts
			// loading.
			GC.Collect();

			yield return new WaitForEndOfFrame();

			var scene = MenuController.GetActualLevelName("GameView");
			Analytics.LogScreen(scene);
			_loadingOperation = SceneManager.LoadSceneAsync(scene);
		}
	}
}
