/*
 * At game start, puts the AtomicEndGlaive card into play and shuffles the villain deck. It uses
 * the same choice between Unity coroutines and inline exhaustion as the card controllers.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.Deadline
{
    public class DeadlineTurnTakerController : TurnTakerController
    {
        public DeadlineTurnTakerController(TurnTaker turnTaker, GameController gameController)
            : base(turnTaker, gameController)
        {
        }

        public override IEnumerator StartGame()
        {
            IEnumerator coroutine = PutCardIntoPlay_ShuffleDeck("AtomicEndGlaive");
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
