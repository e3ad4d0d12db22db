using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.ProletariatTeam
{
    public class ProletariatTeamTurnTakerController : TurnTakerController
    {
        // Constructor.
        public ProletariatTeamTurnTakerController(TurnTaker turnTaker, GameController gameController) : base(turnTaker, gameController)
        {
        }

        // Do some setup on game start.
        public override IEnumerator StartGame()
        {
            // Put a copy of each of the Proletariat cards in the deck into play. Shuffle deck.
            var coroutine = PutCardsIntoPlay_ShuffleDeck(new LinqCardCriteria((Card card) => card.Identifier == "Proletariat", "cards named Proletariat"), 2);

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
