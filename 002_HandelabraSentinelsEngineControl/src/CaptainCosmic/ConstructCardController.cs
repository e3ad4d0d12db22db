/*
 * Base class for construct cards that enter play next to another card. Each subclass passes in the
 * criteria for which card it may sit beside. When the card is played, those criteria are narrowed
 * by any extra owner criteria, and the player is then asked to choose the card.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.CaptainCosmic
{
	public abstract class ConstructCardController : CardController
	{
		public LinqCardCriteria NextToCardCriteria {
			get;
			private set;
		}

		public ConstructCardController(Card card, TurnTakerController turnTakerController, LinqCardCriteria nextToCardCriteria ) : base(card, turnTakerController)
		{
			NextToCardCriteria = nextToCardCriteria;
		}

		public override IEnumerator DeterminePlayLocation(List<MoveCardDestination> storedResults, bool isPutIntoPlay, List<IDecision> decisionSources, Location overridePlayArea = null, LinqTurnTakerCriteria additionalTurnTakerCriteria = null)
		{

			// The combined criterion keeps the subclass's description, so the prompt reads the
			// same with or without owner criteria. A null additionalTurnTakerCriteria lets every
			// owner pass.
			IEnumerator coroutine = SelectCardThisCardWillMoveNextTo(new LinqCardCriteria((c) => NextToCardCriteria.Criteria(c) && (additionalTurnTakerCriteria == null || additionalTurnTakerCriteria.Criteria(c.Owner)), NextToCardCriteria.Description), storedResults, isPutIntoPlay, decisionSources);
			if(UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(coroutine);
			}
			yield break;
		}
	}
}
