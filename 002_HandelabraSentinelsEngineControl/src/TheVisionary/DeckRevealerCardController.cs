using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.TheVisionary
{
    /// <summary>
    /// Base class for cards that reveal three cards from one turn taker's deck and return them to
    /// that same deck.
    /// </summary>
    public abstract class DeckRevealerCardController : CardController
    {
        public DeckRevealerCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

        /// <summary>
        /// Subclasses must set this before Play runs; Play reads its deck at once and does no null
        /// check.
        /// </summary>
        protected TurnTakerController TurnTakerControllerDeckToReveal { get; set; }

        public override IEnumerator Play()
        {
            // The deck serves as both the reveal source and the destination; the cards go back on
            // top in the order the player picks.
            IEnumerator e = base.RevealThreeCardsFromTopOfDeck_DetermineTheirLocation(HeroTurnTakerController, TurnTakerControllerDeckToReveal, TurnTakerControllerDeckToReveal.TurnTaker.Deck, TurnTakerControllerDeckToReveal.TurnTaker.Deck, false, false);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(e);
            }
            else
            {
                GameController.ExhaustCoroutine(e);
                yield return null;
            }
        }
    }
}
