/*
 * Moves one card to a new location and carries out what follows from the move. The constructor
 * records the card's current location as Origin. DoActionOnSuccess takes snapshots of whether the
 * card was in play with game text, a target, or face down in play, runs the before-leaves-play
 * actions, and moves the card through its owner. It then journals and logs the move and compares
 * the snapshots with the card's new state to decide whether the card enters play, leaves play, is
 * turned face up, is flipped face down, raises a target-leaves-play event, and whether the
 * destination is shuffled. SetDestination can replace Destination and FlipFaceDown, and
 * GetFriendlyMoveString builds the text shown to players.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class MoveCardAction : GameAction
    {
        public MoveCardAction(GameController gameController, Card cardToMove, Location destination, bool toBottom, int? offset, IEnumerable<IDecision> decisionSources, TurnTaker responsibleTurnTaker, bool flipFaceDown, GameAction actionSource, bool isDiscard, bool evenIfPretendGameOver)
            : base(gameController)
        {
            this.CardToMove = cardToMove;
            // Origin is fixed when the action is built, not when it runs, so the journal and the
            // enter-play checks use the card's location at construction.
            this.Origin  = this.CardToMove.Location;
            this.Destination = destination;
            this.ToBottom = toBottom;
            this.Offset = offset;
            this.DecisionSources = decisionSources;
            this.ResponsibleTurnTaker = responsibleTurnTaker;
            this.WasCardMoved = false;
            this.FlipFaceDown = flipFaceDown;
            this.ActionSource = actionSource;
            this.IsDiscard = isDiscard;
            this.EvenIfPretendGameOver = evenIfPretendGameOver;
        }

        public MoveCardAction(CardSource cardSource, Card cardToMove, Location destination, bool toBottom, int? offset, IEnumerable<IDecision> decisionSources, TurnTaker responsibleTurnTaker, bool flipFaceDown, GameAction actionSource, bool isDiscard, bool evenIfPretendGameOver)
            : this(cardSource.GameController, cardToMove, destination, toBottom, offset, decisionSources, responsibleTurnTaker, flipFaceDown, actionSource, isDiscard, evenIfPretendGameOver)
        {
            this.CardSource = cardSource;
        }
        public Card CardToMove { get; set; }
        public Location Origin { get; set; }
        public Location Destination { get; set; }
        public bool ToBottom { get; set; }
        public int? Offset { get; set; }
        public TurnTaker ResponsibleTurnTaker { get; private set; }
        public bool WasCardMoved { get; private set; }
        public bool ShuffleDestinationAfterMove { get; set; }
        /// <summary>
        /// Private and changed only by the constructor and SetDestination; when true, the card is
        /// flipped face down after the move and does not enter play through this action.
        /// </summary>
        private bool FlipFaceDown { get; set; }
        public GameAction ActionSource { get; set; }
        public bool IsDiscard { get; private set; }
        public bool WasCardInPlayAndFaceDown { get; private set; }

        public override string ToString()
        {
            return string.Format("[MoveCardAction: Source={0}, CardToMove={1}, Origin={2} Destination={3}, ToBottom={4}, Offset={5}]", SourceString, this.CardToMove.Title, Origin.GetFriendlyName(), Destination.GetFriendlyName(), ToBottom, Offset);
        }

        protected override IEnumerator DoActionOnSuccess()
        {
            CardController cardController = GameController.FindCardController(this.CardToMove);
            // These snapshots must be taken before the card moves, because the later enter-play,
            // leave-play and flip steps compare them with the card's state after the move.
            bool wasInPlayAndHadGameText = cardController.Card.IsInPlayAndHasGameText;
            bool wasTarget = cardController.Card.IsTarget;
            WasCardInPlayAndFaceDown = cardController.Card.IsInPlay && cardController.Card.IsFaceDownNonCharacter;

            // An OutOfGame destination adds the card's controller as an inhibitor before anything
            // else runs, including the card's before-leaves-play actions.
            if (this.Destination.Name == LocationName.OutOfGame)
            {
                this.GameController.AddInhibitor(cardController);
            }

            Card cardSource;
            int? playIndex;
            // A null Offset is passed to MoveCard as 0.
            int offset = this.Offset ?? 0;

            CardController cardMove = GameController.FindCardController(this.CardToMove);
            // The exception, whose predicate accepts every GameAction, lasts only while the
            // before-leaves-play actions run and is removed right after; the same pattern wraps
            // the after-leaves-play actions below.
            if (cardMove.HasBeforeLeavesPlayActions)
            {
                GameController.AddInhibitorException(cardMove, (GameAction d) => true);
                IEnumerator coroutine = cardMove.PerformBeforeLeavesPlayActions();
                if (base.UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
                GameController.RemoveInhibitorException(cardMove);
            }

            // This is the physical move; every later step reacts to the card's new location.
            CardToMove.Owner.MoveCard(this.CardToMove, this.Destination, this.ToBottom, offset, true);
            cardSource = this.CardSource != null ? this.CardSource.Card : null;
            // The source card's PlayIndex, or null when there is no CardSource.
            playIndex = cardSource?.PlayIndex;
            GameController.Game.Journal.RecordMoveCard(cardSource, CardToMove, Origin, Destination, ToBottom, ResponsibleTurnTaker, IsDiscard, playIndex);
            this.WasCardMoved = true;

            // Only moves into an unrevealed location get the friendly description here; every move
            // gets the verbose DecisionSources line below.
            if (!Destination.IsRevealed)
            {
                Log.Debug(LogName.Engine, GetFriendlyMoveString());
            }
            
            Log.Debug(LogName.Verbose, string.Format("[DecisionSources: " + this.DecisionSources.ToCommaList() + "]"));
            if (!wasInPlayAndHadGameText && Destination.IsPlayArea && !FlipFaceDown)
            {
                // The card enters play if it came from under a card, is flipped, or came from out
                // of play. A move made by a play leaves entering play to that play, which runs it
                // after the move.
                if (Origin.IsUnderCard || CardToMove.IsFlipped || (!Origin.IsInPlay && !(ActionSource is PlayCardAction)))
                {
                    IEnumerator coroutine = GameController.CardEntersPlay(CardToMove, true, GameController.FindTurnTakerController(ResponsibleTurnTaker), Origin, null, this.CardSource);
                    if (base.UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(coroutine);
                        yield return null;
                    }
                }
            }

            // Runs only when the card had game text in play before the move and lacks it now; the
            // before-destroy actions inside are skipped when the card has landed out of the game.
            if (wasInPlayAndHadGameText && !CardToMove.IsInPlayAndHasGameText)
            {
                // Execute any effects that are specifically checking for the card leaving play.
                if (!CardToMove.Location.IsOutOfGame)
                {
                    IEnumerator coroutine = cardController.PerformBeforeDestroyActions(this);
                    if (base.UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(coroutine);
                        yield return null;
                    }
                }

                // A move out of the game passes true for the first and third flags of
                // RemoveAllTriggersAndRemoveFromLists, and any other destination passes false for
                // them; the second flag is always true.
                bool ignoreDestructionTriggers = Destination.IsOutOfGame;
                cardController.RemoveAllTriggersAndRemoveFromLists(ignoreDestructionTriggers, true, ignoreDestructionTriggers);

                if (cardMove.HasAfterLeavesPlayActions)
                {
                    GameController.AddInhibitorException(cardMove, (GameAction d) => true);
                    IEnumerator coroutine = cardMove.PerformAfterLeavesPlayActions();
                    if (base.UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(coroutine);
                        yield return null;
                    }
                    GameController.RemoveInhibitorException(cardMove);
                }

                // Runs only when both HitPoints and MaximumHitPoints have values, so .Value never
                // reads a null maximum.
                if (CardToMove.HitPoints != null && CardToMove.MaximumHitPoints != null)
                {
                    CardToMove.SetMaximumHP(CardToMove.MaximumHitPoints.Value, false);
                }
            }

            // A card that was face down in play and is now out of play or under a card is turned
            // face up.
            if (WasCardInPlayAndFaceDown && !CardToMove.IsInPlayAndNotUnderCard)
            {
                CardToMove.SetFlipped(false);
            }

            // Skipped when the card is already a face-down non-character card, so a face-down move
            // never flips such a card back up; after the flip, the controller's destroy actions
            // are removed.
            if (FlipFaceDown && !CardToMove.IsFaceDownNonCharacter)
            {
                CardController cc = GameController.FindCardController(CardToMove);
                IEnumerator coroutine = GameController.FlipCard(cc);
                if (base.UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
                cc.RemoveDestroyActions();
            }

            // Uses the same before-and-after leave-play test as the block above, plus the card
            // having been a target before the move, so a card that stays in play with game text
            // raises no event.
            if (wasTarget && wasInPlayAndHadGameText && !CardToMove.IsInPlayAndHasGameText)
            {
                IEnumerator coroutine = GameController.TargetLeavesPlay(CardToMove, this.CardSource);
                if (base.UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }

            // False unless set through its public setter.
            if (ShuffleDestinationAfterMove)
            {
                IEnumerator coroutine = GameController.ShuffleCards(Destination, this.CardSource);
                if (base.UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }

            yield return null;
        }

        /// <summary>
        /// Unlike the base, returns false rather than null when there is no CardSource; otherwise
        /// both must hold: first on the source card and second on the moved card.
        /// </summary>
        public override bool? DoesFirstCardAffectSecondCard(Func<Card, bool> first, Func<Card, bool> second)
        {
            bool result = false;
            if (this.CardSource != null)
	        {
                result = first(this.CardSource.Card) && second(this.CardToMove);
	        }
            return result;
        }

        // How is this move being described to players?
        public string GetFriendlyMoveString()
        {
            // Built as source, moved part, from part and to part. For example, source S moving
            // card C from pile P to the bottom of deck D gives "S moved C from P to the bottom of
            // D.". A face-down C is shown as "one of" its owner's name followed by "'s cards", a
            // card moving itself reads " was moved", and the from part is dropped when the origin
            // is in play and not under a card.
            string originFinal = Origin.GetFriendlyName();
            string destinationFinal = Destination.GetFriendlyName();

            if (Destination.IsDeck && ToBottom)
            {
                if (Origin.IsDeck)
                {
                    originFinal = "the top of " + originFinal;
                }
                destinationFinal = "the bottom of " + destinationFinal;
            }

            string cardDescriptor = CardToMove.Title;
            if (CardToMove.IsFaceDownNonCharacter)
            {
                cardDescriptor = "one of " + CardToMove.Owner.Name + "'s cards";
            }

            string movedString = " moved " + cardDescriptor;
            if (CardSource != null && CardSource.Card == CardToMove)
            {
                movedString = " was moved";
            }

            string fromString = " from " + originFinal;
            if (Origin.IsInPlayAndNotUnderCard)
            {
                fromString = "";
            }
            string toString = " to " + destinationFinal;
            // Next-to and under-card destinations get no " to ", only a space before the
            // location's friendly name.
            if (Destination.IsNextToCard || Destination.IsUnderCard)
            {
                toString = " " + destinationFinal;
            }
            string sourceString = "GameController";
            if (CardSource != null)
            {
                sourceString = CardSource.Card.Title;
            }
            return sourceString + movedString + fromString + toString + ".";
        }

        /// <summary>
        /// Change the final destination to be used after this move is complete.
        /// </summary>
        public void SetDestination(Location destination, bool flipFaceDown = false)
        {
            // Calling it with one argument also sets FlipFaceDown back to false, which clears any
            // earlier face-down request.
            this.Destination = destination;
            this.FlipFaceDown = flipFaceDown;
        }
    }
}
