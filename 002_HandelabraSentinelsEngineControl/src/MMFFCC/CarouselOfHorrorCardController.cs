/*
 * Sets an end-of-turn trigger for this card's own turn that discards the top card of each
 * qualifying deck. Each target discarded that way makes hero cards deal themselves 1 psychic
 * damage. DiscardAndDealDamageResponse adds a temporary after-trigger on MoveCardAction, runs the
 * discard, then removes the trigger. Because the trigger exists only while the discard runs,
 * DiscardTargetResponse fires once per discarded target and for no other move. The trigger must be
 * added before the discard starts and removed only after it has finished.
 */
using Handelabra;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.MMFFCC
{
    public class CarouselOfHorrorCardController : CardController
    {
        public CarouselOfHorrorCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // At the end of the environment turn, each player discards the top card of their deck.
            base.AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DiscardAndDealDamageResponse, TriggerType.DiscardCard, null);
        }

        IEnumerator DiscardAndDealDamageResponse(PhaseChangeAction phaseChange)
        {
            List<MoveCardAction> storedResults = new List<MoveCardAction>();

            // Whenever a target is discarded this way, heroes deal themselves 1 psychic damage.

            // There may be any number of discards, so we need a trigger to remove later.
            ITrigger discardTriggerRemover = AddTrigger<MoveCardAction>((MoveCardAction m) => m.CardSource != null && m.CardSource.CardController == this && m.WasCardMoved && m.CardToMove.IsTarget && m.Origin.IsDeck && m.Destination.IsTrash && m.IsDiscard, DiscardTargetResponse, TriggerType.DealDamage, TriggerTiming.After);

            // Decks of incapacitated or out-of-game heroes are skipped, while villain and
            // environment decks always qualify. Each deck loses 1 card, and only discarded cards
            // that are targets are shown.
            IEnumerator cDiscard = DiscardTopCards(
                decisionMaker: DecisionMaker,
                turnTakerCriteria: new LinqTurnTakerCriteria(
                    (TurnTaker tt) => !tt.IsHero || !tt.ToHero().IsIncapacitatedOrOutOfGame,
                    "villain, heroes, or environment"),
                turnTakerLocationToDiscard: (TurnTaker tt) => tt.Deck,
                amount: 1,
                storedResultsTurnTakers: null,
                storedResultsMove: storedResults,
                showCards: (Card c) => c.IsTarget,
                responsibleTurnTaker: TurnTaker
            );

            // In Unity the discard runs as an engine coroutine; otherwise it runs to completion
            // before this iterator yields, so the trigger is removed only after every discard has
            // happened.
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(cDiscard);
            }
            else
            {
                GameController.ExhaustCoroutine(cDiscard);
                yield return null;
            }

            // Remove the temporary trigger
            RemoveTrigger(discardTriggerRemover, false);

            yield break;
        }

        /// <summary>
        /// Runs once per matching move, so three targets discarded in one resolution give three
        /// rounds of 1 psychic self-damage to the hero cards matched below.
        /// </summary>
        IEnumerator DiscardTargetResponse(MoveCardAction m)
        {
            // 'Whenever a target is discarded this way, heroes deal themselves 1 psychic damage.'

            List<Card> usingCards = new List<Card>();
            usingCards.Add(m.CardToMove);
            // The discarded card is passed in usingCards with the message before the damage
            // resolves.
            IEnumerator cPerformer = base.SendMessage("A target was discarded. Carousel of Horrors causes the heroes to damage themselves.", Priority.Medium, usingCards);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(cPerformer);
            }
            else
            {
                GameController.ExhaustCoroutine(cPerformer);
                yield return null;
            }

            // Heroes deal themselves 1 psychic damage.
            cPerformer = DealDamageToSelf(
                (Card c) => c.IsHero, 
                1, 
                DamageType.Psychic
            );
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(cPerformer);
            }
            else
            {
                GameController.ExhaustCoroutine(cPerformer);
                yield return null;
            }
        }
    }
}
