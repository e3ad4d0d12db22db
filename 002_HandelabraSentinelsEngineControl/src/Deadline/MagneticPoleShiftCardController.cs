/*
 * At the start of the villain turn, each non-villain turn taker discards the top H - 2 cards of
 * their deck. After that, H - 2 hero ongoing or equipment cards are selected and destroyed. Both
 * steps are built up front and then run strictly in that order.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Deadline
{
    public class MagneticPoleShiftCardController : CardController
    {
        public MagneticPoleShiftCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            //At the start of the villain turn, each non-villain discards the top (H-2) cards of their deck.
            //Then (H-2) hero ongoing or equipment cards are destroyed.
            AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DiscardAndDestroyResponse, new TriggerType[] { TriggerType.DiscardCard, TriggerType.DestroyCard });
        }

        private IEnumerator DiscardAndDestroyResponse(PhaseChangeAction p)
        {
            // The criteria pick every non-villain turn taker, and each one discards from their own
            // deck, since the selector returns tt.Deck.
            IEnumerator discard = base.DiscardTopCards(DecisionMaker, new LinqTurnTakerCriteria((tt) => !tt.IsVillain, "non-villains"), (TurnTaker tt) => tt.Deck, H - 2, null, null, null, null, TurnTaker);

            // Ongoing and equipment are checked separately. A hero card counts if it is either
            // one.
            IEnumerator destroy = SelectAndDestroyCards(DecisionMaker, new LinqCardCriteria((c) => c.IsHero && (c.IsOngoing || IsEquipment(c)), "hero ongoing or equipment"), H - 2);

            // The discard finishes before the destruction starts.
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(discard);
                yield return GameController.StartCoroutine(destroy);
            }
            else
            {
                GameController.ExhaustCoroutine(discard);
                GameController.ExhaustCoroutine(destroy);
                yield return null;
            }

            yield break;
        }
    }
}
