/*
 * Opens the help panel at the section index in portrait and at the first page otherwise. It can
 * also start the tutorial.
 */
using UnityEngine;

namespace Handelabra.Sentinels.View
{
	public class HelpViewController : MonoBehaviour
	{
		public HelpPanel HelpPanel;

		private void Start()
		{
			if (GameConstants.IsPortrait)
			{
				HelpPanel.ShowIndexPage();
			}
			else
			{
				HelpPanel.ShowFirstPage();
			}
		}

		public void PlayTutorial()
		{
			// Ends any multiplayer session before setting up a new tutorial game. It then goes to
			// the intro, or straight to loading when the intro setting is off.
			MultiplayerManager.DisconnectAndDestroy();

			var container = NewGameDataContainer.CreateInstance(true);
			container.ConfigureForTutorial();
			if (PlayerPrefsX.GetBool(GameConstants.ShowGameIntroKey, GameConstants.ShowGameIntroDefaultValue))
			{
				MenuController.PushViewController("GameIntro");
			}
			else
			{
				MenuController.PushViewController("Loading");
			}
		}
	}
}
