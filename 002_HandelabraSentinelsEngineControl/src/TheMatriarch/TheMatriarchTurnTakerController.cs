/*
 * Opens the game by playing MaskOfTheMatriarch with the villain character card as the source, and
 * then shuffling the villain deck. The play finishes before the shuffle begins, so the mask is
 * already out of the deck and the cards left there are randomized.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
 
namespace Handelabra.Sentinels.Engine.Controller.TheMatriarch
{
    public class TheMatriarchTurnTakerController : TurnTakerController
    {
        public TheMatriarchTurnTakerController(TurnTaker turnTaker, GameController gameController)
            : base(turnTaker, gameController)
        {

        }

        public override IEnumerator StartGame()
        {
            Card matriarchMask = TurnTaker.GetCardByIdentifier("MaskOfTheMatriarch");
            IEnumerator coroutine = GameController.PlayCard(this, matriarchMask, true, null, false, null, null, false, null, null, null, false, false, true, new CardSource(this.CharacterCardController));
            // Created before the play runs but started only after it in both coroutine modes, so
            // the shuffle never happens while the mask is still in the deck.
            IEnumerator shuffleCoroutine = GameController.ShuffleCards(TurnTaker.Deck, new CardSource(this.CharacterCardController));

            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
                yield return GameController.StartCoroutine(shuffleCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                GameController.ExhaustCoroutine(shuffleCoroutine);
            }
            yield break;
        }
    }
}
