/*
 * When played, this card makes the environment play the top cards of its deck. It runs that play
 * as a coroutine, which is either handed to Unity or drained at once.
 */
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.TheChairman
{
    public class RookCityIsMineCardController : ChairmanOperativeCardController
    {
        public RookCityIsMineCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            // Asks the environment turn taker's controller to play from its own deck rather than
            // this card's deck; the 2 after the optional flag sets how many cards are played.
            IEnumerator coroutine = base.PlayTopCardOfDeck(base.GameController.FindEnvironmentTurnTakerController(), false, 2, false, null, null, null, false, null, false, false, false);
            // The same coroutine is either yielded to Unity's scheduler or run to completion by
            // ExhaustCoroutine, so the play happens whether or not Unity drives the game.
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
