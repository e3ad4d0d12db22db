/*
 * An underbosses tied to "Thief" by the base class. After each hero card is actually destroyed, it
 * heals the villain characters 3 HP each. GainHPResponse chooses which of the two characters to
 * heal and builds a matching message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheChairman
{
    public class TheFenceCardController : UnderbossCardController
    {
        public TheFenceCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
			CardIdentifierToSearchForAtEndOfTurn = "Thief";
		}

		public override void AddTriggers()
		{
			//Whenever a hero card is destroyed, The Chairman and The Operative each regain 3 HP.
			Func<DestroyCardAction, bool> destroyCardCriteria = (DestroyCardAction destroyCard) => destroyCard.CardToDestroy.Card.IsHero && destroyCard.WasCardDestroyed;
			
			// The trigger is timed After and requires WasCardDestroyed, so a destruction that did
			// not happen heals nothing.
			AddTrigger<DestroyCardAction>(destroyCardCriteria, GainHPResponse, TriggerType.GainHP, TriggerTiming.After);
			base.AddTriggers();
		}

		/// <summary>
		/// There are three cases. If The Operative is flipped, only The Chairman heals. If she is
		/// unflipped and The Chairman is not in play with game text, only she heals. Otherwise both
		/// heal, with The Chairman first.
		/// </summary>
		private IEnumerator GainHPResponse(DestroyCardAction destroyCard)
		{
			string message = Card.Title + " causes " + TheChairmanCharacterCard.Title + " to regain 3 HP.";
			IEnumerator gainHPCoroutine = GainHP(TheChairmanCharacterCard, 3);
			// This stays null unless both characters heal, and the null checks below then skip it.
			IEnumerator operativeGainHPCoroutine = null;
			if (!TheOperativeCharacterCard.IsFlipped)
			{
				if (!TheChairmanCharacterCard.IsInPlayAndHasGameText)
				{
					message = Card.Title + " causes " + TheOperativeCharacterCard.Title + " to regain 3 HP.";
					gainHPCoroutine = GainHP(TheOperativeCharacterCard, 3);
				}
				else
				{
					message = Card.Title + " causes " + TheChairmanCharacterCard.Title + " and " + TheOperativeCharacterCard.Title + " to each regain 3 HP.";
					operativeGainHPCoroutine = GainHP(TheOperativeCharacterCard, 3);
					
				}
			}
			// The message is shown before any HP is gained.
			IEnumerator messageCoroutine = this.SendMessage(message, Priority.Low, null, true);
			if(UseUnityCoroutines)
            {
				yield return GameController.StartCoroutine(messageCoroutine);
				yield return GameController.StartCoroutine(gainHPCoroutine);
				if(operativeGainHPCoroutine != null)
                {
					yield return GameController.StartCoroutine(operativeGainHPCoroutine);
				}
            }
			else
            {
				GameController.ExhaustCoroutine(messageCoroutine);
				GameController.ExhaustCoroutine(gainHPCoroutine);
				if (operativeGainHPCoroutine != null)
				{
					GameController.ExhaustCoroutine(operativeGainHPCoroutine);
				}
				yield return null;
            }
		}
	}
}
