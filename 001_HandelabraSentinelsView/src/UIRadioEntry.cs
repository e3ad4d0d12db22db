/*
 * Selectable entry: clicking shows Highlight and sets IsSelected, and only Deselect clears both
 * again.
 */
using UnityEngine;

namespace Handelabra.Sentinels.View
{
	public class UIRadioEntry : MonoBehaviour {

		public GameObject Highlight;
		public bool IsSelected { get; private set; }

		public UIButton Button;

		public void OnClick()
		{
			Select();
		}

		public virtual void Select()
		{
			Highlight.SetActive(true);
			IsSelected = true;
		}

		public void Deselect()
		{
			Highlight.SetActive(false);
			IsSelected = false;
		}
	}
}
