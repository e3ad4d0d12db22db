/*
 * At the end of its owner's turn, the hero may discard one card, and if that card carries a
 * number, the character card regains that many HP. The response records the discard in a local
 * list so the card can be read after the choice completes.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.NightMist
{
    public class StarshieldNecklaceCardController : CardController
    {
        public StarshieldNecklaceCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            //"At the end of your turn, you may discard a card to regain HP equal to that card's number."
            base.AddEndOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, DiscardToGainHPResponse, new TriggerType[] { TriggerType.DiscardCard, TriggerType.GainHP }, null);
        }

        private IEnumerator DiscardToGainHPResponse(PhaseChangeAction action)
        {
            List<DiscardCardAction> storedResults = new List<DiscardCardAction>();
            // The discard is written into storedResults. If nothing is discarded, the list holds
            // no discard to read.
            IEnumerator coroutine = SelectAndDiscardCard(HeroTurnTakerController, true, null, storedResults, SelectionType.DiscardCard);

            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            // Nothing happens if no card was actually discarded. Example: discarding a card
            // numbered 4 restores 4 HP.
            if (DidDiscardCards(storedResults))
            {
                Card card = storedResults.First().CardToDiscard;
                // A discarded card without a number gives no HP, but it stays discarded.
                if (card.MagicNumber != null)
                {
                    coroutine = GainHP(CharacterCard, card.MagicNumber.Value);
                    if (UseUnityCoroutines) { yield return GameController.StartCoroutine(coroutine); }
                    else { GameController.ExhaustCoroutine(coroutine); yield return null; }
                }
            }
        }
    }
}
