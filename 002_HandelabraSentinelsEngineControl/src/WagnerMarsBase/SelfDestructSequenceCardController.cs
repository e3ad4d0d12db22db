/*
 * Environment card controller that runs a countdown: the cards under this card form the pile, and
 * when the pile is empty while the card is still live, the game ends in an environment defeat.
 * Play moves up to two environment deck cards under it (reshuffling the trash when the deck runs
 * out), checks for an empty pile at once, and then registers the triggers. Heroes may skip their
 * turn to add a card; at the start of the environment turn, the sequence is aborted if the pile
 * holds at least Game.H plus two cards, otherwise the top pile card is discarded. The _aborted and
 * _destroyed flags carry state between these steps.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.WagnerMarsBase
{
	public class SelfDestructSequenceCardController : CardController
	{
        /// <summary>
        /// Set only when the start-of-turn check aborts the sequence; it decides whether the pile
        /// is destroyed or moved to the trash when the card leaves play.
        /// </summary>
        private bool _aborted;

        /// <summary>
        /// Set once the card is leaving play or the game over has fired; the empty-pile trigger and
        /// the check in Play both skip while it is true.
        /// </summary>
        private bool _destroyed;

        public SelfDestructSequenceCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // With this false, triggers are not added before the card enters play; Play registers
            // them itself once the starting cards are under this card.
            this.AllowAddingTriggersBeforeEnteringPlay = false;
            // Shows players how many cards are under this card, which is the remaining countdown.
            this.SpecialStringMaker.ShowNumberOfCardsUnderCard(Card);
        }

        public override void AddTriggers()
        {
            // Checked after every game action: once no card is left under this one and the card is
            // not marked destroyed, the game is lost. For example, with one card left, the discard
            // at the start of the environment turn empties the pile, and this fires right after
            // it.
            this.AddTrigger<GameAction>((GameAction action) => !this._destroyed && Card.UnderLocation.Cards.Count<Card>() == 0, SelfDestructResponse, TriggerType.GameOver, TriggerTiming.After);
            // Fires at the start of every hero turn, so each hero gets the offer.
            AddStartOfTurnTrigger((TurnTaker tt) => tt.IsHero, SkipTurnToPutCardOnCountdownPileResponse, new TriggerType[]
            {
                TriggerType.SkipTurn,
                TriggerType.MoveCard
            });
            AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, AbortSequenceOrDiscardTopCardResponse, new TriggerType[]
            {
                TriggerType.DestroyCard,
                TriggerType.DiscardCard
            });

            // Runs before the card leaves play, while the pile can still be found in its under
            // location.
            AddBeforeLeavesPlayActions(RemoveCardsUnder);
        }

        public override IEnumerator Play()
        {
            // Reset at each play so that values from an earlier time in play do not carry over.
            this._aborted = false;
            this._destroyed = false;
            // "When this card enters play, put the top two cards of the environment deck beneath it."
            for (int i = 0; i < 2; i++)
            {
                // A fresh list on each pass; the helper adds one bool, false when no card could be
                // moved even after reshuffling.
                List<bool> successful = new List<bool>();
                IEnumerator moveE = this.PutTopCardOnCountdownPile(successful);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(moveE);
                }
                else
                {
                    GameController.ExhaustCoroutine(moveE);
                    yield return null;
                }
                // Stops early once the deck stays empty after the reshuffle; an empty list counts
                // as success.
                if (successful.Count > 0 && !successful.First())
                {
                    // if it wasn't successful, break from the loop
                    break;
                }
            }

            // check for the game over condition to happen early
            if (!this._destroyed && Card.UnderLocation.Cards.Count<Card>() == 0)
            {
                // Passes null because the response never reads its argument; this covers the case
                // where no card at all could be placed.
                IEnumerator loseE = this.SelfDestructResponse(null);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(loseE);
                }
                else
                {
                    GameController.ExhaustCoroutine(loseE);
                    yield return null;
                }
            }

            // The triggers are added only now, after the starting cards are in place.
            this.AddTriggers();
            yield break;
        }

        private IEnumerator AbortSequenceOrDiscardTopCardResponse(PhaseChangeAction phaseChange)
        {
            // "At the start of the environment turn, if "Self-Destruct Sequence" has the number of heroes in the game plus two" cards under it...
            var startingHeroCount = GameController.Game.H;
            // Game.H is read at this moment; with H = 3, the sequence aborts once 5 or more cards
            // are under it.
            var sequenceCountdownCardcount = this.Card.UnderLocation.Cards.Count();
            if (sequenceCountdownCardcount >= startingHeroCount + 2)
            {
                // "...it is aborted. Destroy it."
                IEnumerator message = GameController.SendMessageAction("The self-destruct sequence has been aborted!", Priority.Medium, GetCardSource());
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(message);
                }
                else
                {
                    GameController.ExhaustCoroutine(message);
                    yield return null;
                }
                Log.Debug("The self-destruct sequence has been aborted!");
                // Set before DestroyCard so that RemoveCardsUnder, which runs as the card leaves
                // play, destroys the pile instead of trashing it.
                this._aborted = true;
                IEnumerator destroyE = DestroyCard(Card);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(destroyE);
                }
                else
                {
                    GameController.ExhaustCoroutine(destroyE);
                    yield return null;
                }
            }
            else
            {
                IEnumerator message = GameController.SendMessageAction("The self-destruct sequence continues to tick down...", Priority.High, GetCardSource());
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(message);
                }
                else
                {
                    GameController.ExhaustCoroutine(message);
                    yield return null;
                }
                Log.Debug("The self-destruct sequence continues to tick down...");
                // Otherwise, discard the top card beneath this one.
                IEnumerator e = DiscardTopCard(Card.UnderLocation);
                // This discard can empty the pile, and the after-action trigger then ends the
                // game.
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(e);
                }
                else
                {
                    GameController.ExhaustCoroutine(e);
                    yield return null;
                }
            }
            yield return null;
        }

        /// <summary>
        /// Moves one card from the environment deck under this card, first shuffling the
        /// environment trash into the deck if the deck is empty, and reports the outcome through
        /// the optional list.
        /// </summary>
        private IEnumerator PutTopCardOnCountdownPile(List<bool> isSuccessful = null)
        {
            // Stays true unless the deck is still empty after the reshuffle attempt.
            bool successful = true;

            // reshuffle the Environment deck if no cards
            if (TurnTaker.Deck.Cards.Count<Card>() == 0)
            {
                IEnumerator reshuffleE = this.ShuffleTrashIntoDeck(TurnTaker);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(reshuffleE);
                }
                else
                {
                    GameController.ExhaustCoroutine(reshuffleE);
                    yield return null;
                }
            }

            // if there are cards in the Environment deck, move the next one underneath
            if (TurnTaker.Deck.Cards.Count<Card>() != 0)
            {
                // "...put the top two cards of the environment deck beneath it."
                IEnumerator moveE = this.MoveCard(TurnTaker.Deck.TopCard, Card.UnderLocation, false, false, false, true);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(moveE);
                }
                else
                {
                    GameController.ExhaustCoroutine(moveE);
                    yield return null;
                }
            }
            // if there were no cards, log why
            else
            {
                IEnumerator message = GameController.SendMessageAction("There are no more cards available for the Self-Destruct Sequence to put on top of the countdown pile.", Priority.Medium, GetCardSource());
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(message);
                }
                else
                {
                    GameController.ExhaustCoroutine(message);
                    yield return null;
                }
                Log.Debug("There are no more cards available for the Self-Destruct Sequence to put on top of the countdown pile.");
                successful = false;
            }

            // store `successful` result
            if (isSuccessful != null)
            {
                // Callers that pass null, such as the skip-turn response, get no result.
                isSuccessful.Add(successful);
            }
        }

        /// <summary>
        /// Marks the card destroyed first, so the empty-pile trigger stays silent while the pile is
        /// cleared.
        /// </summary>
        private IEnumerator RemoveCardsUnder(GameAction a)
        {
            this._destroyed = true;

            // If the sequence was aborted, destroy the cards beneath it.
            if (this._aborted)
            {
                // Destroys every card whose location is this card's under location.
                IEnumerator destroyE = DestroyCards(this.DecisionMaker, (Card card) => card.Location == Card.UnderLocation, true);
                if (UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(destroyE);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(destroyE);
                    yield return null;
                }
            }

            // Otherwise put the cards beneath it into the environment trash.
            else
            {
                // Moves the whole pile to the environment trash in one bulk move.
                IEnumerator moveCardsE = BulkMoveCards(Card.UnderLocation.Cards, TurnTaker.Trash, false, null, false, true);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(moveCardsE);
                }
                else
                {
                    GameController.ExhaustCoroutine(moveCardsE);
                    yield return null;
                }
                IEnumerator message = GameController.SendMessageAction("All cards under Self-Destruct Sequence moved to Wagner Mars Base's trash.", Priority.Low, GetCardSource());
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(message);
                }
                else
                {
                    GameController.ExhaustCoroutine(message);
                    yield return null;
                }
                Log.Debug("All cards under Self-Destruct Sequence moved to Wagner Mars Base's trash.");
            }
            yield break;
        }

        /// <summary>
        /// Ends the game with an environment defeat; the action argument is never read, so Play can
        /// call this with null.
        /// </summary>
        private IEnumerator SelfDestructResponse(GameAction gameAction)
        {
            // Set before the game over so that neither the trigger nor Play's check runs this
            // again.
            this._destroyed = true;

            // "When your countdown is reached, you lose the game."
            string reasonForGameOver = "The " + this.Card.Title + " has reached zero. The explosion of the Wagner Mars Base can be seen from Earth. Our heroes are no more.";
            IEnumerator gameOverE = GameOver(EndingResult.EnvironmentDefeat, reasonForGameOver, showEndingTextAsMessage: true);
            // act out the game over event
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(gameOverE);
            }
            else
            {
                this.GameController.ExhaustCoroutine(gameOverE);
                yield return null;
            }
            yield break;
        }

        private IEnumerator SkipTurnToPutCardOnCountdownPileResponse(PhaseChangeAction phaseChange)
        {
            // Holds the yes-or-no answer of the hero whose turn is starting.
            List<YesNoDecision> yesNoDecision = new List<YesNoDecision>();
            // "...a hero may skip their turn to put the next card of the environment deck beneath this one."
            IEnumerator askE = this.MakeYesNoAmountDecision(this.GameController.FindTurnTakerController(phaseChange.ToPhase.TurnTaker).ToHero(), SelectionType.SkipTurn, 1, storedResults: yesNoDecision);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(askE);
            }
            else
            {
                GameController.ExhaustCoroutine(askE);
                yield return null;
            }

            // On yes, a card is added to the pile first and then the turn is skipped; on no, the
            // turn goes on as usual.
            if (DidPlayerAnswerYes(yesNoDecision))
            {
                // No result list is passed, so the turn is still skipped even if no card could be
                // moved.
                IEnumerator putE = this.PutTopCardOnCountdownPile();
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(putE);
                }
                else
                {
                    GameController.ExhaustCoroutine(putE);
                    yield return null;
                }

                IEnumerator skipE = SkipToNextTurn(GetCardSource());
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(skipE);
                }
                else
                {
                    GameController.ExhaustCoroutine(skipE);
                    yield return null;
                }
            }
            yield return null;
        }
    }
}
