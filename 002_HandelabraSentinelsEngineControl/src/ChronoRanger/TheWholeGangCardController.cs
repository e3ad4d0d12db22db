/*
 * Runs a bounty card that sits next to a non-hero target and, when that bounty target leaves play,
 * lets its hero destroy a target with 4 or fewer HP. Two triggers watch for the departure. One
 * handles a single target leaving play; the other handles a bulk move and runs the destroy prompt
 * once for each bounty target among the moved cards. The card also destroys itself when the card
 * it is next to leaves play.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.ChronoRanger
{
    public class TheWholeGangCardController : BountyCardController
    {
        public TheWholeGangCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // Restricts where this card can be placed to non-hero targets.
            this.NextToCardCriteria = new LinqCardCriteria((Card c) => !c.IsHero && c.IsTarget, "non-hero targets", false);
        }

        public override void AddTriggers()
        {
            // Runs after any TargetLeavesPlayAction whose departing card is a bounty target.
            this.AddTrigger<TargetLeavesPlayAction>((TargetLeavesPlayAction tlp) => this.IsBountyTarget(tlp.TargetLeavingPlay), (TargetLeavesPlayAction tlp) => this.DestroyTargetResponse(), TriggerType.DestroyCard, TriggerTiming.After);
            // A bulk move can carry several cards at once, so the criterion only checks that at
            // least one moved card is a bounty target.
            this.AddTrigger<BulkMoveCardsAction>((BulkMoveCardsAction bmc) => (from c in bmc.CardsToMove where this.IsBountyTarget(c) select c).Count() > 0, (BulkMoveCardsAction bmc) => this.DestroyTargetIncapResponse(bmc), TriggerType.DrawCard, TriggerTiming.After);
            this.AddIfTheCardThatThisCardIsNextToLeavesPlayDestroyThisCardTrigger();
        }

        private IEnumerator DestroyTargetResponse()
        {
            // Announces the reward before the selection, so players see why a destroy is being
            // offered.
            IEnumerator coroutine = this.SendMessage(this.Card.Title + " allows " + this.TurnTaker.Name + " to destroy a target with 4 or fewer HP.", Priority.Low, null, true);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            // Excludes targets already being destroyed or leaving play so they are not picked
            // during their own resolution; a target with exactly 4 HP still qualifies.
            coroutine = this.SelectAndDestroyCard(this.HeroTurnTakerController, new LinqCardCriteria((Card c) => c.IsTarget && !c.IsBeingDestroyed && !c.IsLeavingPlay && c.HitPoints <= 4, "targets with 4 or fewer HP", false), true, null);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            yield break;
        }

        private IEnumerator DestroyTargetIncapResponse(BulkMoveCardsAction bmc)
        {
            IEnumerable<Card> cards = from c in bmc.CardsToMove
                                      where this.IsBountyTarget(c)
                                      select c;

            // Each bounty target in the move gets its own prompt, so two bounty targets moved
            // together give two destroy chances.
            foreach (Card card in cards)
            {
                IEnumerator coroutine = this.DestroyTargetResponse();
                if (UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
            yield return null;
        }
    }
}
