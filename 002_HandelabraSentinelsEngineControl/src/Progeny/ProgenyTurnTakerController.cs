/*
 * Runs once at game start: the engine's put-into-play-and-shuffle step is given criteria matching
 * cards whose IsScion is set, along with the argument 1.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Progeny
{
    public class ProgenyTurnTakerController : TurnTakerController
    {
        public ProgenyTurnTakerController(TurnTaker turnTaker, GameController gameController)
            : base(turnTaker, gameController)
        {
        }

        public override IEnumerator StartGame()
        {
            IEnumerator coroutine = this.PutCardsIntoPlay_ShuffleDeck(new LinqCardCriteria(c => c.IsScion, "scion", true, false, null, null), 1);
            // Under Unity the step is yielded through StartCoroutine; otherwise ExhaustCoroutine
            // runs it to the end here and one null is yielded, so the caller still sees a step.
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            yield break;
        }
    }

}
