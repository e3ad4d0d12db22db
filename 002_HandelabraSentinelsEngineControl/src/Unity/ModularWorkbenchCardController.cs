/*
 * Power that makes the hero discard one card and, only when a discard actually happened, play a
 * mechanical golem from hand. Otherwise it posts a message naming the turn taker. The discard
 * results list links the two steps, so the discard must finish before the check.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Unity
{
    public class ModularWorkbenchCardController : CardController
    {
        public ModularWorkbenchCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator UsePower(int index = 0)
        {
            // This list is filled by SelectAndDiscardCard and read by DidDiscardCards. An empty
            // list means nothing was discarded.
            List<DiscardCardAction> storedResults = new List<DiscardCardAction>();
            IEnumerator coroutine = this.SelectAndDiscardCard(base.HeroTurnTakerController, false, null, storedResults, SelectionType.DiscardCard, null, null);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            // This checks whether a discard happened, not whether one was offered, so a hand with
            // no card to discard leads to the message branch.
            if (this.DidDiscardCards(storedResults, null))
            {
                // Play is limited to cards whose IsMechanicalGolem is true.
                coroutine = this.SelectAndPlayCardFromHand(base.HeroTurnTakerController, false, null, new LinqCardCriteria((Card c) => c.IsMechanicalGolem, "mechanical golem", true, false, null, null), true, false, true);
            }
            else
            {
                coroutine = this.SendMessage(this.TurnTaker.Name + " did not discard a card, so no mechanical golem cards will be put into play.", Priority.High, null, false);
            }
            // The same variable holds either the play step or the message, so one shared run block
            // handles both outcomes.
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            yield break;
        }
    }
}
