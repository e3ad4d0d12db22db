/*
 * A bounty card placed next to a non-hero target that makes the hero draw three cards whenever a
 * bounty target leaves play. It follows the same shape as DeadOrAlive: a leave-play trigger for
 * single targets, a bulk-move trigger that repeats the reward for each matching card, and
 * self-destruction when the card it is next to leaves play.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.ChronoRanger
{
    public class KillOnSightCardController : BountyCardController
    {
        public KillOnSightCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            NextToCardCriteria = new LinqCardCriteria((Card c) => !c.IsHero && c.IsTarget, "non-hero targets");
        }

        public override void AddTriggers()
        {
            // Uses After timing, so the target has already left when the reward is given.
            this.AddTrigger<TargetLeavesPlayAction>((TargetLeavesPlayAction tlp) => IsBountyTarget(tlp.TargetLeavingPlay), (TargetLeavesPlayAction tlp) => DrawCardsResponse(), TriggerType.DrawCard, TriggerTiming.After);
            // Fires when at least one card in a bulk move is a bounty target.
            this.AddTrigger<BulkMoveCardsAction>((BulkMoveCardsAction bmc) => bmc.CardsToMove.Where(c => IsBountyTarget(c)).Count() > 0, (BulkMoveCardsAction bmc) => DrawCardsIncapResponse(bmc), TriggerType.DrawCard, TriggerTiming.After);

            AddIfTheCardThatThisCardIsNextToLeavesPlayDestroyThisCardTrigger();
        }

        private IEnumerator DrawCardsResponse()
        {
            // The message text says 3 to match the DrawCards count below, so change both together.
            IEnumerator coroutine = SendMessage(this.Card.Title + " causes " + this.TurnTaker.Name + " to draw 3 cards.", Priority.Low);
            if (this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            coroutine = DrawCards(this.HeroTurnTakerController, 3);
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

        private IEnumerator DrawCardsIncapResponse(BulkMoveCardsAction bmc)
        {
            // Example: a bulk move with two bounty targets runs the response twice, giving two
            // messages and six cards drawn.
            IEnumerable<Card> cardsToDestroy = bmc.CardsToMove.Where(c => IsBountyTarget(c));
            foreach (Card c in cardsToDestroy)
            {
                IEnumerator coroutine = DrawCardsResponse();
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

            // This final null yield also runs when no card matched.
            yield return null;
        }
    }
}
