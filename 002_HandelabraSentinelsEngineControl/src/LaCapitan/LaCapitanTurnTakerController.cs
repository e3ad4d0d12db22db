/*
 * Sets up the villain turn taker at game start. LaParadojaMagnifica is put into play and the deck
 * is shuffled. In challenge games, H crew cards are then also put into play from the deck,
 * followed by another shuffle.
 */
using System;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.LaCapitan
{
    public class LaCapitanTurnTakerController : TurnTakerController
    {
        public LaCapitanTurnTakerController(TurnTaker turnTaker, GameController gameController) : base(turnTaker, gameController) { }

        public override IEnumerator StartGame()
        {
            // Runs before the challenge check, so LaParadojaMagnifica is put into play in every
            // mode.
            var ps = base.PutCardIntoPlay_ShuffleDeck("LaParadojaMagnifica"); if (base.UseUnityCoroutines) { yield return this.GameController.StartCoroutine(ps); } else { base.GameController.ExhaustCoroutine(ps); yield return null; }

            if (base.TurnTaker.IsChallenge)
            {
                // Crew cards are picked by criterion, and H of them are put into play; with H = 3,
                // that is 3 crew cards.
                var putCrewIntoPlay = base.PutCardsIntoPlay_ShuffleDeck(new LinqCardCriteria(card => card.IsCrew, null as Func<string>), this.H);
                if (base.UseUnityCoroutines) { yield return this.GameController.StartCoroutine(putCrewIntoPlay); } else { base.GameController.ExhaustCoroutine(putCrewIntoPlay); yield return null; }
            }

            yield break;
        }
    }
}
