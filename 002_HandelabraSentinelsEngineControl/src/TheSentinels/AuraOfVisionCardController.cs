/*
 * Gives the team a start-of-turn chance for one player to draw a card, but only while the card
 * returned by TheIdealist is active. The constructor adds a status line telling players whether
 * that card is active. AddTriggers binds the turn-start trigger to DrawCardResponse, which checks
 * the condition again each time it fires.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheSentinels
{
	public class AuraOfVisionCardController : SentinelCardController
	{
		public AuraOfVisionCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowIfElseSpecialString(() => TheIdealist.IsActive, () => TheIdealist.Title + " is active.", () => TheIdealist.Title + " is not active.");

		}

        public override void AddTriggers()
        {
            //At the start of your turn, if The Idealist is active, a player may draw a card.
            AddStartOfTurnTrigger(tt => tt == TurnTaker, DrawCardResponse, TriggerType.DrawCard);
        }

        private IEnumerator DrawCardResponse(PhaseChangeAction action)
        {
            // Checked when the trigger fires, not when it is added, so if that card stops being
            // active mid-game, later turns offer no draw.
            if (TheIdealist.IsActive)
            {
                IEnumerator coroutine = SelectHeroToDrawCard(DecisionMaker);

                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                }
            }
            yield break;
        }
    }
}
