/*
 * At the end of this card's own turn, reveals a card from its owner's deck through
 * RevealCard_PlayItOrDiscardIt, putting it into play when it is an Attraction. Every target deals
 * itself 1 psychic damage when the first recorded move is a discard. storedResults carries the
 * moves from the reveal step to that check, so the check must run after the reveal completes.
 */
using System.Linq;
using Handelabra;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.MMFFCC
{
    public class WheelOfMisfortuneCardController : CardController
    {
        public WheelOfMisfortuneCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // At the end of the environment turn, reveal cards from the top of the deck until revealing an Attraction and put that card into play.
            base.AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, RevealCardResponse, TriggerType.RevealCard, null);
        }

        IEnumerator RevealCardResponse(PhaseChangeAction phaseChange)
        {
            List<MoveCardAction> storedResults = new List<MoveCardAction>();
            // Because isPutIntoPlay is true, a matching Attraction is put into play rather than
            // played.
            IEnumerator coroutine = RevealCard_PlayItOrDiscardIt(
                storedResults: storedResults,
                deck: TurnTaker.Deck,
                autoPlayCriteria: new LinqCardCriteria((Card c) => c.IsAttraction, "attraction"),
                isPutIntoPlay: true
            );

            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            // If the first card moved was discarded...
            if (storedResults.Count > 0 && storedResults.First().IsDiscard)
            {
                // ... targets deal themselves 1 psychic damage
                coroutine = DealDamageToSelf(
                    (Card c) => c.IsTarget,
                    1,
                    DamageType.Psychic
                );

                // Reached only when storedResults is non-empty. Count is tested before First
                // because First throws on an empty list, so with no recorded move no damage is
                // dealt.
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }

            yield break;
        }
    }
}
