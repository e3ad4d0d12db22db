using System;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.TheCelestialTribunal
{
	/// <summary>
	/// Environment card that brings Tribunal A.I. cards back from the trash and keeps Trials
	/// coming.
	/// </summary>
	public class TheCelestialChamberCardController : CardController
	{
		public TheCelestialChamberCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override void AddTriggers()
		{
			//At the start of the environment turn, the environment may put a Tribunal A.I. from its trash into play.
			AddStartOfTurnTrigger((TurnTaker tt) => tt.IsEnvironment, StartOfTurnResponse, TriggerType.PutIntoPlay);

			//At the end of the environment turn, if there are no Trials in play, the environment draws a card and plays it.		
			AddEndOfTurnTrigger((TurnTaker tt) => tt.IsEnvironment, EndOfTurnResponse, new TriggerType[] { TriggerType.PlayCard }, null);
		}

		private IEnumerator StartOfTurnResponse(PhaseChangeAction p)
		{
			// Without this check an empty selection from the trash would be offered.
			if (FindCardsWhere((Card c) => c.IsEnvironment && c.IsInTrash && c.IsTribunalAI).Count() > 0)
			{
				IEnumerator e = SelectCardFromLocationAndMoveIt(DecisionMaker, TurnTaker.Trash, new LinqCardCriteria((Card c) => c.IsTribunalAI, "tribunal a.i.", true), TurnTaker.PlayArea, true, true, false, false, false, null, false, true, null, false, false, null);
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

		private IEnumerator EndOfTurnResponse(PhaseChangeAction p)
		{
			// Counts only environment Trials that are in play; Trials still in the deck or trash
			// do not count.
			if (FindCardsWhere((Card c) => c.IsEnvironment && c.IsInPlay && c.IsTrial).Count() == 0)
			{
				IEnumerator e = PlayTopCardOfDeck(FindEnvironment(), false, 1, false, null, null, null, false, null, false, false, false);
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
}
