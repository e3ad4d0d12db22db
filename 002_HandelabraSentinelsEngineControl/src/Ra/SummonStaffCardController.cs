/*
 * Runs Summon Staff, which searches Ra's deck for the card whose identifier is TheStaffOfRa, then
 * draws a card for Ra's hero turn taker, and then lets Ra's player play a card from hand. The
 * steps run strictly in order, so the card drawn is already in hand when the play choice is
 * offered. The constructor also adds a display of how many matching cards remain in the deck.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Ra
{
    public class SummonStaffCardController : CardController
    {
        /// <summary>
        /// This identifier is shared by the deck display and the search criteria, so both find the
        /// same card.
        /// </summary>
        private string THE_STAFF_OF_RA_IDENTIFIER = "TheStaffOfRa";

        public SummonStaffCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // Counts matching cards in this turn taker's deck only.
            base.SpecialStringMaker.ShowNumberOfCardsAtLocation(TurnTaker.Deck, new LinqCardCriteria((Card c) => c.Identifier == THE_STAFF_OF_RA_IDENTIFIER, "Staff of Ra", true, false, null, null), null);
        }

        public override IEnumerator Play()
        {
            // Searches for exactly one card, since both the minimum and maximum passed are 1,
            // using the same identifier criteria as the deck display.
            IEnumerator e = SearchForCards(HeroTurnTakerController, true, false, 1, 1, new LinqCardCriteria((Card c) => c.Identifier == THE_STAFF_OF_RA_IDENTIFIER, "Staff of Ra", true, false, null, null), false, true, false, false, null, true, null);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(e);
            }
            else
            {
                base.GameController.ExhaustCoroutine(e);
                yield return null;
            }
            // Runs after the search has finished, so it draws from the deck as it stands after the
            // search.
            IEnumerator drawE = base.DrawCard(HeroTurnTakerController.HeroTurnTaker, true, null, true);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(drawE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(drawE);
                yield return null;
            }
            // Comes last, so the freshly drawn card is one of the cards that can be played.
            IEnumerator playE = SelectAndPlayCardFromHand(HeroTurnTakerController, true, null, null, false, false, true);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(playE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(playE);
                yield return null;
            }
            yield break;
        }
    }
}
