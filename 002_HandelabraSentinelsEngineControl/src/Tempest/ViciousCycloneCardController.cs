/*
 * Enters play next to a chosen target. At the start of each of this turn taker's turns, it has the
 * hero select cards to discard, with 3 as the count. It then deals 1 projectile damage to the card
 * it is next to once for each card discarded. A second trigger destroys this card when that card
 * leaves play.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Tempest
{
	public class ViciousCycloneCardController : CardController
	{
		public ViciousCycloneCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {

        }

		public override void AddTriggers()
		{
            // The null check stops the response from running while this card is next to nothing.
            AddStartOfTurnTrigger((TurnTaker tt) => GetCardThisCardIsNextTo() != null && tt == TurnTaker, DiscardAndDealDamageResponse, new TriggerType[] { TriggerType.DiscardCard, TriggerType.DealDamage });
            AddIfTheCardThatThisCardIsNextToLeavesPlayDestroyThisCardTrigger();
		}

        /// <summary>
        /// Replaces the normal play area with a spot next to a card chosen from those with
        /// IsTarget. The chosen placement goes into storedResults.
        /// </summary>
        public override IEnumerator DeterminePlayLocation(List<MoveCardDestination> storedResults, bool isPutIntoPlay, List<IDecision> decisionSources, Location overridePlayArea = null, LinqTurnTakerCriteria additionalTurnTakerCriteria = null)
		{
            IEnumerator nextE = SelectCardThisCardWillMoveNextTo(new LinqCardCriteria((Card c) => c.IsTarget, "targets", false), storedResults, isPutIntoPlay, decisionSources);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(nextE);
            }
            else
            {
                this.GameController.ExhaustCoroutine(nextE);
                yield return null;
            }
            yield break;
		}

        private IEnumerator DiscardAndDealDamageResponse(PhaseChangeAction phaseChange)
        {
            // Collects the discard actions so that only discards that actually happened are
            // counted.
            List<DiscardCardAction> storedResults = new List<DiscardCardAction>();
            IEnumerator discard = SelectAndDiscardCards(HeroTurnTakerController, 3, false, 0, storedResults: storedResults);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(discard);
            }
            else
            {
                this.GameController.ExhaustCoroutine(discard);
                yield return null;
            }
            // For example, discarding 2 cards gives two separate 1-damage actions, not one action
            // of 2.
            int numberDiscarded = GetNumberOfCardsDiscarded(storedResults);
            for (int i = 0; i < numberDiscarded; i++)
            {
                // The target is looked up on each pass, so the hit goes to whatever card this is
                // next to at that moment.
                IEnumerator damage = DealDamage(CharacterCard, GetCardThisCardIsNextTo(), 1, DamageType.Projectile);
                if (UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(damage);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(damage);
                    yield return null;
                }
            }
            yield break;
        }
    }
}
