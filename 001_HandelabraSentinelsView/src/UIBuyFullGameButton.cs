/*
 * Deactivates its own game object on wake; on click, opens GameConstants.GoogleMarketURL when it
 * is not null.
 */
using UnityEngine;

namespace Handelabra.Sentinels.View
{
	public class UIBuyFullGameButton : MonoBehaviour
	{	    	

		private void Awake()
		{
			gameObject.SetActive(false);
		}

		private void OnClick()
		{
			string URL = null;
			URL = GameConstants.GoogleMarketURL;
			if (URL != null)
			{
				Application.OpenURL(URL);
			}
		}
	}
}
