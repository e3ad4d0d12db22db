using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.View
{
	/// <summary>
	/// Shows a prompt, refreshes the card and any hero cutout after a hit-point set; nothing
	/// happens when the set failed or left the value unchanged.
	/// </summary>
	public class UISetHPAction : UIGameAction
	{
		public override bool ImplementsDidApplyActionChanges
		{
			get { return true; }
		}

		public override IEnumerator DidApplyActionChanges()
		{
			SetHPAction action = gameAction as SetHPAction;

			if (action.IsSuccessful)
			{
				if (action.AmountActuallyChanged != 0)
				{
					// Prompt to say the HP is set.
					string message = action.CardSource.Card.Title + " sets " + action.HpGainer.Title + "'s HP to " + action.Amount + ".";
					yield return StartCoroutine(UIGameView.Instance.ShowPromptForDuration(message, GameConstants.PromptDuration));

					// The sound plays only for a rise in hit points; a drop still shows the prompt
					// and refreshes the display.
					if (action.AmountActuallyChanged > 0)
					{
						PlaySoundEffect();
					}

					UICardView cardView = UIGameView.Instance.FindCardViewForCard(action.HpGainer);
					if (cardView != null)
					{
						// Wait for the card to not be animating its HP display or slider.
						while (cardView.AnimatingHPLabel || cardView.AnimatingHPSlider)
						{
							yield return null;
						}

						// Update the display.
						UICardView newCardView = cardView.RefreshDisplay(true);
						// RefreshDisplay may return a different view; only then does the parent
						// location need a new layout.
						if (newCardView != cardView)
						{
							// Card view was recreated to display artwork differences - update its parent group's layout.
							yield return StartCoroutine(newCardView.Location.RefreshLayout());
						}
					}

					// Set the character cutout if applicable.
					if (UIGameView.Instance.characterPanels.ContainsKey(action.HpGainer.Owner.Identifier) && action.HpGainer.IsHeroCharacterCard)
					{
						UICharacterPanel characterPanel = UIGameView.Instance.characterPanels[action.HpGainer.Owner.Identifier];
						UICharacterCutout cutout = characterPanel.GetCutoutForCard(action.HpGainer);
						if (cutout != null)
						{
							yield return StartCoroutine(cutout.UpdateCutoutSpritesAsync());
						}
					}
				}
			}

			yield return null;
		}
	}
}
