/*
 * At game start, puts one nemesis card from the deck into play, then on advanced difficulty also
 * puts up to two snare cards into play. Each step goes through PutCardsIntoPlay_ShuffleDeck and
 * runs to completion before the next one begins.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.AmbuscadeTeam
{
    public class AmbuscadeTeamTurnTakerController : TurnTakerController
    {
        public AmbuscadeTeamTurnTakerController(TurnTaker turnTaker, GameController gameController)
            : base(turnTaker, gameController)
        {
        }

        /// <summary>
        /// AT start of game, put "Nemesis" card into play
        /// </summary>
        public override IEnumerator StartGame()
        {
            // Both steps reuse this variable, and each coroutine finishes before the variable is
            // reassigned.
            IEnumerator startGameCoroutine;

            //play the first Nemesis card
            startGameCoroutine = PutCardsIntoPlay_ShuffleDeck(new LinqCardCriteria((c) => c.IsNemesis, "nemesis", true, false, null, null), 1);
            // Under Unity the engine schedules the coroutine; otherwise ExhaustCoroutine runs it
            // to its end right here, so the nemesis step always resolves before the snare step in
            // both modes.
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(startGameCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(startGameCoroutine);
                yield return null;
            }

            // put up to 2 snare cards into play (advanced)
            if (TurnTaker.IsAdvanced)
            {
                startGameCoroutine = PutCardsIntoPlay_ShuffleDeck(new LinqCardCriteria((c) => c.IsSnare, "snare", true, false, null, null), 2);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(startGameCoroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(startGameCoroutine);
                    yield return null;
                }
            }

            yield break;
        }

    }
}
