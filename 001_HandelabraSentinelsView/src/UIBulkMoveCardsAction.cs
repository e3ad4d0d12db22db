using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class UIBulkMoveCardsAction : UIGameAction
    {
        // This holds a list of card we will need to update "Cards under" for
        // Walmech is a great example of a card that uses this.
        // All we can do is save the card, because we don't have cardviews for the cards
        // being moved
        private HashSet<Card> cardsToUpdateCardsUnder = new HashSet<Card>();

        public UIBulkMoveCardsAction()
        {
        }


        public override bool ImplementsWillApplyActionChanges { get { return true; } }
        /// <summary>
        /// Runs before the move, while each card's current location still names the card it sits
        /// under; after the move that source is gone.
        /// </summary>
        public override IEnumerator WillApplyActionChanges()
        {
            BulkMoveCardsAction action = gameAction as BulkMoveCardsAction;
            // Any locations of the cards we will be moving
            // have to be added to the list, so we can update the
            // "cards under" later.
            foreach (var card in action.CardsToMove)
            {
                if (card.Location.Name == LocationName.UnderCard)
                {
                    // The set removes duplicates when several cards leave the same owner.
                    cardsToUpdateCardsUnder.Add(card.Location.OwnerCard);
                }
            }

            // The destination also needs to be added
            if(action.Destination.Name == LocationName.UnderCard)
            {
                cardsToUpdateCardsUnder.Add(action.Destination.OwnerCard);
            }
            yield return null;
        }

        public override bool ImplementsDidApplyActionChanges { get { return true; } }
        public override IEnumerator DidApplyActionChanges()
        {
            BulkMoveCardsAction action = gameAction as BulkMoveCardsAction;

            IEnumerable<UICardView> views = UIGameView.Instance.FindCardViewsForCards(action.CardsToMove);
            // Copied to a list so entries can be removed while the views are walked.
            var locations = views.Select(v => v.Location).Where(l => l != null).ToList();

            // Remove any locations that are going to be rebuilt anyway
            foreach (UICardView view in views)
            {
                // A location that a moved card sits next to is rebuilt anyway, so refreshing it
                // here would be redundant.
                if (view.NextToCardLocation != null && locations.Contains(view.NextToCardLocation))
                {
                    locations.Remove(view.NextToCardLocation);
                }

                if (view.Location != null)
                {
                    view.Location.RemoveCardViewForCard(view.Card);
                }
            }

            foreach (UICardLocation location in locations)
            {
                // Locations refresh one after another, each waiting for the previous layout.
                yield return StartCoroutine(location.RefreshLayout());
            }

            // Update all the "cards under" that are stored in cardsToUpdateCardsUnder
            foreach (Card card in cardsToUpdateCardsUnder)
            {
                UICardView view = UIGameView.Instance.FindCardViewForCard(card);
                if (view != null)
                {
                    view.UpdateCardsUnderAndRepositionContainer();
                }
            }
            // Clear the list once we are done
            cardsToUpdateCardsUnder.Clear();

            // if any of these cards are title cards, make sure we update our title icons
            if (action.CardsToMove.Any(c => c.IsTitle))
            {
                // Assumes at least one villain turn taker; First throws otherwise. A missing card
                // leaves team null, and the view lookup then finds nothing.
                var team = action.GameController.Game.VillainTurnTakers.First().GetCardByIdentifier("BloodswornColosseum");
                UICardView teamView = UIGameView.Instance.FindCardViewForCard(team);
                if (teamView != null)
                {
                    if (teamView.TitleIconSprites != null)
                    {
                        UICardViewFactory.UpdateTitleIcons(teamView.Card, teamView.TitleIconSprites);
                    }
                }
            }
        }
    }
}
