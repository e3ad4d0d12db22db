/*
 * A one-shot that asks every player to discard. This hero then draws as many cards as were
 * discarded in total, or a message is posted when none were.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.ChronoRanger
{
    public class JustDoinMyJobCardController : ChronoRangerOneShotCardController
    {
        public JustDoinMyJobCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator ChronoRangerOneShotPlay()
        {
            List<DiscardCardAction> storedResults = new List<DiscardCardAction>();
            // The 0 and 1 are passed as bounds for each player's discard. Every resulting
            // DiscardCardAction is collected in storedResults.
            IEnumerator coroutine = this.EachPlayerDiscardsCards(0, 1, storedResults);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            // Totals across all players. Example: three players discard one card each, so the hero
            // draws 3.
            int numDiscarded = this.GetNumberOfCardsDiscarded(storedResults);
            if (numDiscarded > 0)
            {
                // Both branches reassign the coroutine variable, so the single dispatch below runs
                // whichever one was chosen.
                coroutine = this.DrawCards(this.HeroTurnTakerController, numDiscarded);
            }
            else
            {
                coroutine = this.SendMessage("No cards were discarded, so no cards will be drawn.");
            }
            if (base.UseUnityCoroutines)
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
