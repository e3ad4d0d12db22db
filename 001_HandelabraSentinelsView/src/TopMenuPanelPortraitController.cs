/*
 * On Start, sets up a portrait top menu bar from inspector values: the title text, an optional
 * extra button that raises ExtraButtonClicked, and the back button's behaviour. Without
 * HideOnBackButtonClick, the back button gets a BackButton component that pops the scene. With it,
 * the button instead hides that object through a HideOnClick registered for the back key, and the
 * button is made invisible.
 */
using UnityEngine;
using System.Linq;

namespace Handelabra.Sentinels.View
{
	public class TopMenuPanelPortraitController : MonoBehaviour 
	{
		public string MenuTitle;
		public bool ShowExtraButton;
		public string ExtraButtonText;
		
		public UILabel MenuTitleLabel;
		public UIButton ExtraButton;
		public UISprite Background;
		public UIButton BackButton;
		public Transform HideOnBackButtonClick;

		public void OnExtraButtonClicked()
		{
			if (ExtraButtonClicked != null)
			{
				ExtraButtonClicked();
			}
		}

		public delegate void ExtraButtonClickedHandler();
		public event ExtraButtonClickedHandler ExtraButtonClicked;
		
		// Use this for initialization
		void Start () 
		{
			SetMenuTitle(MenuTitle);
			ShowExtraButtonNow(ShowExtraButton);
			
			if (BackButton != null)
			{
				if (HideOnBackButtonClick == null)
				{
					BackButton.gameObject.AddComponent<BackButton>();
				}
				else
				{
					var hideOnClick = BackButton.gameObject.AddComponent<HideOnClick>();
					hideOnClick.objectToHide = HideOnBackButtonClick;
					hideOnClick.SupportBackButton = true;
					MenuController.RegisterForBackButton(hideOnClick);
					
					// hide
					BackButton.GetComponent<UIWidget>().alpha = 0;
				}
			}
		}

		public void ShowExtraButtonNow(bool show)
		{
			this.ShowExtraButton = show;
			
			if (this.ExtraButton != null)
			{
				// Only the first child label gets ExtraButtonText, and then the button is shown or
				// hidden to match.
				var label = ExtraButton.GetComponentsInChildren<UILabel>().FirstOrDefault();
				if (label != null)
				{
					label.text = this.ExtraButtonText;
				}
				
				this.ExtraButton.gameObject.SetActive(ShowExtraButton);
			}
		}
		
		public void SetMenuTitle(string text)
		{
			this.MenuTitle = text;
			
			if (this.MenuTitleLabel != null)
			{
				this.MenuTitleLabel.text = this.MenuTitle;
			}
		}
	}
}
