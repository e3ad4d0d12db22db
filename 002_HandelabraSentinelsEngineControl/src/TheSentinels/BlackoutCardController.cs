/*
 * Lets the team pick one of its living character cards to deal 2 melee damage to a chosen target.
 * If Writhe was the source and the hit landed on a card that is still in play, the damaged card
 * then deals 2 infernal damage to every non-hero target. Each step passes its result to the next
 * through a stored-result list that the helper fills.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheSentinels
{
	public class BlackoutCardController : SentinelCardController
	{
        public BlackoutCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
			SpecialStringMaker.ShowIfElseSpecialString(() => Writhe.IsActive, () => Writhe.Title + " is active.", () => Writhe.Title + " is not active.");
        }

        public override IEnumerator Play()
		{
			List<Card> storedResults = new List<Card>();
			//Select a target
			IEnumerator coroutine = SelectActiveHeroCharacterCardToDealDamage(storedResults, 2, DamageType.Melee);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(coroutine);
			}
			// The list stays empty when nothing was chosen, so a null here ends the card with no
			// damage.
			Card selectedTarget = storedResults.FirstOrDefault();
			if (selectedTarget != null)
			{
				List<DealDamageAction> storedDamage = new List<DealDamageAction>();

				//deal 2 melee damage to a chosen target
				coroutine = SelectTargetAndDealDamage(selectedTarget, 2, DamageType.Melee, storedResults: storedDamage);
				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(coroutine);
				}
				else
				{
					GameController.ExhaustCoroutine(coroutine);
				}

				DealDamageAction selectedTargetDamage = storedDamage.FirstOrDefault();
				// DidDealDamage must be true, so a hit that dealt nothing does not chain. The
				// damaged target must also still be in play with game text, because it becomes the
				// source of the follow-up damage.
				if (selectedTargetDamage != null && selectedTargetDamage.DidDealDamage && selectedTargetDamage.DamageSource.IsSameCard(Writhe) && selectedTargetDamage.Target != null && selectedTargetDamage.Target.IsInPlayAndHasGameText)
				{
					coroutine = DealDamage(selectedTargetDamage.Target, (Card c) => !c.IsHero, 2, DamageType.Infernal);
					if(UseUnityCoroutines)
					{
						yield return GameController.StartCoroutine(coroutine);
					}
					else
					{
						GameController.ExhaustCoroutine(coroutine);
					}
				}
			}
		}
	}
}
