/*
 * Sets up this turn taker at game start by putting one gladiator card into play and shuffling the
 * deck.
 */
using System.Collections;

using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.KaargraWarfang
{
    public class KaargraWarfangTurnTakerController : TurnTakerController
    {
        public KaargraWarfangTurnTakerController(TurnTaker turnTaker, GameController gameController) : base(turnTaker, gameController)
        {
        }

        public override IEnumerator StartGame()
        {
            IEnumerator coroutine = base.PutCardsIntoPlay_ShuffleDeck(new LinqCardCriteria((Card c) => c.IsGladiator, "gladiator", true, false, null, null), 1);
            // Under Unity the coroutine is yielded to the engine's scheduler; otherwise it is run
            // through ExhaustCoroutine before StartGame goes on. The same pattern appears wherever
            // these files run a coroutine.
            if (base.UseUnityCoroutines)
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
