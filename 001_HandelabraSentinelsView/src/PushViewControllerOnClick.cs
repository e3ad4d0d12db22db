/*
 * On click, pushes the scene named by LevelName through MenuController, and an empty LevelName
 * only logs a warning. When SaveScrollContext is set and a top scene exists, it first stores
 * ScrollContext against that top scene's name.
 */
using UnityEngine;

namespace Handelabra.Sentinels.View
{
	public class PushViewControllerOnClick : MonoBehaviour 
	{
		public string LevelName;
		public bool SaveScrollContext;
		public int ScrollContext;

		public PushViewControllerOnClick()
		{
		}
		
		private void OnClick()
		{
			if (!string.IsNullOrEmpty(this.LevelName)) 
			{
				if (SaveScrollContext && MenuController.TopViewController != null)
				{
					GameConstants.SaveScrollContext(MenuController.TopViewController, ScrollContext);
				}
				MenuController.PushViewController(this.LevelName);		
			}
			else
			{
				Debug.LogWarning("LevelName not set on PushViewControllerOnClick", this);
			}
		}
	}
}
