/*
 * Sets up the villain team's play area when the game starts. The card with identifier
 * "ConstantPrattle" is always put into play. Only in challenge mode do "SubtleDiversion" and then
 * "Uncatchable" follow, in that order.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.ErmineTeam
{
    public class ErmineTeamTurnTakerController : TurnTakerController
    {
        public ErmineTeamTurnTakerController(TurnTaker turnTaker, GameController gameController)
            : base(turnTaker, gameController)
        {
        }

        override public IEnumerator StartGame()
        {
            // Put Constant Prattle into play at the start of the game
            IEnumerator coroutine = PutCardIntoPlay_ShuffleDeck("ConstantPrattle");
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            // When the game is not in challenge mode, StartGame ends after ConstantPrattle.
            if (TurnTaker.IsChallenge)
            {
                // Include these cards only in challenge mode
                coroutine = PutCardIntoPlay_ShuffleDeck("SubtleDiversion");
                // Both challenge cards are run in sequence on either branch, with SubtleDiversion
                // resolving before Uncatchable starts.
                IEnumerator putUncatchableCoroutine = PutCardIntoPlay_ShuffleDeck("Uncatchable");
                if (UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(coroutine);
                    yield return this.GameController.StartCoroutine(putUncatchableCoroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(coroutine);
                    this.GameController.ExhaustCoroutine(putUncatchableCoroutine);
                    yield return null;
                }
            }
        }
    }
}
