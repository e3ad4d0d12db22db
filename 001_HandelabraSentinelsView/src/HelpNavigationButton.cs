/*
 * When clicked, logs analytics and shows the first page of the help section it is configured with.
 */
using UnityEngine;


namespace Handelabra.Sentinels.View
{
	public class HelpNavigationButton : MonoBehaviour
	{
		public HelpPanel HelpPanel;

		public string SectionID;

		private void OnClick()
		{
			Analytics.LogHelpPanelNavigateToSection(SectionID);
			HelpPanel.ShowSection(SectionID);
		}
	}

}
