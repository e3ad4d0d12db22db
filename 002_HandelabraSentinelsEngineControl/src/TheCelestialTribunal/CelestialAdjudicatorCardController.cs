/*
 * Environment card that shields environment targets and, at the start of each environment turn,
 * brings a Trial into play from its deck. Its status string lists each card that has a Trial next
 * to it.
 */
using System;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.TheCelestialTribunal
{
	public class CelestialAdjudicatorCardController : CardController
	{
		public CelestialAdjudicatorCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			SpecialStringMaker.ShowListOfCards(new LinqCardCriteria((Card c) => c.NextToLocation.Cards.Where((Card nc) => nc.IsTrial).Count() > 0, "targets next to trials", false, false, null, null), null);
		}

		public override void AddTriggers()
		{
			//Reduce damage dealt to environment targets by 1.
			AddReduceDamageTrigger((Card c) => c.IsEnvironment, 1);

			// Fires at the start of any environment turn; the response reveals from this card's
			// deck until one card matching the trial criteria is put into play.
			AddStartOfTurnTrigger((TurnTaker tt) => tt.IsEnvironment, StartOfTurnResponse, TriggerType.PutIntoPlay);
		}

		private IEnumerator StartOfTurnResponse(PhaseChangeAction p)
		{
			IEnumerator e = RevealCards_PutSomeIntoPlay_DiscardRemaining(TurnTaker.Deck, null, new LinqCardCriteria((Card c) => c.IsTrial, "trial", true), true, null, null, null, false, 1);
			// Under Unity the step runs as an engine coroutine; otherwise it is exhausted
			// synchronously before this response continues.
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(e);
			}
			else
			{
				GameController.ExhaustCoroutine(e);
				yield return null;
			}
		}
	}
}
