/*
 * Stops damage dealt by the hero target with the lowest HP. The trigger's criteria limit the
 * response to hero sources that can be considered lowest. The response then settles that exactly
 * and lets the source's player optionally discard two cards to destroy this card. It then cancels
 * the damage.
 */
using System;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.MMFFCC
{
	public class FreakShowCardController : CardController
	{
		public FreakShowCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			SpecialStringMaker.ShowHeroTargetWithLowestHP(1, 1);
		}
		
		public override void AddTriggers()
		{
			// Runs before the damage resolves and ignores pretend damage, so hypothetical damage
			// used for checks sets off nothing.
			AddTrigger<DealDamageAction>((DealDamageAction dd) => dd.DamageSource.IsHero && !dd.IsPretend && base.CanCardBeConsideredLowestHitPoints(dd.DamageSource.Card, (Card c) => c.IsHero, 1), new Func<DealDamageAction, IEnumerator>(MaybeDiscardOrPreventDamageResponse), new TriggerType[]
            {
                TriggerType.CancelAction,
                TriggerType.DiscardCard,
				TriggerType.DestroyCard
            }, TriggerTiming.Before);
		}
		
		private IEnumerator MaybeDiscardOrPreventDamageResponse(DealDamageAction dd)
		{
			Card damageSource = dd.DamageSource.Card;
			
			List<bool> isLowest = new List<bool>();
			// The criteria only say the source can be considered lowest; this call resolves it,
			// with dd passed for context, and stores the answer as the first bool.
			IEnumerator coroutine = base.DetermineIfGivenCardIsTargetWithLowestOrHighestHitPoints(damageSource, false, (Card card) => card.IsHero, dd, isLowest);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
			
			if (isLowest.First<bool>()) {
				// Only sources owned by a hero get the discard offer; the damage is cancelled
				// either way.
				if (damageSource.Owner.IsHero) {
					HeroTurnTakerController heroTurnTakerController = base.FindHeroTurnTakerController((HeroTurnTaker)damageSource.Owner);
					List<DiscardCardAction> storedDiscard = new List<DiscardCardAction>();
					// Discarding up to two cards is optional, and the stored actions record how
					// many were actually discarded.
					coroutine = base.SelectAndDiscardCards(heroTurnTakerController, new int?(2), true, null, storedDiscard, false, null, null, null, SelectionType.DiscardCard, null);
					if (base.UseUnityCoroutines) {
						yield return base.GameController.StartCoroutine(coroutine);
					} else {
						base.GameController.ExhaustCoroutine(coroutine);
						yield return null;
					}
					
					// A count above 1 means both cards were discarded; discarding one or none
					// leaves this card in play.
					if (storedDiscard.Count<DiscardCardAction>() > 1) {
						coroutine = DestroyCard(Card, false, null, null, null, null, null, null);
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
				}
				
				// Cancellation follows the discard step whatever its outcome, so damage from a
				// lowest-HP hero source is never dealt.
				IEnumerator cancel = base.CancelAction(dd, true, true);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(cancel);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(cancel);
                    yield return null;
                }
			}
			
			yield break;
		}
	}
}
