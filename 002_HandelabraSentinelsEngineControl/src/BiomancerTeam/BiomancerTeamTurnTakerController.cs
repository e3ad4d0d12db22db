/*
 * Puts two cards from this team's deck that meet the "target" criteria into play, then shuffles
 * the deck.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.BiomancerTeam
{
	public class BiomancerTeamTurnTakerController : TurnTakerController
	{
		public BiomancerTeamTurnTakerController(TurnTaker turnTaker, GameController gameController)
			: base(turnTaker, gameController)
		{
		}

		public override IEnumerator StartGame()
		{
            IEnumerator coroutine = PutCardsIntoPlay_ShuffleDeck(new LinqCardCriteria((Card c) => c.IsTarget, "target"), 2);
            // In Unity mode the coroutine is yielded to the engine's scheduler; otherwise it runs
            // to completion before StartGame returns.
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
            }
        }
	}
}
