/*
 * Adds keyboard and controller navigation to the deck browser menu. Start registers every button
 * under the menu grid, plus Back, in the DeckBrowserMenu context and focuses the first grid item.
 * Update then runs the base class's focus, color, confirm and controller-type checks every frame.
 */
using UnityEngine;

using System.Linq;

namespace Handelabra.Sentinels.View
{	
    public class DeckBrowserMenuKeyboardController : KeyboardController
	{		
		public UIRoot UIRoot;
		public DeckBrowserMenuViewController DeckBrowserMenuViewController;
		public UIButton BackButton;

		private void Start()
		{
			SetContext(KeyboardContext.DeckBrowserMenu);

			UIButton[] buttons = DeckBrowserMenuViewController.Grid.gameObject.GetComponentsInChildren<UIButton>();
			
			foreach(UIButton button in buttons)
			{
				MakeNavigatable(button.gameObject, KeyboardContext.DeckBrowserMenu);
			}
			
			MakeNavigatable(BackButton.gameObject, KeyboardContext.DeckBrowserMenu, onFocus: SetBackButtonOverride);
			
			FocusOnFirstItem(DeckBrowserMenuViewController.Grid.gameObject);
		}

		private void Update()
		{
			AssureNavigationItemHasFocus();
			AssureFocusedItemIsCorrectColor();
			OnConfirmButtonClickOnItem();
			ListenForControllerType();
		}

		/// <summary>
		/// Runs when focus moves onto or off Back; a deselection leaves the overrides as they were.
		/// </summary>
		private void SetBackButtonOverride(GameObject go, bool selected)
		{
			if(selected)
			{
				// When Back is selected, backing out of it in any direction goes to the last entry in
				// NavigationHistory, the item focus came from.
				var last = NavigationHistory.LastOrDefault();
				SetNavigationOverrides(BackButton.gameObject, last, last, last, last);
			}
		}
	}	
}
