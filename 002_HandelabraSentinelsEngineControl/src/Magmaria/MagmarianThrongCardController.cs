using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Magmaria
{
    /// <summary>
    /// Villain that pulls in another Magmarian each villain turn and destroys itself once the deck
    /// has none.
    /// </summary>
    public class MagmarianThrongCardController : CardController
    {
        public MagmarianThrongCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // At the end of villain turn, reveal the top card of the villain deck until a magarian is revealed and put it into play.
            // If none is revealed, destroy Magmarian Throng.
            AddEndOfTurnTrigger((Handelabra.Sentinels.Engine.Model.TurnTaker tt) => tt == TurnTaker, MagmarianThrongResponse, new TriggerType[] { TriggerType.PlayCard, TriggerType.DiscardCard, TriggerType.DestroyCard });
        }

        private IEnumerator MagmarianThrongResponse(PhaseChangeAction action)
        {
            // Create a list for storing results.
            List<Card> storedResults = new List<Card>();

            // Reveal cards from top of the deck until magmarian is revealed.
            // Only 1 is put into play.
            IEnumerator coroutine = RevealCards_PutSomeIntoPlay_DiscardRemaining(TurnTaker.Deck, null, new LinqCardCriteria(c => c.IsMagmarian, "magmarian"),
                true, null, storedResults, null, false, 1);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
            }

            // No cards results means no magmarian revealed.
            if (storedResults.Count == 0)
            {
                // So destroy this.
                coroutine = DestroyCard(Card);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                }
            }

            yield break;
        }
    }
}
