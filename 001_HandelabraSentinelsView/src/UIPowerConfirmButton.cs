/*
 * On click, shows ExtraConfirmButton when this object has no UIDecisionAnswer component; otherwise
 * it does nothing.
 */
using UnityEngine;

namespace Handelabra.Sentinels.View
{
	public class UIPowerConfirmButton : MonoBehaviour
	{
		public UIButton ExtraConfirmButton;

		void OnClick()
		{
			UIDecisionAnswer decisionAnswer = GetComponent<UIDecisionAnswer>();
			if (decisionAnswer == null)
			{
				ExtraConfirmButton.gameObject.SetActive(true);
			}
		}
	}
}
