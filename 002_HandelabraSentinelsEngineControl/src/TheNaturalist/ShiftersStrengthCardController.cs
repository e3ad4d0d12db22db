/*
 * On play the player discards any number of cards, draws as many as were discarded, and may then
 * play a card from hand. The discard actions are collected so that the draw count matches what was
 * actually discarded.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheNaturalist
{
    public class ShiftersStrengthCardController : CardController
    {
        public ShiftersStrengthCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            List<DiscardCardAction> storedResults = new List<DiscardCardAction>();
            // The 0 passed here lets the player discard nothing, and the resulting actions go into
            // storedResults for counting afterwards.
            IEnumerator e = base.SelectAndDiscardCards(base.DecisionMaker, null, false, new int?(0), storedResults, false, null, null, null, SelectionType.DiscardCard, null);
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(e);
            }
            else
            {
                this.GameController.ExhaustCoroutine(e);
                yield return null;
            }
            // Discarding 3 cards leads to drawing 3; discarding none skips the draw and sends a
            // message instead, so the player sees why nothing was drawn.
            int discardedCount = base.GetNumberOfCardsDiscarded(storedResults);
            if (discardedCount > 0)
            {
                e = base.DrawCards(base.DecisionMaker, discardedCount, false, false, null, true, null);
            }
            else
            {
                e = base.SendMessage(base.TurnTaker.Name + " did not discard any cards, so no cards will be drawn.", Priority.High, null, true);
            }
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(e);
            }
            else
            {
                this.GameController.ExhaustCoroutine(e);
                yield return null;
            }
            // The play comes after the draw, so newly drawn cards are already candidates; the
            // second argument passed is true.
            e = base.SelectAndPlayCardFromHand(base.DecisionMaker, true, null, null, false, false, true);
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(e);
            }
            else
            {
                this.GameController.ExhaustCoroutine(e);
                yield return null;
            }
            yield break;
        }
    }
}
