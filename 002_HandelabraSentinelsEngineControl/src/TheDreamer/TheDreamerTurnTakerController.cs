/*
 * Sets up The Dreamer's game and tells the engine whether a win is still possible. StartGame puts
 * H projection cards into play and shuffles the deck. IsGameWinnable compares the projections not
 * removed from the game with the same twice-H threshold that the character card checks for the
 * heroes' win.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheDreamer
{
    public class TheDreamerTurnTakerController : TurnTakerController
    {
        public TheDreamerTurnTakerController(TurnTaker turnTaker, GameController gameController)
            : base(turnTaker, gameController)
        {
        }

        public override IEnumerator StartGame()
        {
            IEnumerator startCoroutine = base.PutCardsIntoPlay_ShuffleDeck(new LinqCardCriteria((Card c) => c.IsProjection, "projection"), this.H);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(startCoroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(startCoroutine);
                yield return null;
            }
            yield break;
        }

        public override bool IsGameWinnable()
        {
            // Projections that are out of the game can no longer end up under the character card.
            // Once fewer than 2H remain elsewhere, for example 7 when H = 4, the heroes' win is
            // out of reach.
            return base.FindCardsWhere((Card c) => c.DoKeywordsContain("projection", true, false) && !c.Location.IsOutOfGame).Count() >= this.H * 2;
        }
    }
}
