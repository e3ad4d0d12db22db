/*
 * Played card in which Guise draws 2 cards and is then asked whether he got what he was looking
 * for. A yes only posts a message. A no discards exactly the cards just drawn and then starts a
 * deck search for a card.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Guise
{
	public class WhereDidILeaveThatCardController : CardController
	{
		public WhereDidILeaveThatCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		#region overrides

		public override IEnumerator Play()
		{
			//Draw 2 cards.
			var storedResultsDraw = new List<DrawCardAction>();
			// Each DrawCardAction is stored in storedResultsDraw so that the no branch can discard
			// only these cards. If fewer than 2 cards are drawn, only the recorded ones are
			// discarded.
			IEnumerator coroutine = DrawCards(DecisionMaker, 2, false, false, storedResultsDraw, true, null);
			// Each step either runs through StartCoroutine under Unity or is run to completion
			// with ExhaustCoroutine. Either way, every step finishes before the next one starts.
			if (this.UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}

			//Ask if the player got what they were looking for.
			List<YesNoDecision> storedResults = new List<YesNoDecision>();
			// The answer is written into storedResults. DidPlayerAnswerYes reads it only after
			// this decision has run, so these two steps must stay in this order.
			coroutine = MakeYesNoDecision(DecisionMaker, SelectionType.GetWhatYouWereLookingFor, false, null, storedResults, null);
			if (this.UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}

			//If they did, just say so.
			if (DidPlayerAnswerYes(storedResults))
			{
				coroutine = SendMessage("Good!", Priority.Low, null, false);
				if (this.UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(coroutine);
				}
				else
				{
					GameController.ExhaustCoroutine(coroutine);
					yield return null;
				}
			}
			else
			{
				//Otherwise, discard all drawn cards...
				coroutine = DiscardCards(DecisionMaker, storedResultsDraw.Select((DrawCardAction d) => d.DrawnCard));
				if (this.UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(coroutine);
				}
				else
				{
					GameController.ExhaustCoroutine(coroutine);
					yield return null;
				}

				//...and search for a card
				coroutine = SearchForCards(DecisionMaker, false, true, 0, 1, new LinqCardCriteria(), false, true, false, false, null, false, null);
				if (this.UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(coroutine);
				}
				else
				{
					GameController.ExhaustCoroutine(coroutine);
					yield return null;
				}
			}

			yield break;
		}

		#endregion overrides
	}
}
