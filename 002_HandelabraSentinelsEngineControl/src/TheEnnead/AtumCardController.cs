/*
 * Controls the Atum god card. Its Ankh symbol action reveals cards from its own deck, puts 1 Sun
 * card into play and returns the cards that do not match. Once it is incapacitated, at the start
 * of each of its own turn-taker's turns it posts a message and then shuffles its turn-taker's
 * trash back into that deck.
 */
using System.Collections;
using System.Collections.Generic;

using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;


namespace Handelabra.Sentinels.Engine.Controller.TheEnnead
{
    public class AtumCardController : EnneadGodCharacterCardController
    {
        public AtumCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // The keyword test calls DoesCardContainKeyword with Sun, and both trigger types label
            // the action as a card play and an Ankh effect.
            AddSymbolAction(new string[] { Ankh }, () => RevealCards_PutSomeIntoPlay_ReturnNonMatchingCards(
                this.TurnTaker.Deck,
                new LinqCardCriteria((Card c) => GameController.DoesCardContainKeyword(c, Sun, false, false), Sun),
                1,
                null,
                true,
                false,
                true,
                false,
                RevealedCardDisplay.None
            ), TriggerType.PlayCard, TriggerType.EnneadAnhkEffect);
        }

        protected override ITrigger AddIncapacitatedTrigger()
        {
            // Fires only when the turn that is starting belongs to this card's turn-taker.
            return this.AddStartOfTurnTrigger(tt => tt == TurnTaker, ShuffleTrashIntoDeckWithMessageResponse, TriggerType.ShuffleTrashIntoDeck);
        }

        private IEnumerator ShuffleTrashIntoDeckWithMessageResponse(PhaseChangeAction p)
        {
            // The message is run before the shuffle so the announcement comes first; the shuffle
            // uses this card's own turn-taker.
            IEnumerator sendMessage = SendMessage("Atum shuffles the villain trash into the villain deck.");
            IEnumerator shuffleCoroutine = ShuffleTrashIntoDeck(this.TurnTaker);
            if (base.UseUnityCoroutines) {
                yield return GameController.StartCoroutine(sendMessage);
                yield return GameController.StartCoroutine(shuffleCoroutine);
            } else {
                GameController.ExhaustCoroutine(sendMessage);
                GameController.ExhaustCoroutine(shuffleCoroutine);
                yield return null;
            }
        }
    }
}
