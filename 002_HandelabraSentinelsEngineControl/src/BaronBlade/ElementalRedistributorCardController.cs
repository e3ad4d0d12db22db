/*
 * Villain card that redirects Fire, Energy and Lightning damage aimed at the villain character
 * card to the hero target with the lowest HP. The trigger runs before the damage resolves. Its
 * response first finds the lowest-HP hero target and then redirects the pending damage to it.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.BaronBlade
{
	public class ElementalRedistributorCardController : CardController
	{
		public ElementalRedistributorCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowHeroTargetWithLowestHP(1, 1);
		}

		/// <summary>
		/// Marks a ChangeDamageTypeAction as a condition for this card's redirect, since the
		/// trigger only matches by damage type.
		/// </summary>
		public override bool IsActionConditionForRedirect(GameAction action)
		{
            return action is ChangeDamageTypeAction;
		}

		public override void AddTriggers()
		{
			//Redirects fire, energy and lightning damage dealt to Baron Blade to the hero target with the lowest HP.
			AddTrigger((DealDamageAction dealDamage) => dealDamage.Target == CharacterCard && (dealDamage.DamageType == DamageType.Fire || dealDamage.DamageType == DamageType.Energy || dealDamage.DamageType == DamageType.Lightning), Response, TriggerType.RedirectDamage, TriggerTiming.Before);
        }

		private IEnumerator Response(DealDamageAction dealDamage)
		{
			List<Card> storedResults = new List<Card>();
			// The search is given the pending damage action and writes its pick into storedResults
			// rather than returning it, so the list is read only after the coroutine has run.
			IEnumerator coroutine = GameController.FindTargetWithLowestHitPoints(1, (Card card) => card.IsHero, storedResults, dealDamage, null, false, false, null, GetCardSource());
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
			Card lowestTarget = storedResults.FirstOrDefault();
			// If no hero target is found, the damage keeps going to the villain character.
			if (lowestTarget != null)
			{
				coroutine = RedirectDamage(dealDamage, lowestTarget);
				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(coroutine);
				}
				else
				{
					GameController.ExhaustCoroutine(coroutine);
					yield return null;
				}
			}
			yield break;
		}
	}
}
