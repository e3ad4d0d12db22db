/*
 * After this deck's character card deals damage to a hero, the Clone with the lowest HP deals 1
 * Melee damage to the hero target with the highest HP. The Clone is found first and then used as
 * the damage source. If no Clone is found, only a low-priority message is sent.
 */
using System;
using Handelabra.Sentinels.Engine.Controller;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.ProletariatTeam
{
	public class FlankingManeuversCardController : CardController
	{
		public FlankingManeuversCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 1);
		}

		public override void AddTriggers()
		{
			// The trigger fires after the action and only if damage was actually dealt, so a hit
			// that deals no damage causes no follow-up.
			AddTrigger<DealDamageAction>((DealDamageAction dd) => dd.DidDealDamage && dd.Target.IsHero && dd.DamageSource.Card == CharacterCard, DealDamageToHighestResponse, TriggerType.DealDamage, TriggerTiming.After);
		}

		private IEnumerator DealDamageToHighestResponse(DealDamageAction dd)
		{
			var storedResults = new List<Card>();

			//This damage doesn't do anything but let us check for active clones.
			DealDamageAction damage = new DealDamageAction(GetCardSource(), null, null, 1, DamageType.Melee);

			// The dummy action has a null source and target and is never performed here; it is
			// only handed to the lookup. Only the first Clone found is used below.
			IEnumerator coroutine = FindTargetWithLowestHitPoints(1, (Card c) => c.IsClone, storedResults, new DealDamageAction[] { damage });
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}

			if (storedResults.Count() > 0)
			{
				var targetCoroutine = DealDamageToHighestHP(storedResults.First(), 1, (Card c) => c.IsHero, 1, DamageType.Melee);
				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(targetCoroutine);
				}
				else
				{
					GameController.ExhaustCoroutine(targetCoroutine);
					yield return null;
				}
			}
			else
			{
				coroutine = GameController.SendMessageAction("Flanking Manuevers will not cause additional damage to be dealt because there are no clone cards in play.", Priority.Low, GetCardSource());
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
		}
	}
}
