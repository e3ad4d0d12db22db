/*
 * Sets up the Citizen Dawn turn taker when the game starts and tells the engine whether the game
 * can still be won. StartGame shuffles the deck and puts a number of matching Citizen cards into
 * play, scaled by H. IsGameWinnable only checks anything once the character card is flipped; after
 * that it compares a count of citizen cards against a threshold that depends on whether the game
 * is advanced.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.CitizenDawn
{
    public class CitizenDawnTurnTakerController : TurnTakerController
    {
        private const string CITIZEN_DARE_IDENTIFIER = "CitizenDare";
        public CitizenDawnTurnTakerController(TurnTaker turnTaker, GameController gameController)
            : base(turnTaker, gameController)
        {
        }

        //“Put {H - 1} random non-{CitizenDare} Citizen cards into play.”
        public override IEnumerator StartGame()
        {
            // With H = 4, this puts 3 cards into play that pass IsCitizen and are not Citizen
            // Dare.
            IEnumerator e = this.PutCardsIntoPlay_ShuffleDeck(new LinqCardCriteria(c => c.IsCitizen && c.Identifier != CITIZEN_DARE_IDENTIFIER), H - 1);
            // Under Unity the coroutine is handed to the engine's scheduler; otherwise
            // ExhaustCoroutine runs it to the end before StartGame goes on.
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(e);
            }
            else
            {
                GameController.ExhaustCoroutine(e);
            }
        }

        public override bool IsGameWinnable()
        {
            // While the character card is unflipped, the game is always treated as winnable.
            if (this.CharacterCard.IsFlipped)
            {
                // Counts cards with the citizen keyword, other than the character card, whose
                // location is not out of the game.
                IEnumerable<Card> citizens = this.GameController.FindCardsWhere((Card c) => c.DoKeywordsContain("citizen") && c != this.CharacterCard && !c.Location.IsOutOfGame);
                if (this.GameController.Game.IsAdvanced)
                {
                    // Example with H = 4: advanced needs at least 5 such cards, normal needs at
                    // least 3.
                    return citizens.Count() >= H + 1;
                }
                else
                {
                    return citizens.Count() >= H - 1;
                }
            }
            return true;
        }
    }
}
