using System;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.TheCelestialTribunal
{
	/// <summary>
	/// Trial that attaches to a villain target and replaces itself with a new environment play when
	/// it goes.
	/// </summary>
	public class FoundWantingCardController : CardController
	{
		public FoundWantingCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override IEnumerator DeterminePlayLocation(List<MoveCardDestination> storedResults, bool isPutIntoPlay, List<IDecision> decisionSources, Location overridePlayArea = null, LinqTurnTakerCriteria additionalTurnTakerCriteria = null)
		{
			//Play this card next to a villain target without a Trial adjacent.
			IEnumerator e = SelectCardThisCardWillMoveNextTo(new LinqCardCriteria((Card c) => c.IsVillain && c.IsTarget && c.NextToLocation.Cards.Where((Card nc) => nc.IsTrial).Count() == 0, "villain targets with without trials", false, false, null, null), storedResults, isPutIntoPlay, decisionSources);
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

		public override void AddTriggers()
		{
			//When the target next to this card leaves play, destroy this card.
			AddTrigger((TargetLeavesPlayAction tlp) => tlp.TargetLeavingPlay == GetCardThisCardIsNextTo(), (TargetLeavesPlayAction tlp) => DestroyCard(Card, false, null, null, null, null, null, null), TriggerType.DestroyCard, TriggerTiming.After);

			//When this card is destroyed, the environment draws a card and plays it.
			AddWhenDestroyedTrigger((DestroyCardAction dc) => PlayTopCardOfDeck(FindEnvironment(), false, 1, false, null, null, null, false, null, false, false, true), TriggerType.PlayCard);
		}
	}
}
