/*
 * At game start, the villain turn taker puts the card with identifier EngineOfDestruction into
 * play and shuffles the deck. That coroutine runs through Unity or synchronously, depending on
 * UseUnityCoroutines.
 */
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.FrightTrainTeam
{
    public class FrightTrainTeamTurnTakerController : TurnTakerController
    {
        public FrightTrainTeamTurnTakerController(TurnTaker turnTaker, GameController gameController)
            : base(turnTaker, gameController)
        {
        }

        public override IEnumerator StartGame()
        {
            IEnumerator coroutine = PutCardIntoPlay_ShuffleDeck("EngineOfDestruction");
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
