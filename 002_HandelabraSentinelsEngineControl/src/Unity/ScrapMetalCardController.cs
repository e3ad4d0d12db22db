/*
 * Ongoing card with two triggers on its owner's turns. At the end of the turn the hero may return
 * a mechanical golem to hand, and if none is moved this card is destroyed. At the start of the
 * turn the hero may choose to play a card, and if a card is played this card is destroyed. Each
 * response gathers results into a list and checks it after the decision coroutine has finished.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Unity
{
    public class ScrapMetalCardController : CardController
    {
        public ScrapMetalCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // Fires only at the end of the turn of this card's own turn taker.
            AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, TakeBackOrDestroyResponse, new[] { TriggerType.MoveCard, TriggerType.DestroyCard });
            // Fires only at the start of this card's own turn taker's turn.
            AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, PlayCardAndDestroyResponse, new[] { TriggerType.PlayCard, TriggerType.DestroyCard });
        }

        /// <summary>
        /// Returning a golem is the cost of keeping this card. Declining, or having no golem,
        /// destroys it.
        /// </summary>
        private IEnumerator TakeBackOrDestroyResponse(PhaseChangeAction phaseChange)
        {
            List<MoveCardAction> storedResults = new List<MoveCardAction>();
            // Passes 1 as the number of golems with an int? of 0. MoveCardAction results collect
            // in storedResults.
            IEnumerator coroutine = this.SelectAndReturnCardsToPlayersHands(base.HeroTurnTakerController, new int?(1), new LinqCardCriteria((Card c) => c.IsMechanicalGolem, "mechanical golem", true, false, null, null), false, new int?(0), storedResults, null);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            // The check looks at moves that actually happened. An empty list, from a refusal or
            // from no eligible golem, leads to destruction.
            if (!this.DidMoveCard(storedResults))
            {
                coroutine = this.DestroyCard(Card, false, null, null, null, null, null, null);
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

        /// <summary>
        /// Asks a yes/no question first, so the hero can keep this card by saying no.
        /// </summary>
        private IEnumerator PlayCardAndDestroyResponse(PhaseChangeAction phaseChange)
        {
            List<YesNoDecision> yesNoResults = new List<YesNoDecision>();
            IEnumerator coroutine = this.MakeYesNoDecision(base.HeroTurnTakerController, SelectionType.PlayCard, false, null, yesNoResults, null);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            // A "no" ends the response with nothing played and this card kept.
            if (this.DidPlayerAnswerYes(yesNoResults))
            {
                List<PlayCardAction> storedResults = new List<PlayCardAction>();
                coroutine = this.SelectAndPlayCardFromHand(base.HeroTurnTakerController, true, storedResults, null, false, false, true);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
                // Destruction depends on a recorded play, so answering yes but then playing
                // nothing leaves this card in play.
                if (this.DidPlayCards(storedResults, null))
                {
                    coroutine = this.DestroyCard(Card, false, null, null, null, null, null, null);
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
            }
            yield break;
        }
    }
}
