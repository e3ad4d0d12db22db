/*
 * Sets up the Ennead at game start. It picks H villain character cards at random with the game's
 * RNG and plays each, then puts the rest under the shrine and shuffles them. The instructions
 * character card is excluded from the pool.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheEnnead
{
    public class TheEnneadTurnTakerController : TurnTakerController
    {
        public TheEnneadTurnTakerController(TurnTaker turnTaker, GameController gameController)
            : base(turnTaker, gameController)
        {
        }
        public override IEnumerator StartGame()
        {
            List<Card> villains = TurnTaker.GetAllCards(realCardsOnly: true).Where(c => c.IsVillainCharacterCard && c != CharacterCard).ToList();
            List<Card> chosenVillains = villains.TakeRandom(this.GameController.Game.H, this.GameController.Game.RNG).ToList();
            foreach (Card villain in chosenVillains)
            {
                IEnumerator coroutine = GameController.PlayCard(this, villain, true);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }

                // Removing each played card leaves only the unchosen ones for the move under the
                // shrine. With H = 3, three gods are played and every other one goes under it.
                villains.Remove(villain);
            }

            Card shrine = TurnTaker.FindCard("TheShrineOfTheEnnead");

            // The move runs before the shuffle, because the shuffle acts on whatever is under the
            // shrine at that point.
            IEnumerator moveUnderShrineCoroutine = GameController.BulkMoveCards(this, villains, shrine.UnderLocation);
            IEnumerator shuffleCoroutine = GameController.ShuffleCards(shrine.UnderLocation);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(moveUnderShrineCoroutine);
                yield return GameController.StartCoroutine(shuffleCoroutine);
                yield break;
            }

            GameController.ExhaustCoroutine(moveUnderShrineCoroutine);
            GameController.ExhaustCoroutine(shuffleCoroutine);
            yield return null;
        }
    }
}
