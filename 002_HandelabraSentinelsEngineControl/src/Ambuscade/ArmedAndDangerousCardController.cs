using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.Ambuscade
{
    public class ArmedAndDangerousCardController : CardController
    {
        public ArmedAndDangerousCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        /// <summary>
        /// The device is found and put into play first, so the card played next comes from a deck
        /// that has already been restored.
        /// </summary>
        public override IEnumerator Play()
        {
            // Reveal cards from the top of the villain deck until you reveal a Device, then put it into play and return the other cards.
            IEnumerator coroutine = RevealCards_PutSomeIntoPlay_ReturnNonMatchingCards(TurnTaker.Deck, new LinqCardCriteria((Card c) => c.IsDevice, "device"), numberOfMatches: 1);
            if (UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            // Play the top card of the villain deck.
            coroutine = PlayTheTopCardOfTheVillainDeckResponse(null);
            if (UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
        }
    }
}
