using UnityEngine;

namespace Handelabra.Sentinels.View
{
	public class UIPowerConfirmButton : MonoBehaviour
	{
		public UIButton ExtraConfirmButton;

		/// <summary>
		/// Shows the extra confirm button only when this object has no UIDecisionAnswer.
		/// </summary>
		void OnClick()
		{
			UIDecisionAnswer component = GetComponent<UIDecisionAnswer>();
			if (component == null)
			{
				ExtraConfirmButton.gameObject.SetActive(true);
			}
		}
	}
}
