using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.View
{
    /// <summary>
    /// Shows the revealed or the matching cards full size, one after another, when the action asks
    /// for it; a Message display is sent by the engine itself, and the moves into the revealed area
    /// are shown by their own actions.
    /// </summary>
    public class UIRevealCardsAction : UIGameAction
    {
        public override bool ImplementsDidApplyActionChanges { get { return true; } }
        public override IEnumerator DidApplyActionChanges()
        {
            RevealCardsAction action = gameAction as RevealCardsAction;
            IEnumerable<Card> cardsToShow = null;
            if (action.RevealedCardDisplay == RevealedCardDisplay.ShowRevealedCards)
            {
                cardsToShow = action.RevealedCards;
            }
            else if (action.RevealedCardDisplay == RevealedCardDisplay.ShowMatchingCards)
            {
                cardsToShow = action.MatchingCards;
            }

            if (action.IsSuccessful && cardsToShow != null)
            {
                foreach (Card card in cardsToShow.ToList())
                {
                    yield return StartCoroutine(PerformDrawCardAnimation(card));
                }
            }
        }
    }
}
