/*
 * A bounty card placed next to a non-hero target that rewards the hero while the bounty stands. At
 * the start of this hero's turn, the character gains 1 HP if this card is next to something. Each
 * bounty target that leaves play, alone or in a bulk move, makes the hero draw one card after a
 * message. The card destroys itself when the card it is next to leaves play.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.ChronoRanger
{
    public class DeadOrAliveCardController : BountyCardController
    {
        public DeadOrAliveCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            NextToCardCriteria = new LinqCardCriteria((Card c) => !c.IsHero && c.IsTarget, "non-hero targets");
        }

        public override void AddTriggers()
        {
            // The null check means no healing if this card is not next to any card when the turn
            // starts.
            AddStartOfTurnTrigger((TurnTaker tt) => GetCardThisCardIsNextTo() != null && tt == this.TurnTaker, (PhaseChangeAction p) => GainHP(base.CharacterCard, 1), TriggerType.GainHP);
            // Runs after the leave-play action and tests the card that left.
            this.AddTrigger<TargetLeavesPlayAction>((TargetLeavesPlayAction tlp) => IsBountyTarget(tlp.TargetLeavingPlay), (TargetLeavesPlayAction tlp) => DrawCardResponse(), TriggerType.DrawCard, TriggerTiming.After);
            // Bulk moves are handled by this separate trigger, which fires if at least one moved
            // card is a bounty target.
            this.AddTrigger<BulkMoveCardsAction>((BulkMoveCardsAction bmc) => bmc.CardsToMove.Where(c => IsBountyTarget(c)).Count() > 0, (BulkMoveCardsAction bmc) => DrawCardIncapResponse(bmc), TriggerType.DrawCard, TriggerTiming.After);

            AddIfTheCardThatThisCardIsNextToLeavesPlayDestroyThisCardTrigger();
        }

        private IEnumerator DrawCardResponse()
        {
            // The low-priority message is sent before the draw.
            IEnumerator coroutine = SendMessage(this.Card.Title + " causes " + this.TurnTaker.Name + " to draw a card.", Priority.Low);
            if (this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            coroutine = DrawCard(this.HeroTurnTaker);
            if (this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
        }

        private IEnumerator DrawCardIncapResponse(BulkMoveCardsAction bmc)
        {
            // Each matching card gives one message and one draw. Example: a bulk move carrying two
            // bounty targets gives two messages and two draws.
            IEnumerable<Card> cardsToDestroy = bmc.CardsToMove.Where(c => IsBountyTarget(c));
            foreach(Card c in cardsToDestroy)
            {
                IEnumerator coroutine = DrawCardResponse();
                if (this.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }

            yield return null;
        }
    }
}
