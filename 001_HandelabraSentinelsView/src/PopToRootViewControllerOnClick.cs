/*
 * On click, returns navigation to the root scene through MenuController, discarding every scene
 * pushed above it.
 */
using UnityEngine;

namespace Handelabra.Sentinels.View
{
	public class PopToRootViewControllerOnClick : MonoBehaviour
	{
		public PopToRootViewControllerOnClick()
		{
		}

		private void OnClick()
		{
			MenuController.PopToRootViewController ();
		}
	}
}
