/*
 * Reduces by 2 the first damage each turn that would hit Writhe, then sends what remains to the
 * villain target with the highest HP. Three triggers work on one DealDamageAction. A Before
 * trigger reduces it and stores it in _redirectReducedDamage. A second Before trigger matches the
 * same action by InstanceIdentifier and redirects it. An After trigger sets the per-turn flag and
 * clears the stored state. The redirect and cleanup triggers stay idle until the reduce trigger
 * has stored an action.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheSentinels
{
	public class CaliginousFormCardController : SentinelCardController
	{
		#region Private Members

		/// <summary>
		/// Key of the card property that marks the reduce-and-redirect as spent for the current
		/// turn.
		/// </summary>
		private const string FirstTimeDamage = "FirstTimeDamage";

		/// <summary>
		/// The action being handled between ReduceResponse and MarkAsUsedResponse; null while none
		/// is in progress.
		/// </summary>
		private DealDamageAction _redirectReducedDamage;

		// We need to hang on to the controller that reduced the damage because they may not be the controller of the trigger responsible for redirecting the damage
		private ITrigger _reduceTrigger;
		/// <summary>
		/// Card that receives the per-turn flag; it is set together with _redirectReducedDamage and
		/// cleared with it.
		/// </summary>
		private Card _reduceCard;
		#endregion

		public CaliginousFormCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
        {
			SpecialStringMaker.ShowIfElseSpecialString(() => HasBeenSetToTrueThisTurn(FirstTimeDamage), () => Card.Title + " can no longer reduce and redirect damage this turn.", () => Card.Title + " has not yet reduced and redirected damage this turn.").Condition = () => Card.IsInPlayAndHasGameText;
			SpecialStringMaker.ShowVillainTargetWithHighestHPIfNotVillain(1, 1);
		}

		public override void AddTriggers()
		{
			// The first time Writhe is dealt damage each turn, before damage is dealt, reduce that damage by 2.
			// Then redirect that damage to the villain target with the highest HP.

			_reduceTrigger = AddTrigger<DealDamageAction>((DealDamageAction dd) => dd.AllTargets.Contains(Writhe) && !HasBeenSetToTrueThisTurn(FirstTimeDamage) && dd.Amount > 0, ReduceResponse, TriggerType.ReduceDamage, TriggerTiming.Before);
			// Matches only the action stored by ReduceResponse, and only while Writhe is still its
			// target, so damage already moved elsewhere skips this step.
			AddTrigger<DealDamageAction>((DealDamageAction dd) => dd.Target == Writhe && _redirectReducedDamage != null && _redirectReducedDamage.InstanceIdentifier == dd.InstanceIdentifier, RedirectResponse, TriggerType.RedirectDamage, TriggerTiming.Before);
			// Fires after the stored action resolves, whether or not it was redirected, so the
			// once-per-turn limit also applies to damage that could not be redirected.
			AddTrigger<DealDamageAction>((DealDamageAction dd) => _redirectReducedDamage != null && _redirectReducedDamage.InstanceIdentifier == dd.InstanceIdentifier, MarkAsUsedResponse, TriggerType.Hidden, TriggerTiming.After);
		}

		private IEnumerator ReduceResponse(DealDamageAction dd)
		{
			// Example: Writhe would take 5, the reduction leaves 3, and those 3 are what the next
			// trigger redirects.
			IEnumerator coroutine = ReduceDamage(dd, 2, _reduceTrigger);
			if (UseUnityCoroutines)
			{
				yield return coroutine;
			}
			else
			{
				GameController.ExhaustCoroutine(coroutine);
				yield return DoNothing();
			}



			_reduceCard = Card;
			_redirectReducedDamage = dd;
		}

		private IEnumerator RedirectResponse(DealDamageAction dd)
		{
			if (dd.IsRedirectable)
			{
				List<Card> storedResults = new List<Card>();
				// Select a villain target that has the highest HP
				IEnumerator coroutine = FindTargetWithHighestHitPoints(1, (Card c) => IsVillain(c), storedResults, new DealDamageAction[] { dd });
				if (UseUnityCoroutines)
				{
					yield return coroutine;
				}
				else
				{
					GameController.ExhaustCoroutine(coroutine);
					yield return DoNothing();
				}

				Card selectedVillainTarget = storedResults.FirstOrDefault();

				if (selectedVillainTarget != null)
				{
					coroutine = RedirectDamage(dd, selectedVillainTarget);
					if (UseUnityCoroutines)
					{
						yield return coroutine;
					}
					else
					{
						GameController.ExhaustCoroutine(coroutine);
						yield return DoNothing();
					}
				}
			}
			else
			{
				IEnumerator coroutine = SendMessage("Damage from " + dd.DamageSource.TitleOrName + " cannot be redirected.", Priority.Medium);
				if (UseUnityCoroutines)
				{
					yield return coroutine;
				}
				else
				{
					GameController.ExhaustCoroutine(coroutine);
					yield return DoNothing();
				}
			}
		}

		private IEnumerator MarkAsUsedResponse(DealDamageAction dd)
		{
			SetCardPropertyToTrueIfRealAction(FirstTimeDamage, _reduceCard);
			// Clearing the stored action disarms the redirect and cleanup triggers until the next
			// first-time damage.
			_redirectReducedDamage = null;
			_reduceCard = null;
			yield return null;
		}
	}
}
