/*
 * An end-of-game screen in the learn-to-play flow. It keeps the menu music going and starts either
 * the tutorial or a no-tutorial game through the intro. It can also show the no-tutorial panel.
 */
using UnityEngine;

namespace Handelabra.Sentinels.View
{
	public class LearnToPlayEndGameInfoViewController : MonoBehaviour
	{
		public UIPanel NoTutorialPanel;

		private void Start()
		{
			MusicHelper.EnsureMusicIsPlaying(GameConstants.MainMenuMusicID);
		}

		public void StartTutorial()
		{
			// Each start creates a new game container, configures it and then pushes the intro.
			var container = NewGameDataContainer.CreateInstance(true);
			container.ConfigureForTutorial();
			MenuController.PushViewController("GameIntro");
		}

		public void StartFreestyle()
		{
			var container = NewGameDataContainer.CreateInstance(true);
			container.ConfigureForLearnToPlayNoTutorial();
			MenuController.PushViewController("GameIntro");
		}

		public void PlayAgainPressed()
		{
			Analytics.LogEvent("Show No Tutorial Panel");
			NoTutorialPanel.gameObject.SetActive(true);
		}
	}
}
