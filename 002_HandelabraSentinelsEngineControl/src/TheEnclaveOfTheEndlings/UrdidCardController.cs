/*
 * At the end of its own turn, finds the non-environment target ranked second by highest HP and
 * deals it 2 melee damage, then 2 fire damage, from this card. The two damage actions built first
 * have no target. They are only passed as dealDamageInfo to the target search and are never
 * performed themselves. The damage that lands comes from the two later DealDamage calls.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
namespace Handelabra.Sentinels.Engine.Controller.TheEnclaveOfTheEndlings
{
	public class UrdidCardController : CardController
	{
		public UrdidCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			SpecialStringMaker.ShowNonEnvironmentTargetWithHighestHP(2, 1);
		}

		public override void AddTriggers()
		{
			this.AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, DealDamageResponse, TriggerType.DealDamage);
		}

		private IEnumerator DealDamageResponse(PhaseChangeAction action)
		{
			List<DealDamageAction> damageInstances = new List<DealDamageAction>();
			//"...deals the non-environment target with the highest HP 2 melee and 2 fire damage."
			damageInstances.Add(new DealDamageAction(this.GetCardSource(), new DamageSource(this.GameController, this.Card), null, 2, DamageType.Melee, false, null, null, null, false));
			damageInstances.Add(new DealDamageAction(this.GetCardSource(), new DamageSource(this.GameController, this.Card), null, 2, DamageType.Fire, false, null, null, null, false));
			List<Card> storedResults = new List<Card>();
			// Ranking 2 makes this the second-highest target, and it matches the constructor's
			// shown string.
			IEnumerator coroutine = FindTargetWithHighestHitPoints(2, (Card c) => !c.IsEnvironment, storedResults, dealDamageInfo: damageInstances);
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(coroutine);
			}
			else
			{
				base.GameController.ExhaustCoroutine(coroutine);
			}

			// Empty results mean no target qualified, and then no damage is dealt.
			Card card = storedResults.FirstOrDefault();
			if (card != null)
			{
				IEnumerator meleeDamageCoroutine = DealDamage(Card, card, 2, DamageType.Melee);
				IEnumerator fireDamageCoroutine = DealDamage(Card, card, 2, DamageType.Fire);
				if (UseUnityCoroutines)
				{
					// Melee resolves fully before fire starts, so each hit is its own damage
					// action applied in that order.
					yield return GameController.StartCoroutine(meleeDamageCoroutine);
					yield return GameController.StartCoroutine(fireDamageCoroutine);
				}
				else
				{
					GameController.ExhaustCoroutine(meleeDamageCoroutine);
					GameController.ExhaustCoroutine(fireDamageCoroutine);
				}
			}
			yield break;
		}
	}
}
