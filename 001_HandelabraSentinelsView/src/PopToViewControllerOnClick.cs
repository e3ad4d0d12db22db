/*
 * On click, pops MenuController's stack back to the scene named by LevelName, given without a
 * portrait suffix. An empty name only logs a warning.
 */
using UnityEngine;

namespace Handelabra.Sentinels.View
{
	public class PopToViewControllerOnClick : MonoBehaviour 
	{
		public string LevelName;

		public PopToViewControllerOnClick()
		{
		}

		private void OnClick()
		{
			if (!string.IsNullOrEmpty(this.LevelName)) 
			{
				MenuController.PopToViewController(this.LevelName);		
			}
			else
			{
				Debug.LogWarning("LevelName not set on PopToViewController", this);
			}
		}
	}
}
