/*
 * Controls the Sergeant Steel team's turn taker. At game start it passes the agent test and a
 * count of 2 to PutCardsIntoPlay_ShuffleDeck, so agents are in play from the start for the
 * character card's end-of-turn activation to find.
 */
using System.Collections.Generic;
using System.Collections;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.SergeantSteelTeam
{
	public class SergeantSteelTeamTurnTakerController : TurnTakerController
	{
		public SergeantSteelTeamTurnTakerController(TurnTaker turnTaker, GameController gameController)
			: base(turnTaker, gameController)
		{
		}

        public override IEnumerator StartGame()
        {
            IEnumerator coroutine = PutCardsIntoPlay_ShuffleDeck(new LinqCardCriteria((Card c) => c.IsAgent, "agent"), 2);

            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
        }
    }
}
