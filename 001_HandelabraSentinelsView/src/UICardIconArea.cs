using UnityEngine;
using Handelabra.Sentinels.Engine.Model;
using System.Collections.Generic;
using System.Linq;
using System;

namespace Handelabra.Sentinels.View
{
	/// <summary>
	/// Shows up to four rule icons for a card, choosing the flipped or normal icon sets by the
	/// card's state and its owner's advanced and challenge modes.
	/// </summary>
	public class UICardIconArea : MonoBehaviour
	{
		public UISprite[] iconSprites;

		public void UpdateIcons(Card card, bool? overrideFlipped = null)
		{
			ClearCardIcons();
			gameObject.SetActive(true);

            List<string> icons = new List<string>();
            
			// A flipped character card, or any card the factory says should show its back, takes
			// the flipped icon sets.
			if ((card.IsCharacter && card.IsFlipped) || UICardViewFactory.ShouldShowCardBack(card, overrideFlipped))
			{
				//Character card is flipped - show flipped icons
                icons.AddRange(card.Definition.FlippedIcons);
				// This branch reads card.Owner without a null check, while the unflipped branch
				// checks it.
				if (card.Owner.IsAdvanced)
				{
					icons.AddRange(card.Definition.FlippedAdvancedIcons);
				}
				if (card.Owner.IsChallenge)
				{
					//hide emergency action marker if we are a villain team member
					if (!card.IsVillainTeamCharacter)
					{
                        // Flipped challenge icons win when present; otherwise the normal challenge
                        // icons are shown even on the flipped side.
                        if (card.Definition.FlippedChallengeIcons.Count() > 0)
                        {
                            icons.AddRange(card.Definition.FlippedChallengeIcons);
                        }
                        else
                        {
                            icons.AddRange(card.Definition.ChallengeIcons);
                        }
					}
				}
				//if this is a flipped character card with no icons, just hide the widget
                if (icons.Count() == 0)
                {
                    // Hiding the object here does not stop the rest of the method, so the sprites
                    // are still cleared and the empty list is still applied.
                    gameObject.SetActive(false);
                }
            }
			else
			{
				//Card is not flipped - show normal icons
			    icons.AddRange(card.Definition.Icons);
				// Owner may be null on this side, so the advanced and challenge sets are only
				// added when an owner exists.
				if (card.Owner != null && card.Owner.IsAdvanced)
				{
					icons.AddRange(card.Definition.AdvancedIcons);
				}
				if (card.Owner != null && card.Owner.IsChallenge)
				{
					icons.AddRange(card.Definition.ChallengeIcons);
				}
				//if this is a character card with no icons, just hide the widget
                if (card.IsCharacter && icons.Count() == 0)
                {
                    // Only character cards hide when empty; other cards keep the area active with
                    // blank sprites.
                    gameObject.SetActive(false);
                }
			}
		
			//remove duplicates
			icons = icons.Distinct().ToList();

			//check and replace your turn icons
			if (icons.Contains("StartOfTurnAction") && icons.Contains("EndOfTurnAction"))
			{
				// When both turn markers appear they merge into one combined icon; the second
				// Distinct then collapses the two copies of it into one.
				icons.Replace("StartOfTurnAction", "StartAndEndOfTurnAction");
				icons.Replace("EndOfTurnAction", "StartAndEndOfTurnAction");

				//recheck distinct
				icons = icons.Distinct().ToList();
			}

			//UI has a maximum of 4 icons shown - trim the list if too long
			if (icons.Count > 4)
			{
				// The cap of four is here because the loop below indexes iconSprites and assumes
				// at least this many sprites are assigned.
				icons = icons.Take(4).ToList();
			}

			//set icons
			int i = 0;
            foreach (string icon in icons)
            {
                // Icons fill the sprites in list order, and sprites past the icon count keep the
                // empty name set by ClearCardIcons.
                UISprite widget = iconSprites.ElementAt(i);
				widget.spriteName = icon;
				i++;
            }
		}
		
		/// <summary>
		/// Blanks every sprite so icons left from a previous card never stay visible.
		/// </summary>
		internal void ClearCardIcons()
		{
            foreach (UISprite iconSprite in iconSprites)
            {
				iconSprite.spriteName = null;
            }
		}
	}
}
