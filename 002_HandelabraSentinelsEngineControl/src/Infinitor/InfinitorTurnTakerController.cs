/*
 * Sets up the villain's opening state, choosing the setup from the concrete type of the character
 * card controller. The standard controller puts H - 1 manifestation cards into play. The heroic
 * controller first removes every card with identifier CrushingCage from the game, then puts H
 * manifestations into play. With H at 4, that is 3 cards versus 4. A controller of any other type
 * leaves the start unchanged.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Infinitor
{
    public class InfinitorTurnTakerController : TurnTakerController
    {
        public InfinitorTurnTakerController(TurnTaker turnTaker, GameController gameController) : base(turnTaker, gameController)
        {
        }

        public override IEnumerator StartGame()
        {
            if (this.CharacterCardController is InfinitorCharacterCardController)
            {
                IEnumerator coroutine = this.PutCardsIntoPlay_ShuffleDeck(
                    new LinqCardCriteria((Card c) => c.IsManifestation, 
                    "manifestation"), 
                    H - 1);
                if (UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(coroutine);
                }
            }
            else if (this.CharacterCardController is HeroicInfinitorCharacterCardController)
            {
                // This removal is fully finished before the manifestation step begins, because
                // each coroutine is yielded or exhausted before the next one starts.
                IEnumerator coroutine = this.RemoveCardsFromGame((Card c) => c.Identifier == "CrushingCage");
                if (UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(coroutine);
                }
                coroutine = this.PutCardsIntoPlay_ShuffleDeck(
                    new LinqCardCriteria((Card c) => c.IsManifestation, 
                    "manifestation"), 
                    H);
                if (UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(coroutine);
                }
            }
        }
    }
}
