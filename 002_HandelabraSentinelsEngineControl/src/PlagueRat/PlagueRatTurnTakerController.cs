/*
 * At game start, plays the card with identifier PlagueLocus from the villain's cards into play
 * before any turn runs. It credits the villain character card as the source of that play.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
 
namespace Handelabra.Sentinels.Engine.Controller.PlagueRat
{
    public class PlagueRatTurnTakerController : TurnTakerController
    {

        public PlagueRatTurnTakerController(TurnTaker turnTaker, GameController gameController)
            : base(turnTaker, gameController)
        {

        }

        public override IEnumerator StartGame()
        {
            Card locusCard = TurnTaker.GetCardByIdentifier("PlagueLocus");
            IEnumerator coroutine = GameController.PlayCard(this, locusCard, true, null, false, null, null, false, null, null, null, false, false, true, new CardSource(CharacterCardController));
            // Both branches run the same play; the flag only picks whether the engine steps the
            // coroutine through Unity or exhausts it at once.
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
            }
            yield break;
        }

    }
}
