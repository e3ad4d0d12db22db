/*
 * At the end of its owner's turn, the card plays the top environment card and then destroys itself
 * if three or more vampires with game text are in play. At the start of its owner's turn, every
 * vampire deals 2 melee damage to the hero target with the highest HP.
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
	public class FeastOfFleshCardController : CardController
	{
		public FeastOfFleshCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
			
		}

		public override void AddTriggers()
		{
			AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, PlayCardResponse, TriggerType.PlayCard);
			AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DealDamageResponse, TriggerType.DealDamage);
		}

		private IEnumerator PlayCardResponse(PhaseChangeAction action)
		{
			IEnumerator coroutine = PlayTheTopCardOfTheEnvironmentDeckResponse(action);
			if (UseUnityCoroutines) { yield return GameController.StartCoroutine(coroutine); } else { GameController.ExhaustCoroutine(coroutine); yield return null; }

			// The count is taken after the play, so a vampire entering from that play counts: two
			// vampires already in play plus a new one gives 3, and the card is destroyed.
			if (FindCardsWhere((Card c) => c.IsVampire && c.IsInPlayAndHasGameText).Count() >= 3)
			{
				coroutine = DestroyCard(Card);
				if (UseUnityCoroutines) { yield return GameController.StartCoroutine(coroutine); } else { GameController.ExhaustCoroutine(coroutine); yield return null; }
			}
		}

		private IEnumerator DealDamageResponse(PhaseChangeAction action)
		{
			// All vampires act as sources against a single target, the one hero target with the
			// highest HP.
			IEnumerator coroutine = MultipleDamageSourcesDealDamageToOneTarget(new LinqCardCriteria((Card c) => c.IsVampire, "vampires", false), TargetType.HighestHP, 1, new LinqCardCriteria((Card c) => c.IsHero, "hero targets", false), 2, DamageType.Melee);
			if (UseUnityCoroutines) { yield return GameController.StartCoroutine(coroutine); } else { GameController.ExhaustCoroutine(coroutine); yield return null; }
		}
	}
}
