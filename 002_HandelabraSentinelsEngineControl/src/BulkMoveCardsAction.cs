/*
 * Moves several cards to one destination, top or bottom, as a single action, and journals each
 * card's move separately with the source card and its play index. Cards leaving play can first run
 * their before-destroy actions and are then inhibited. A card that ends up without game text in
 * play has its triggers dropped and its HP reset to its maximum, and it is turned face up if it
 * was a face-down non-character. The card list is copied at construction, and RemoveCardsFromMove
 * can shrink it until the action runs.
 */
using System;
using System.Collections;
using System.Linq;

using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class BulkMoveCardsAction : GameAction
    {
        public BulkMoveCardsAction(GameController gameController, IEnumerable<Card> cardsToMove, Location destination, bool toBottom, TurnTaker responsibleTurnTaker, bool performBeforeDestroyActions, bool isDiscard)
            : base(gameController)
        {
            // The sequence is copied so that later changes to the caller's sequence do not alter
            // which cards move.
            CardsToMove = cardsToMove.ToList();
            Destination = destination;
            ToBottom = toBottom;
            ResponsibleTurnTaker = responsibleTurnTaker;
            PerformBeforeDestroyActions = performBeforeDestroyActions;
            IsDiscard = isDiscard;
        }

        public BulkMoveCardsAction(CardSource cardSource, IEnumerable<Card> cardsToMove, Location destination, bool toBottom, TurnTaker responsibleTurnTaker, bool performBeforeDestroyActions, bool isDiscard)
            : this(cardSource.GameController, cardsToMove, destination, toBottom, responsibleTurnTaker, performBeforeDestroyActions, isDiscard)
        {
            CardSource = cardSource;
        }

        public IEnumerable<Card> CardsToMove { get; private set; }

        public Location Destination { get; private set; }

        public bool ToBottom { get; private set; }

        public TurnTaker ResponsibleTurnTaker { get; private set; }

        public bool PerformBeforeDestroyActions { get; private set; }
        public bool IsDiscard { get; private set; }

        public override string ToString()
        {
            return string.Format("[BulkMoveCardsAction: Source={0}, CardsToMove={1}, Destination={2}]", SourceString, CardsToMove.ToRecursiveString(), Destination.Name);
        }

        protected override IEnumerator DoActionOnSuccess()
        {
            string toBottomString = ToBottom ? "bottom" : "top";
            Log.Debug(LogName.Game, string.Format("{0} moves {1} cards to the {2} of {3}'s {4}.", SourceString, CardsToMove.Count(), toBottomString, Destination.OwnerName, Destination.Name));


            foreach (Card card in this.CardsToMove)
            {
                CardController cc = GameController.FindCardController(card);

                // Before-destroy actions run only for cards that are in play with game text, are
                // going somewhere that is not in play or is under a card, and only when the flag
                // asks for it.
                if (card.IsInPlayAndHasGameText && (!Destination.IsInPlayAndNotUnderCard) && PerformBeforeDestroyActions)
                {
                    IEnumerator e = cc.PerformBeforeDestroyActions(this);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(e);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(e);
                        yield return null;
                    }

                    //Inhibit the card once we destroy it, since it's currently in the process of being destroyed.
                    GameController.AddInhibitor(cc);
                }

                //Move the cards
                Location oldLocation = card.Location;
                // The old location is read before the move because the journal entry needs the
                // card's origin after it has moved.
                card.Owner.MoveCard(card, Destination, ToBottom, 0, true);
                Card cardSource = CardSource != null ? CardSource.Card : null;
                int? cardSourcePlayIndex = cardSource?.PlayIndex;
                GameController.Game.Journal.RecordMoveCard(cardSource, card, oldLocation, Destination, ToBottom, ResponsibleTurnTaker, IsDiscard, cardSourcePlayIndex);
                //make sure cards dont come back as HP with old max HP or 0
                if (!card.IsInPlayAndHasGameText)
                {
                    // Triggers are removed for every card that left play, but history is removed
                    // only when the destination is out of the game.
                    bool removeHistory = Destination.IsOutOfGame;
                    cc.RemoveAllTriggersAndRemoveFromLists(removeHistory, true, removeHistory, true);
                    if (card.HitPoints != null && card.MaximumHitPoints != null)
                    {
                        // Only cards that have both current and maximum HP are reset, and they
                        // keep their present maximum.
                        card.SetMaximumHP(card.MaximumHitPoints.Value, true);
                    }
                    if (cc.Card.IsFaceDownNonCharacter)
                    {
                        cc.Card.SetFlipped(false);
                    }
                }
            }

            yield return null;
        }

        public void RemoveCardsFromMove(IEnumerable<Card> removeCards)
        {
            // Except yields a lazy, distinct sequence, so duplicates also collapse. For example,
            // moving A, B, A and removing B leaves just A.
            CardsToMove = CardsToMove.Except<Card>(removeCards);
        }
    }
}
