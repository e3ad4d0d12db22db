/*
 * Draws four cards for the decision maker, then offers an optional play of one card from hand.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheSentinels
{
	public class TeamCommunicationCardController : SentinelCardController
	{
		public TeamCommunicationCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
		}

		public override IEnumerator Play()
		{
			// All four draws finish before the play prompt, so any of the new cards can be the one
			// played.
			IEnumerator coroutine = DrawCards(DecisionMaker, 4);
			if (this.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(coroutine);
			}
			else
			{
				base.GameController.ExhaustCoroutine(coroutine);
			}
			// The play is optional, so the player may keep every card in hand.
			coroutine = SelectAndPlayCardFromHand(DecisionMaker, optional: true);
			if (this.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(coroutine);
			}
			else
			{
				base.GameController.ExhaustCoroutine(coroutine);
			}
			yield break;
		}
	}
}
