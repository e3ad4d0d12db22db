/*
 * On click, passes the URL field to Application.OpenURL, which hands the address to the platform.
 */
using UnityEngine;
using UnityEngine.Analytics;

namespace Handelabra.Sentinels.View
{
	public class UIOpenURL : MonoBehaviour
	{
		/// <summary>
		/// URL to open
		/// </summary>
		public string URL;
		public bool OpenExternal;
	                	
		private void OnClick()
		{			
			Application.OpenURL(URL);
		}

	}
}
