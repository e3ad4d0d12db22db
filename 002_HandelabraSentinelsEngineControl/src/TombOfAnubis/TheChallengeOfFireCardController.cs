/*
 * Environment card that damages every target at the end of its owner's turn and, at the start of
 * that turn, lets each player discard cards to destroy it. The discard response collects every
 * discard into one list and compares the total with H + 2. The threshold is therefore met by all
 * players together, not by any single player.
 */
using System;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.TombOfAnubis
{
    public class TheChallengeOfFireCardController : CardController
    {
        public TheChallengeOfFireCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }
        // At the end of the Environment Turn: This card deals all targets 2 fire damage. At the start of the Environment Turn: Each player discards up to 3 cards. If {H} + 2 cards are discarded this way, destroy this card.
        public override void AddTriggers()
        {
            // The always-true criteria sends 2 fire damage to every target.
            base.AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction p) => DealDamage(Card, (Card c) => true, 2, DamageType.Fire),
                TriggerType.DealDamage);
            AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DiscardToDestoryResponse,
                new TriggerType[] { TriggerType.DiscardCard, TriggerType.DestroyCard });
        }

        private IEnumerator DiscardToDestoryResponse(PhaseChangeAction p)
        {
            List<DiscardCardAction> storedResults = new List<DiscardCardAction>();
            // Each player discards between 0 and 3 cards, so any player may discard nothing.
            IEnumerator coroutine = EachPlayerDiscardsCards(0, 3, storedResults);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            // Example: with H = 3 the threshold is 5, so three players discarding 2, 2 and 1
            // destroy the card, while 2, 2 and 0 do not.
            if (GetNumberOfCardsDiscarded(storedResults) >= H + 2)
            {
                coroutine = DestroyCard(Card, false);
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
            yield break;
        }
    }
}
