/*
 * After a successful nemesis-identifier change, refreshes the nemesis icons on the changed card's
 * view and on the view of every card the game reports as its nemesis. Cards with no view on screen
 * are skipped.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.View
{
	public class UISetNemesisIdentifiersAction : UIGameAction
	{
		public override bool ImplementsDidApplyActionChanges
		{
			get { return true; }
		}

		public override IEnumerator DidApplyActionChanges()
		{
			SetNemesisIdentifiersAction action = gameAction as SetNemesisIdentifiersAction;

			if (action.IsSuccessful)
			{
				// Update icons for card and any related nemesis cards.
				Card card = action.CardToUpdate.Card;
				// The filter keeps the changed card itself as well as its nemeses, so its own
				// icons are refreshed in the same pass as theirs.
				IEnumerable<Card> cardsToUpdate = from c in card.Owner.Game.GetAllCards(true)
												  where c == card || card.Owner.Game.AreNemeses(c, card)
												  select c;

				foreach (Card c in cardsToUpdate)
				{
					UICardView view = UIGameView.Instance.FindCardViewForCard(c);
					if (view != null)
					{
						Debug.Log("updating nemesis icons", view);
						UICardViewFactory.UpdateNemesisIcons(c, view.NemesisIconSprites, false, cardView: view);
					}
				}
			}

			yield return null;
		}
	}
}
