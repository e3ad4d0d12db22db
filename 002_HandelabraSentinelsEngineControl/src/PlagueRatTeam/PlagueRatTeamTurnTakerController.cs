/*
 * Sets up this team at game start by putting handler cards from its deck into play.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection.Emit;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;
using Handelabra.Sentinels.Engine;
namespace Handelabra.Sentinels.Engine.Controller.PlagueRatTeam
{
	public class PlagueRatTeamTurnTakerController : TurnTakerController
	{
		public PlagueRatTeamTurnTakerController(TurnTaker turnTaker, GameController gameController)
			: base(turnTaker, gameController)
		{
		}

		public override IEnumerator StartGame()
		{
			// The criteria select handler cards, 2 is passed as the count, and the call's name
			// shows the deck is shuffled afterwards.
			IEnumerator coroutine = PutCardsIntoPlay_ShuffleDeck(new LinqCardCriteria((Card c) => c.IsHandler, "handler"), 2);

			if (this.UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(coroutine);
			}
			else
			{
				this.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
		}

	}
}
