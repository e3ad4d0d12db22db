/*
 * A one-shot card: when played, it reveals cards from the villain deck, puts matching relics into
 * play and returns the rest. The engine helper performs the reveal; this method only supplies the
 * deck, the relic criteria and the count.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Apostate
{
    public class ProfaneSummonsCardController : CardController
    {
        public ProfaneSummonsCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            // H - 1 is passed as the number of relics; with H of 4 that is 3.
            IEnumerator revealCards = RevealCards_PutSomeIntoPlay_ReturnNonMatchingCards(this.TurnTaker.Deck, new LinqCardCriteria((Card c) => c.IsRelic, "relic"), new int?(this.H - 1));
            if (base.UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(revealCards);
            }
            else
            {
                GameController.ExhaustCoroutine(revealCards);
            }
            yield break;
        }
    }
}
