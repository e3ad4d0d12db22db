/*
 * Plays a one-shot card that reveals cards from the villain trash and puts crew cards into play,
 * passing H - 2 as the count, returns the cards that don't match, and then plays the top card of
 * the villain deck.
 */
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.LaCapitan
{
    public class AMotleyCrewCardController : CardController
    {
        public AMotleyCrewCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) { }
        
        public override IEnumerator Play()
        {
            // The count is H - 2: with H = 4 it is 2, and with H = 3 it is 1.
            var coroutine = this.RevealCards_PutSomeIntoPlay_ReturnNonMatchingCards(base.TurnTaker.Trash, new LinqCardCriteria((Card c) => c.IsCrew, "crew"), new int?(this.H - 2), null, true);
            // Both coroutines are created up front but run in order, so the crew reveal finishes
            // before the top card is played.
            var playTopCardCoroutine = this.PlayTopCardOfDeck(base.TurnTakerController);

            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
                yield return base.GameController.StartCoroutine(playTopCardCoroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                base.GameController.ExhaustCoroutine(playTopCardCoroutine);
                yield return null;
            }
            yield break;
        }
    }
}
