/*
 * At the start of its owner's turn, the card deals 1 melee and then 1 fire damage to each other
 * target. Afterwards, if no vampire with game text is in play, the decision maker destroys an
 * environment card. The vampire check runs after the damage, so vampires destroyed by that damage
 * no longer count.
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
	public class AngryMobCardController : CardController
	{
		public AngryMobCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
			
		}

		public override void AddTriggers()
		{
			AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DealMuchDamageResponse, TriggerType.DealDamage);
		}

		private IEnumerator DealMuchDamageResponse(PhaseChangeAction action)
		{
			List<DealDamageAction> info = new List<DealDamageAction>();
			// Both instances leave the target null so the predicate passed below picks who is hit.
			info.Add(new DealDamageAction(GetCardSource(), new DamageSource(GameController, Card), null, 1, DamageType.Melee));
			info.Add(new DealDamageAction(GetCardSource(), new DamageSource(GameController, Card), null, 1, DamageType.Fire));
			// Excluding Card keeps it from damaging itself.
			IEnumerator coroutine = DealMultipleInstancesOfDamage(info, (Card c) => c != Card);
			if (UseUnityCoroutines) { yield return GameController.StartCoroutine(coroutine); } else { GameController.ExhaustCoroutine(coroutine); yield return null; }

			if (FindCardsWhere((Card c) => c.IsInPlayAndHasGameText && c.IsVampire).Count() == 0)
			{
				coroutine = SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria((Card c) => c.IsEnvironment, "environment"));
				if (UseUnityCoroutines) { yield return GameController.StartCoroutine(coroutine); } else { GameController.ExhaustCoroutine(coroutine); yield return null; }
			}
		}
	}
}
