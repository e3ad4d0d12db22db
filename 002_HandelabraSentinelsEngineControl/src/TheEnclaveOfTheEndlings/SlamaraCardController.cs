/*
 * At the end of its own turn, this card posts a message and then puts the top card of each
 * non-environment deck into play in turn order.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheEnclaveOfTheEndlings
{
    public class SlamaraCardController : CardController
    {
        public SlamaraCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            base.AddEndOfTurnTrigger(tt => tt == TurnTaker, PlayTopCardOfEachDeckInTurnOrderResponse, TriggerType.PlayCard);
        }

        private IEnumerator PlayTopCardOfEachDeckInTurnOrderResponse(PhaseChangeAction phaseChange)
        {
            // The message text is fixed and shows no matter which decks the helper actually uses.
            IEnumerator coroutine = SendMessage("Slamara puts the top card of the villain deck, and then the top card of each hero deck into play in turn order.");
            // Environment turn takers are excluded by the predicate. TurnTaker and the true flag
            // are passed straight to the helper.
            IEnumerator playTopCardsCoroutine = PlayTopCardOfEachDeckInTurnOrder((TurnTakerController ttc) => !ttc.TurnTaker.IsEnvironment, TurnTaker, true);
            if (base.UseUnityCoroutines)
            {
                // The message runs to completion before the plays start, so it always appears
                // first.
                yield return GameController.StartCoroutine(coroutine);
                yield return GameController.StartCoroutine(playTopCardsCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                // In this branch, both coroutines are exhausted one after the other, and the
                // single yield comes after both.
                GameController.ExhaustCoroutine(playTopCardsCoroutine);
                yield return null;
            }
        }
    }
}
