/*
 * Once per turn, reduces the first damage above zero dealt to the hero's character card by the
 * number of environment targets in play. It also shows that count, and, while the card is in play,
 * whether the reduction has been used this turn.
 */
using System;
using Handelabra.Sentinels.Engine.Model;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using System.Linq;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.TheNaturalist
{
	public class BlendIntoThePackCardController : CardController
	{
		/// <summary>
		/// Card property key that marks the reduction as spent for the turn; both the trigger
		/// criteria and the shown text read it.
		/// </summary>
		private const string WouldBeDealtDamage = "WouldBeDealtDamage";

		public BlendIntoThePackCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria(
				(Card c) => c.IsInPlayAndHasGameText && c.IsEnvironment && c.IsTarget, "environment",
				true, false, "target", "targets"));
			base.SpecialStringMaker.ShowIfElseSpecialString(() => HasBeenSetToTrueThisTurn(WouldBeDealtDamage), () => Card.Title + " can no longer reduce damage this turn.", () => Card.Title + " has not yet reduced damage this turn.", null).Condition = (() => Card.IsInPlayAndHasGameText);
		}

		private ITrigger _reduceTrigger;

		public override void AddTriggers()
		{
			_reduceTrigger = AddTrigger<DealDamageAction>((DealDamageAction dd) => !HasBeenSetToTrueThisTurn(WouldBeDealtDamage) && dd.Target == CharacterCard && dd.Amount > 0, new Func<DealDamageAction, IEnumerator>(ReduceDamageResponse), TriggerType.ReduceDamageLimited, TriggerTiming.Before);
		}

		public IEnumerator ReduceDamageResponse(DealDamageAction dd)
		{
			// Marks the reduction as spent before reducing, so later damage this turn fails the
			// trigger criteria.
			SetCardPropertyToTrueIfRealAction(WouldBeDealtDamage);

			// The count is taken when the reduction is applied. For example, two environment
			// targets in play cut 5 damage to 3.
			Func<DealDamageAction, int> reductionAmount = delegate(DealDamageAction dmg)
			{ return FindCardsWhere(
					(Card c) => c.IsInPlayAndHasGameText && c.IsEnvironment && c.IsTarget).Count();
			};

			IEnumerator coroutine = ReduceDamage(dd, reductionAmount, _reduceTrigger);
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(coroutine);
			}
			else
			{
				base.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
			yield break;
		}
	}
}
