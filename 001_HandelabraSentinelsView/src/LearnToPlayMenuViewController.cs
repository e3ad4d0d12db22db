/*
 * The learn-to-play main menu seeds randomness and sets up the menu root, music, back-button
 * handling and background texture, then routes the player's choice. PlayTutorialPressed shows the
 * continue panel when a saved game exists and the no-tutorial panel when the tutorial has been
 * completed. Otherwise it starts the tutorial. Starting a game configures a new game container and
 * runs a coroutine that fades the main panel out before adding the intro view.
 */
using System;
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

namespace Handelabra.Sentinels.View
{
	public class LearnToPlayMenuViewController : MonoBehaviour
	{
		public UIPanel ContinueGamePanel;
		public UIPanel NoTutorialPanel;
		public UIPanel MainPanel;

		public UITexture EnvironmentTexture;

		public UIRoot Root;

		public AudioListener Listener;

		private bool _starting = false;

		private void Start()
		{
			// Seeds Unity's random generator from the current UTC file time, truncated to int.
			UnityEngine.Random.InitState((int)DateTime.Now.ToFileTimeUtc());

			if (MenuController.Instance.RootViewControllerName == null)
			{
				MenuController.SetRootViewController();
			}

			MemoryHelper.DebugPrintReport();

			MusicHelper.EnsureMusicIsPlaying(GameConstants.MainMenuMusicID);

			// Registering lets ShouldGoBack report back presses for this controller.
			MenuController.RegisterForBackButton(this);

			StartCoroutine(ResourceHelper.LoadEnvironmentStartOfGameTextureAsync(this, EnvironmentTexture, "InsulaPrimalis"));
		}

		private void Update()
		{
			if (MenuController.ShouldGoBack(this))
			{
				// Stays unregistered while the quit dialog is open, and registers again only if
				// the player cancels.
				MenuController.UnregisterForBackButton(this);
				var dialog = AndroidDialog.Create(string.Empty, "Are you sure you want to quit?", "Quit", "Cancel");
				dialog.OnComplete += OnDialogComplete;
			}
		}

		private void OnDialogComplete(AndroidDialogResult result)
		{
			if (result == AndroidDialogResult.YES)
			{
				Application.Quit();
			}
			else
			{
				MenuController.RegisterForBackButton(this);
			}
		}

		IEnumerator AnimateGameIntro()
		{
			MusicHelper.StopMusic();
			EffectsHelper.PlayEffect(GameConstants.GameStartSoundID);

			// Waits for the alpha tween to finish, so the intro is added only after the panel has
			// faded out.
			yield return StartCoroutine(HOTween.To(MainPanel, GameConstants.FadeOutDuration, new TweenParms().Prop("alpha", 0f).Ease(EaseType.EaseInOutCubic)).WaitForCompletion());

			MenuController.PushViewControllerAdditive("GameIntro");
			// The menu scene stays loaded under the additive intro, so its audio listener is
			// switched off here.
			Listener.enabled = false;
		}

		public void StartTutorial()
		{
			// Nothing shown resets _starting, so only the first start request on this controller
			// has any effect.
			if (!_starting)
			{
				_starting = true;
				var container = NewGameDataContainer.CreateInstance(true);
				container.ConfigureForTutorial();
				StartCoroutine(AnimateGameIntro());
			}
		}

		public void StartFreestyle()
		{
			if (!_starting)
			{
				_starting = true;
				var container = NewGameDataContainer.CreateInstance(true);
				container.ConfigureForLearnToPlayNoTutorial();
				StartCoroutine(AnimateGameIntro());
			}
		}

		public void ContinueGame()
		{
			MenuController.PushViewController("Loading");
		}

		public void DoNotContinue()
		{
			ContinueGamePanel.gameObject.SetActive(false);
			// Removes the saved game before running the choice again, so the next check can move
			// past the continue panel.
			GameSerializer.RemoveContinue();

			PlayTutorialPressed();
		}
			
		public void PlayTutorialPressed()
		{
			if (GameSerializer.HasContinue())
			{
				Analytics.LogEvent("Show Continue Game Panel");
				ContinueGamePanel.gameObject.SetActive(true);
			}
			else if (PlayerPrefsX.GetBool(GameConstants.HasCompletedTutorialKey, GameConstants.HasCompletedTutorialDefaultValue))
			{
				Analytics.LogEvent("Show No Tutorial Panel");
				NoTutorialPanel.gameObject.SetActive(true);
			}
			else
			{
				StartTutorial();
			}
		}

		public void Quit()
		{
			Debug.Log("Bye!");
			PlayerPrefsX.Save();
			Application.Quit();
		}
	}
}
