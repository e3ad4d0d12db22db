/*
 * While in play, hero turn takers cannot play hero cards. At the start of this card's owner's
 * turn, each player destroys one hero ongoing card. Then a scion is chosen and destroyed, and
 * finally this card destroys itself, which also ends the card-play lock.
 */
using System;
using System.Collections;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Progeny
{
    public class HourOfReckoningCardController : CardController
    {
        public HourOfReckoningCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // The null check on the controller guards the hero test. The second predicate limits
            // the lock to hero cards.
            base.CannotPlayCards((TurnTakerController turnTaker) => turnTaker != null && turnTaker.IsHero, (Card c) => c.IsHero);
            // The trigger fires only at the start of the turn of the turn taker that owns this
            // card.
            base.AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, new Func<PhaseChangeAction, IEnumerator>(this.DestroyCardsResponse), TriggerType.DestroyCard);
        }

        private IEnumerator DestroyCardsResponse(PhaseChangeAction p)
        {
            // The turn taker criteria accepts every turn taker, so selection is narrowed only by
            // the hero ongoing card criteria. The count of 1 applies to each player.
            IEnumerator coroutine = base.EachPlayerDestroysTheirCards(new LinqTurnTakerCriteria((TurnTaker tt) => true, "heroes with ongoing cards in play"), new LinqCardCriteria((Card c) => c.IsOngoing && c.IsHero, "hero ongoing", true, false, null, null), new int?(1), null, null, null);
            IEnumerator destroyScionCoroutine = base.SelectAndDestroyCard(this.DecisionMaker, new LinqCardCriteria((Card c) => c.IsScion, "scion", true, false, null, null), false, null);
            // Self-destruction comes last, after both the ongoing and scion destructions have been
            // resolved.
            IEnumerator destroySelfCoroutine = base.DestroyCard(this.Card, false, null, null, null, null, null, null);
            if (this.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
                yield return base.GameController.StartCoroutine(destroyScionCoroutine);
                yield return base.GameController.StartCoroutine(destroySelfCoroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                base.GameController.ExhaustCoroutine(destroyScionCoroutine);
                base.GameController.ExhaustCoroutine(destroySelfCoroutine);
                yield return null;
            }
            yield break;
        }
    }
}
