/*
 * Fills Fanatic's hand up to 6 cards by repeated single draws and then ends her turn immediately,
 * whether or not any card was drawn. When drawing is blocked from the start or the hand already
 * holds 6 or more, a high-priority message and a debug log line replace the draws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Linq;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.Fanatic
{
    public class PrayerOfDesperationCardController : CardController
    {
        public PrayerOfDesperationCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            HeroTurnTaker hero = this.HeroTurnTakerController.HeroTurnTaker;
            // hand is the live hand location, so its card count reflects each draw when the loop
            // condition is re-checked.
            Location hand = hero.Hand;

            if (hand.Cards.Count() < 6)
            {
                if (this.CanDrawCards(this.HeroTurnTakerController))
                {
                    // Each condition is re-evaluated before every draw: the loop stops once the
                    // hero is incapacitated or out of game, drawing becomes blocked, deck and
                    // trash are both empty, the game is over, or the hand reaches 6. E.g. starting
                    // with 2 cards, up to 4 draws happen.
                    while (!this.HeroTurnTakerController.HeroTurnTaker.IsIncapacitatedOrOutOfGame &&
                        this.CanDrawCards(this.HeroTurnTakerController) &&
                        this.TurnTaker.Deck.Cards.Count() + this.TurnTaker.Trash.Cards.Count() > 0 &&
                        !this.GameController.IsGameOver &&
                        hand.Cards.Count() < 6)
                    {
                        // One card per pass, so the hand-size check runs between draws.
                        IEnumerator drawE = this.DrawCard(this.HeroTurnTakerController.HeroTurnTaker, false, null, true);
                        if (base.UseUnityCoroutines)
                        {
                            yield return this.GameController.StartCoroutine(drawE);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(drawE);
                            yield return null;
                        }
                    }
                }
                else
                {
                    // Reached only when the hand is below 6 but drawing is blocked before the
                    // first draw.
                    IEnumerator message = this.GameController.SendMessageAction("Fanatic cannot draw the cards necessary to fill up her hand to 6 cards.", Priority.High, this.GetCardSource());
                    if (base.UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(message);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(message);
                        yield return null;
                    }

                    Log.Debug("Fanatic cannot draw the cards necessary to fill up her hand to 6 cards.");
                }
            }
            else
            {
                IEnumerator message = this.GameController.SendMessageAction("Fanatic already has at least 6 cards in her hand.", Priority.High, this.GetCardSource());
                if (base.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(message);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(message);
                    yield return null;
                }

                Log.Debug("Fanatic already has at least 6 cards in her hand.");
            }

            // Runs after either branch, so the turn ends even when no card was drawn.
            IEnumerator endE = this.ImmediatelyEndTurn(this.TurnTakerController);
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(endE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(endE);
                yield return null;
            }

            yield break;
        }
    }
}
