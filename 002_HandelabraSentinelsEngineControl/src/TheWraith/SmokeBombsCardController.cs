/*
 * Redirects and weakens villain attacks on the weakest hero. A before-damage trigger catches
 * damage from a villain card to a hero target that can count as having the lowest HP.
 * RedirectAndLowerDamage then confirms that target and moves the damage to the highest-HP other
 * hero target, reducing it by 1. A separate reduce-damage trigger is created in AddTriggers, and
 * its handle is kept so the redirect path can apply its reduction through that same trigger.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheWraith
{
	public class SmokeBombsCardController : CardController
	{
		/// <summary>
		/// Set only in AddTriggers and read in RedirectAndLowerDamage, so the redirect path relies
		/// on AddTriggers having run first.
		/// </summary>
		private ITrigger _reduceTrigger;

		public SmokeBombsCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			this.SpecialStringMaker.ShowHeroTargetWithLowestHP(1, 1);
			this.SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 1);
		}

		public override bool AllowFastCoroutinesDuringPretend
		{
			get
			{
				// Returns true only when neither the lowest nor the highest HP among hero cards is
				// tied.
				if (this.GameController.IsLowestHitPointsUnique((Card card) => card.IsHero))
				{
					return this.GameController.IsHighestHitPointsUnique((Card card) => card.IsHero, 1);
				}
				return false;
			}
		}

		public override void AddTriggers()
		{
			List<TriggerType> triggerTypes = new List<TriggerType>
			{
				TriggerType.RedirectDamage,
				TriggerType.ReduceDamage
			};
			Func<DealDamageAction, bool> criteria = delegate(DealDamageAction dealDamage)
			{
				// The operands are joined with non-short-circuit &, so all three checks run even
				// when an earlier one is false.
				return this.IsVillain(dealDamage.DamageSource.Card) & dealDamage.Target.IsHero & this.CanCardBeConsideredLowestHitPoints(dealDamage.Target, (Card c) => c.IsHero, 1);
			};
			// Timing is Before, so the redirect and reduction happen before the damage is dealt.
			base.AddTrigger<DealDamageAction>(criteria, RedirectAndLowerDamage, triggerTypes, TriggerTiming.Before, null, false, true, default(bool?), false, default(bool?), default(TriggerPriority?));
			this._reduceTrigger = base.AddReduceDamageTrigger((DealDamageAction dd) => this.IsVillain(dd.DamageSource.Card) && this.OrderTargetsByLowestHitPoints((Card c) => c.IsHero).Count<Card>() == 1, 1, null, (Card c) => c == this.CharacterCard);
		}

		private IEnumerator RedirectAndLowerDamage(DealDamageAction dealDamage)
		{
			List<bool> shouldRedirect = new List<bool>();
			// The confirming check writes its answer into shouldRedirect, since a coroutine cannot
			// return a value.
			IEnumerator decideE = base.DetermineIfGivenCardIsTargetWithLowestOrHighestHitPoints(dealDamage.Target, false, (Card card) => card.IsHero, dealDamage, shouldRedirect);
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(decideE);
			}
			else
			{
				base.GameController.ExhaustCoroutine(decideE);
				yield return null;
			}
			// This reads the first answer, so the check must have added at least one entry.
			if (shouldRedirect.First<bool>())
			{
				List<Card> storedResults = new List<Card>();
				// The original target is excluded. If no other hero target exists, storedResults
				// stays empty and the damage is left unchanged.
				IEnumerator highestE = base.GameController.FindTargetWithHighestHitPoints(1, (Card card) => card.IsHero && card != dealDamage.Target, storedResults, dealDamage, null, false, false, null, this.GetCardSource(null));
				if (base.UseUnityCoroutines)
				{
					yield return base.GameController.StartCoroutine(highestE);
				}
				else
				{
					base.GameController.ExhaustCoroutine(highestE);
					yield return null;
				}
				if (storedResults.Count<Card>() > 0)
				{
					Card redirectTarget = storedResults.FirstOrDefault<Card>();
					// The redirect runs before the reduction, so the 1-point reduction applies to
					// the new target's damage.
					IEnumerator redirect = base.RedirectDamage(dealDamage, redirectTarget, false);
					IEnumerator reduce = base.ReduceDamage(dealDamage, 1, this._reduceTrigger);
					if (base.UseUnityCoroutines)
					{
						yield return base.GameController.StartCoroutine(redirect);
						yield return base.GameController.StartCoroutine(reduce);
					}
					else
					{
						base.GameController.ExhaustCoroutine(redirect);
						base.GameController.ExhaustCoroutine(reduce);
						yield return null;
					}
				}
			}
			yield break;
		}
	}
}
