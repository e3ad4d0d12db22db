/*
 * Reveals cards from a location by moving them into the owning turn taker's Revealed location. The
 * constructor sets one of two modes: a fixed number of cards, or cards until a criterion has
 * matched a given number of times. DoActionOnSuccess performs the moves and fills the revealed
 * list, plus the matching list in criterion mode. Later code can read RevealedCards, MatchingCards
 * and NonMatchingCards. It can also change the revealed list through AddCardToRevealedCards and
 * RemoveCardFromRevealedCards, and the second one records each removal separately.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class RevealCardsAction : GameAction
    {
        public RevealCardsAction(GameController gameController, Location location, int numberOfCards, bool fromBottom, RevealedCardDisplay revealedCardsDisplay)
            : base(gameController)
        {
            this.SearchLocation = location;
            this.NumberOfCards = numberOfCards;
            this.FromBottom = fromBottom;
            this.RevealedCardDisplay = revealedCardsDisplay;
        }

        /// <summary>
        /// Criterion mode. NumberOfCards stays null here, and DoActionOnSuccess picks this mode
        /// because RevealCardsUntil is set.
        /// </summary>
        public RevealCardsAction(GameController gameController, Location location, Func<Card, bool> revealCardsUntil, int numberOfMatches, bool fromBottom, RevealedCardDisplay revealedCardsDisplay)
            : base(gameController)
        {
            this.SearchLocation = location;
            this.RevealCardsUntil = revealCardsUntil;
            this.NumberOfMatches = numberOfMatches;
            // MatchingCards is only created by the constructors that take a criterion. With the
            // count constructors it is null, so FoundMatchingCards throws there.
            this.MatchingCards = new List<Card>();
            this.FromBottom = fromBottom;
            this.RevealedCardDisplay = revealedCardsDisplay;
        }

        /// <summary>
        /// The card-source overloads take the game controller from the card source and keep the
        /// source. The moves, the empty-location message and
        /// DoesFirstTurnTakerAffectSecondTurnTaker all use that source.
        /// </summary>
        public RevealCardsAction(CardSource cardSource, Location location, int numberOfCards, bool fromBottom, RevealedCardDisplay revealedCardsDisplay)
            : this(cardSource.GameController, location, numberOfCards, fromBottom, revealedCardsDisplay)
        {
            this.CardSource = cardSource;
        }

        public RevealCardsAction(CardSource cardSource, Location location, Func<Card, bool> revealCardsUntil, int numberOfMatches, bool fromBottom, RevealedCardDisplay revealedCardsDisplay)
            : this(cardSource.GameController, location, revealCardsUntil, numberOfMatches, fromBottom, revealedCardsDisplay)
        {
            this.CardSource = cardSource;
        }

        public bool FoundMatchingCards { get { return this.MatchingCards.Count() > 0; } }

        public bool FromBottom { get; private set; }

        public List<Card> MatchingCards { get; private set; }

        /// <summary>
        /// Revealed cards minus the matching ones, built as a new list on each access. In count
        /// mode MatchingCards is null, so every revealed card counts as non-matching.
        /// </summary>
        public IEnumerable<Card> NonMatchingCards { get { return this.RevealedCards.Where(card => MatchingCards == null || !MatchingCards.Contains(card)).ToList(); } }

        /// <summary>
        /// Only the count constructors set this. If it is null and there is no criterion,
        /// DoActionOnSuccess logs a warning and reveals nothing.
        /// </summary>
        public int? NumberOfCards { get; private set; }

        public int NumberOfMatches { get; private set; }

        public Func<Card, bool> RevealCardsUntil { get; private set; }

        private List<Card> _revealedCards = new List<Card>();

        public IEnumerable<Card> RevealedCards { get { return _revealedCards; } }

        public Location SearchLocation { get; private set; }

        public RevealedCardDisplay RevealedCardDisplay { get; set; }

        private List<Card> _removedFromRevealed = new List<Card>();

        public IEnumerable<Card> RemovedFromRevealedCards { get { return _removedFromRevealed; } }
        

        protected override IEnumerator DoActionOnSuccess()
        {
            // If the RevealCardsUntil function is set, we have a bit of a problem because we can't know what cards will be revealed in the first place

            if (this.RevealCardsUntil != null)
            {
                // Bulk moving is used only when no turn taker is found under this identifier or
                // every card in its deck is face down, and also no trigger is registered for
                // RevealCardsAction. In bulk mode the loop only collects cards and moves them
                // together afterwards; otherwise each card is moved as soon as it is revealed.
                TurnTakerController ambuscadeController = GameController.FindTurnTakerController("Ambuscade");
                //try to determine if less moves are necessary
                bool useBulkMove = (ambuscadeController == null || ambuscadeController.TurnTaker.Deck.Cards.All(c => !c.IsFaceUp)) && GameController.FindTriggersWhere(t => t.ActionType == typeof(RevealCardsAction)).Count() <= 0;

                // A snapshot of the location's cards. The stored order is reversed unless
                // revealing from the bottom, and the loop walks this snapshot by index.
                List<Card> cardsToReveal = SearchLocation.Cards.ToList();

                if (!FromBottom)
                {
                    cardsToReveal.Reverse();
                }

                int index = 0;
                // Stops when the number of matches reaches NumberOfMatches or the cards run out;
                // if NumberOfMatches is 0 the body never runs. Example: asking for 1 match when
                // the first two cards fail the criterion and the third passes reveals three cards,
                // one of them matching.
                while (MatchingCards.Count() != NumberOfMatches)
                {
                    // Each step filters the snapshot again, keeping cards still in the search
                    // location or already in the owner's Revealed location. Cards moved to
                    // Revealed earlier keep their positions, while a card that has left both
                    // places is no longer counted.
                    Card cardOrDefault = cardsToReveal.Where(c => c.Location == this.SearchLocation || c.Location == this.SearchLocation.OwnerTurnTaker.Revealed).ElementAtOrDefault(index);

                    if (cardOrDefault != null)
                    {
                        if (!useBulkMove)
                        {
                            // Log.Silent is turned on for the move and turned off again right
                            // after it.
                            Log.Silent = true;
                            IEnumerator moveE = GameController.MoveCard(null, cardOrDefault, this.SearchLocation.OwnerTurnTaker.Revealed, showMessage: true, cardSource: CardSource);
                            // Either hands the move to Unity's coroutine runner, or runs it to
                            // completion at once and then yields null. Every nested coroutine in
                            // this action follows the same pattern.
                            if (UseUnityCoroutines)
                            {
                                yield return GameController.StartCoroutine(moveE);
                            }
                            else {
                                GameController.ExhaustCoroutine(moveE);
                                yield return null;
                            }
                            Log.Silent = false;
                        }

                        this._revealedCards.Add(cardOrDefault);

                        // Adds a suffix to the log only when the card has a MagicNumber; a value
                        // of 3 gives " [3]".
                        string revealCardMessage = cardOrDefault.MagicNumber == null ? "" : " [" + cardOrDefault.MagicNumber.Value + "]";
                        // The criterion is tested after the card has been added to the revealed
                        // list, so non-matching cards also remain revealed.
                        if (RevealCardsUntil(cardOrDefault))
                        {
                            Log.Debug(LogName.Verbose, "Revealed matching card: " + cardOrDefault.Title + revealCardMessage);
                            this.MatchingCards.Add(cardOrDefault);
                        }
                        else
                        {
                            Log.Debug(LogName.Verbose, "Revealed card: " + cardOrDefault.Title + revealCardMessage);
                        }
                    } else {
                        Log.Debug("Ran out of cards to reveal.");
                        break;
                    }

                    index++;
                }

                // In bulk mode this single move sends every collected card to the Revealed
                // location of the first revealed card's owner, and it is skipped when nothing was
                // revealed.
                if(useBulkMove && this._revealedCards.Count > 0)
                {
                    Log.Silent = true;
                    IEnumerator bulkMove = GameController.BulkMoveCards(null, this._revealedCards, this._revealedCards.First().Owner.Revealed, cardSource: CardSource);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(bulkMove);
                    } else {
                        GameController.ExhaustCoroutine(bulkMove);
                        yield return null;
                    }
                    Log.Silent = false;
                }
            }
            else
            {
                if (NumberOfCards.HasValue)
                {
                    // An empty location produces a high-priority message instead of a reveal. The
                    // message names the location and, if there is one, the source card, and
                    // nothing is added to the revealed list.
                    if(SearchLocation.IsEmpty)
                    {
                        string msg = "";
                        List<Card> cs = new List<Card>();
                        if (this.CardSource != null)
                        {
                            msg = "for " + this.CardSource.Card.Title + " ";
                            cs.Add(this.CardSource.Card);
                        }
                        IEnumerator messageE = GameController.SendMessageAction("There are no cards in " + SearchLocation.GetFriendlyName() + " " + msg + "to reveal.", Priority.High, this.CardSource, cs);
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(messageE);
                        } else {
                            GameController.ExhaustCoroutine(messageE);
                            yield return null;
                        }
                    }
                    else {
                        // Takes the current top or bottom card on each pass. Each card moves to
                        // Revealed before the next pass, so the next pass finds a new card. Asking
                        // for 3 from a location that holds 2 reveals both and then stops with a
                        // log message.
                        for (int i = 0; i < NumberOfCards.Value; i++)
                        {
                            Card card = FromBottom ? SearchLocation.BottomCard : SearchLocation.TopCard;

                            if (card != null)
                            {
                                string revealCardMessage = card.MagicNumber == null ? "" : " [" + card.MagicNumber.Value + "]";
                                Log.Debug(LogName.Verbose, "Revealed card: " + card.Title + revealCardMessage);

                                IEnumerator moveE = GameController.MoveCard(null, card, SearchLocation.OwnerTurnTaker.Revealed, showMessage: true, cardSource: CardSource);

                                if (UseUnityCoroutines)
                                {
                                    yield return GameController.StartCoroutine(moveE);
                                }
                                else
                                {
                                    GameController.ExhaustCoroutine(moveE);
                                    yield return null;
                                }

                                _revealedCards.Add(card);
                            }
                            else
                            {
                                Log.Debug("Ran out of cards to reveal.");
                                break;
                            }
                        }
                    }
                }
                else
                {
                    Log.Warning("Reveal cards was called, but there is not a criteria nor a number of cards provided.");
                }
            }
            yield return null;
        }

        /// <summary>
        /// With no card source the answer is false, never null. Otherwise it is true only if the
        /// source card's owner satisfies first and the search location's owner satisfies second.
        /// </summary>
        public override bool? DoesFirstTurnTakerAffectSecondTurnTaker(Func<TurnTaker, bool> first, Func<TurnTaker, bool> second)
        {
            bool affects = false;
            if (CardSource != null)
            {
                affects = first(CardSource.Card.Owner) && second(SearchLocation.OwnerTurnTaker);
            }

            return affects;
        }

        /// <summary>
        /// Adds a new card to the list of revealed cards.
        /// </summary>
        /// <param name="card"></param>
        public void AddCardToRevealedCards(Card card)
        {
            // A null card is ignored. The card is only added to the list, not moved anywhere, and
            // duplicates are not checked.
            if (card != null)
            {
                Log.Debug("Extra revealed card: " + card.Title);
                _revealedCards.Add(card);
            }
        }

        /// <summary>
        /// Removes a card from the list of revealed cards.
        /// </summary>
        /// <param name="card"></param>
        public void RemoveCardFromRevealedCards(Card card)
        {
            // Only a card that is currently in the list is removed and recorded in
            // RemovedFromRevealedCards; List.Remove drops only its first occurrence.
            if (_revealedCards.Contains(card))
            {
                _revealedCards.Remove(card);
                _removedFromRevealed.Add(card);
            }
        }
    }
}
