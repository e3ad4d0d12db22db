/*
 * At the end of its owner's turn, if a vampire is in play, the vampire with the highest HP deals 2
 * melee damage to the lowest-HP non-vampire. If that hit lands on a character card, the damaged
 * card deals 2 infernal damage to non-vampire targets, and this card is destroyed. The constructor
 * adds UI strings that show the likely attacker and victim.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.TheCourtOfBlood
{
	public class InfectingAnHeirCardController : CardController
	{
		public InfectingAnHeirCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
			// The two conditions are exact opposites, so only one of these strings shows at a
			// time.
			SpecialStringMaker.ShowHighestHP(1, null, new LinqCardCriteria((Card c) => c.IsInPlay && c.IsVampire, "vampire", true, false, "target", "targets")).Condition = () => FindCardsWhere((Card c) => c.IsInPlay && c.IsVampire).Count() > 0;
			SpecialStringMaker.ShowSpecialString(() => "There are no vampire targets in play.").Condition = () => FindCardsWhere((Card c) => c.IsInPlay && c.IsVampire).Count() == 0;
			SpecialStringMaker.ShowLowestHP(1, null, new LinqCardCriteria((Card c) => c.IsInPlay && !c.IsVampire, "non-vampire", true, false, "target", "targets"));
		}

		public override void AddTriggers()
		{
			AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DealMuchDamageResponse, TriggerType.DealDamage);
		}

		private IEnumerator DealMuchDamageResponse(PhaseChangeAction action)
		{
            // With no vampire having game text in play, nothing happens beyond a debug log.
            if (FindCardsWhere((Card c) => c.IsVampire && c.IsInPlayAndHasGameText).Count() > 0)
			{
				List<Card> storedResults = new List<Card>();
				IEnumerator coroutine = FindTargetWithHighestHitPoints(1, (Card c) => c.IsVampire, storedResults);
				if (UseUnityCoroutines) { yield return GameController.StartCoroutine(coroutine); } else { GameController.ExhaustCoroutine(coroutine); yield return null; }
				
				// Still null-checked, since the search may find nothing.
				Card vampireTarget = storedResults.FirstOrDefault();
				if(vampireTarget != null)
				{
			        List<DealDamageAction> results = new List<DealDamageAction>();
					// results captures the damage action so the outcome can be inspected below.
					coroutine = DealDamageToLowestHP(vampireTarget, 1, (Card c) => !c.IsVampire, 2, DamageType.Melee, storedResults: results);
					if (UseUnityCoroutines) { yield return GameController.StartCoroutine(coroutine); } else { GameController.ExhaustCoroutine(coroutine); yield return null; }

					DealDamageAction checkDamage = results.FirstOrDefault();
					if(checkDamage != null)
					{
						Card damagedTarget = checkDamage.Target;
						// All three must hold: damage got through, a target exists, and that
						// target is a character card. Otherwise the card stays in play.
						if(checkDamage.DidDealDamage && damagedTarget != null && damagedTarget.IsCharacter)
						{
							coroutine = DealDamage(damagedTarget, (Card c) => !c.IsVampire, 2, DamageType.Infernal);
							if (UseUnityCoroutines) { yield return GameController.StartCoroutine(coroutine); } else { GameController.ExhaustCoroutine(coroutine); yield return null; }

							// The card is destroyed only after the follow-up damage has finished.
							coroutine = DestroyCard(Card);
							if (UseUnityCoroutines) { yield return GameController.StartCoroutine(coroutine); } else { GameController.ExhaustCoroutine(coroutine); yield return null; }
						}
					}
				}
			}
            else
            {
                Log.Debug("There are no vampires in play to infect an heir.");
            }
        }
	}
}
