/*
 * Starts this villain team's game by putting the card identified as "Chiquito" into play and
 * shuffling the deck, running that step through Unity or the synchronous exhaust path depending on
 * UseUnityCoroutines.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Controller.MMFFCC;

namespace Handelabra.Sentinels.Engine.Controller.LaCapitanTeam
{
    public class LaCapitanTeamTurnTakerController : TurnTakerController
    {
        public LaCapitanTeamTurnTakerController(TurnTaker turnTaker, GameController gameController)
           : base(turnTaker, gameController)
        {
        }

        public override IEnumerator StartGame()
        {
			//Start with Chiquito in play.
			IEnumerator coroutine = PutCardIntoPlay_ShuffleDeck("Chiquito");
			// The yield null in the exhaust branch keeps the method a valid iterator after the
			// step has already run synchronously.
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(coroutine);
			}
			else
			{
				base.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
		}
    }
}
