/*
 * Returns every player's trash to their deck, then reveals the top card of each active hero's deck
 * and has it replaced or discarded, with one-shot cards as the criteria the reveal helper checks.
 * The shuffle runs to completion first, so the reveal draws from decks that already hold the
 * returned trash.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.LaCapitanTeam
{
    public class AnomalousShiftCardController : CardController
    {
        public AnomalousShiftCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }
        public override IEnumerator Play()
        {
            var shuffle = EachPlayerShufflesTheirTrashIntoTheirDeck(this.DecisionMaker);
            if (this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(shuffle);
            }
            else
            {
                this.GameController.ExhaustCoroutine(shuffle);
                yield return null;
            }

            // The turn-taker criteria skips heroes that are incapacitated or out of the game.
            var reveal = RevealTopCardOfEachDeck_ReplaceOrDiscardIt(this.DecisionMaker, new LinqTurnTakerCriteria((TurnTaker tt) => tt.IsHero && !tt.IsIncapacitatedOrOutOfGame, "active hero"), new LinqCardCriteria((Card c) => c.IsOneShot, "one-shot", false), true);
            if (this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(reveal);
            }
            else
            {
                this.GameController.ExhaustCoroutine(reveal);
                yield return null;
            }
        }





    }
}
