/*
 * Sets up this villain at game start with a single PutCardsIntoPlay_ShuffleDeck call. The call
 * selects condition cards and passes H as the count, so the number of conditions put into play
 * scales with H.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.WagerMaster
{
    public class WagerMasterTurnTakerController : TurnTakerController
    {

        public WagerMasterTurnTakerController(TurnTaker turnTaker, GameController gameController)
            : base(turnTaker, gameController)
        {
        }

        public override IEnumerator StartGame()
        {
            // The condition criteria here match the cards that the character's flip response and
            // indestructibility rules act on.
            IEnumerator coroutine = PutCardsIntoPlay_ShuffleDeck(new LinqCardCriteria((c) => c.IsCondition), H);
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
