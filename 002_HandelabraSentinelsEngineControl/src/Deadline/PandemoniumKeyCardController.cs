/*
 * Plays the top villain card the first time in a turn that an environment card that is also a
 * target enters play. A per-turn card property named by FirstTimeEnteredPlay limits this to once
 * per turn. The trigger tests the property and the response sets it. While this card is in play
 * with game text, a special string shows whether that play has already happened this turn.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Deadline
{
    public class PandemoniumKeyCardController : CardController
    {
        public PandemoniumKeyCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowIfElseSpecialString(() => HasBeenSetToTrueThisTurn(FirstTimeEnteredPlay), () => "An environment target has already entered play this turn.", () => "An environment target has not yet entered play this turn.").Condition = () => Card.IsInPlayAndHasGameText;
        }

        /// <summary>
        /// This is the key for the per-turn flag. It is read by the trigger criteria and the
        /// special string.
        /// </summary>
        private const string FirstTimeEnteredPlay = "FirstTimeEnteredPlay";

        public override void AddTriggers()
        {
            //The first time an environment target enters play each turn, play the top card of the villain deck.
            AddTrigger((CardEntersPlayAction p) => p.CardEnteringPlay.IsEnvironment && p.CardEnteringPlay.IsTarget && !HasBeenSetToTrueThisTurn(FirstTimeEnteredPlay), (CardEntersPlayAction p) => PlayTopCardReponse(p), TriggerType.PlayCard, TriggerTiming.After);             
        }

        /// <summary>
        /// The flag is set before the villain card is played. If that play leads to another
        /// environment target entering play, the trigger's criteria already fail, so the response
        /// does not run again this turn.
        /// </summary>
        private IEnumerator PlayTopCardReponse(CardEntersPlayAction p)
        {
            //Only once this turn
            SetCardPropertyToTrueIfRealAction(FirstTimeEnteredPlay);

            // Played through the response form, using the entering-play action as its trigger.
            IEnumerator coroutine = PlayTheTopCardOfTheVillainDeckResponse(p);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            yield break;
        }
    }
}
