using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public partial class CardController
    {
        /// <summary>
        /// Do not use CannotPerformAction until the constructor is complete - setting up any triggers in it
        /// at this point will throw a runtime exception. This is not enforced, but you should not call this
        /// in the constructor.
        /// </summary>
        /// <typeparam name="T">The type, including subclasses, of action to be prevented from occurring.</typeparam>
        /// <param name="criteria">A delegate that takes the acting TurnTakerController responsible for the action (or, for example, a 
        /// command to use a card) and returns true or false depending on whether the action should be prevented (in context). This 
        /// can also be defined as a lambda function written as hero => ... that can be arbitrarily complex and can use the outer 
        /// variables of this class. </param>
        /// <param name="phase">The phase during which this restriction occurs.</param>
        /// <param name="selectionType">A type of selection (e.g. SelectCard, SelectCardFromLocation), which must already be defined in the SelectionType enumeration.</param>
        private void CannotPerformAction<T>(Func<TurnTakerController, bool> criteria, Phase phase, SelectionType selectionType) where T : GameAction
        {
            // Stop the turn taker from making a relevant selection.
            Func<MakeDecisionAction, bool> mdCriteria = md =>
            {
                // The decision is cancelled only when its selection type matches the restricted
                // one. Any other decision passes through untouched.
                IDecision dec = md.Decision;
                if (dec.SelectionType == selectionType)
                {
                    if (dec is SelectTurnTakerDecision)
                    {
                        // If all turntakers can't take that selection type, exit.
                        var turnTakerChoices = (dec as SelectTurnTakerDecision).Choices;
                        // A turn-taker choice is cancelled only if the criteria blocks every
                        // choice offered. If even one valid choice remains, the decision stays
                        // open. With no choices at all, All returns true, so the decision is
                        // cancelled.
                        return turnTakerChoices.All(t => criteria(FindTurnTakerController(t)));
                    }
                    else if (dec is SelectCardDecision)
                    {
                        // Do not let the turn taker select a card of this selection type.
                        return (md.Decision.HeroTurnTakerController != null && criteria(md.Decision.HeroTurnTakerController));
                    }
                }
                return false;
            };
            // The decision trigger, the action trigger and the phase trigger are all registered,
            // so the restriction applies at each of those three points.
            AddCancelMakeDecisionTrigger(mdCriteria);

            // Disallow the action.
            AddCancelActionTrigger<T>(criteria);

            // Disallow the action if it occurs during this phase
            AddPreventPhaseActionTrigger(phase, criteria);

            // The criteria that is added is the hook for the critiera that the controller class uses to determine if the card action context is to be prevented
            if (!_cannotPerformActions.ContainsKey(typeof(T)))
            {
                // Criteria for the same action type build up across calls, and each call adds
                // another entry to the list. Nothing here removes them, and the same criteria can
                // be added twice.
                _cannotPerformActions.Add(typeof(T), new List<Func<TurnTakerController, bool>>());
            }
            _cannotPerformActions[typeof(T)].Add(criteria);
        }

        /// <summary>
        /// Used for card queries that require YesNo questions. This will first determine if the given target is 
        /// within the list of higher/lower HP, then ask the user the intent, if applicable.
        /// </summary>
        protected IEnumerator DetermineIfGivenCardIsTargetWithLowestOrHighestHitPoints(Card card, bool highest, Func<Card, bool> criteria, DealDamageAction dealDamage, List<bool> storedResults)
        {
            var result = true;

            IEnumerable<Card> cardResults = null;
            if (highest)
            {
                // The call asks for the single highest-HP spot, but ties can return several cards.
                // That is why the count is checked below.
                cardResults = GameController.FindAllTargetsWithHighestHitPoints(1, criteria, GetCardSource(), 1);
            }
            else
            {
                cardResults = GameController.FindAllTargetsWithLowestHitPoints(1, criteria, GetCardSource(), 1);
            }
            // A card not among the extremes is always false, and no question is asked.
            if (!cardResults.Contains(card))
            {
                result = false;
            }
            else if (cardResults.Count() > 1 && !GameController.PreviewMode)
            {
                List<YesNoCardDecision> yesNoResults = new List<YesNoCardDecision>();
                SelectionType st;
                if (highest)
                {
                    st = SelectionType.HighestHP;
                }
                else
                {
                    st = SelectionType.LowestHP;
                }
                IEnumerator coroutine = MakeYesNoCardDecision(HeroTurnTakerController, st, card, dealDamage, yesNoResults);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
                // If no decision carries an answer, FirstOrDefault returns false, so the card is
                // treated as not chosen.
                result = yesNoResults.Where((d) => d.Answer.HasValue).Select((d) => d.Answer.Value).FirstOrDefault();
            }
            storedResults.Add(result);
        }

        /// <summary>
        /// Returns true if this is the only copy of this card in play, or the first copy that was played.
        /// Returns false if another copy was played before this one.
        /// </summary>
        public bool IsFirstOrOnlyCopyOfThisCardInPlay()
        {
            // The second argument also includes cards that are not visible. Only copies in play
            // that still have game text are counted.
            IEnumerable<Card> results = GameController.FindCardsWhere(c => c.IsInPlayAndHasGameText && c.Identifier == Card.Identifier && c != Card, true);
            // A copy with a lower PlayIndex came into play earlier. If any other copy has a lower
            // or equal index, this card is not the first.
            if (results.Count() == 0 || results.All(c => c.PlayIndex > Card.PlayIndex))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A convenience method for the DiscardTopCard method in the game controller.
        /// </summary>
        protected IEnumerator DiscardTopCard(Location location, List<MoveCardAction> storedResults = null, TurnTaker responsibleTurnTaker = null, Func<Card, bool> showCard = null)
        {
            var coroutine = GameController.DiscardTopCard(location, storedResults, showCard, GetCardSource(), responsibleTurnTaker);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
        }

        /// <summary>
        /// Convenience method for calling DiscardTopCards in the GameController.
        /// </summary>
        protected IEnumerator DiscardTopCards(HeroTurnTakerController decisionMaker, Location location, int amount, List<MoveCardAction> storedResults = null, Func<Card, bool> showCards = null, TurnTaker responsibleTurnTaker = null)
        {
            var coroutine = GameController.DiscardTopCards(decisionMaker, location, amount, storedResults, showCards, false, responsibleTurnTaker, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
        }

        /// <summary>
        /// Convenience method for calling the DiscardTopCards method in GameController.
        /// This method lets you perform a DiscardTopCards action on the locations of
        /// multiple turn takers selected by the given criteria.
        /// </summary>
        /// <param name="turnTakerLocationToDiscard">Gives the location to discard from for each selected turn taker.</param>
        protected IEnumerator DiscardTopCards(HeroTurnTakerController decisionMaker, LinqTurnTakerCriteria turnTakerCriteria, Func<TurnTaker, Location> turnTakerLocationToDiscard, int amount, List<SelectTurnTakerDecision> storedResultsTurnTakers = null, List<MoveCardAction> storedResultsMove = null, Func<Card, bool> showCards = null, int? requiredDecisions = null, TurnTaker responsibleTurnTaker = null)
        {
            var coroutine = GameController.DiscardTopCards(decisionMaker, turnTakerCriteria, turnTakerLocationToDiscard, amount, storedResultsTurnTakers, storedResultsMove, showCards, requiredDecisions: requiredDecisions, responsibleTurnTaker: responsibleTurnTaker, cardSource: GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
        }

        protected IEnumerable<Location> FindLocationsWhere(Func<Location, bool> locations)
        {
            return GameController.FindLocationsWhere(locations);
        }

        /// <summary>
        /// Reveals either a fixed number of cards from a location, or cards until a certain number of matching cards are revealed.
        /// Matching cards are played or put into play (or moved to the trash), and the non-matching cards are returned to the location.
        /// </summary>
        /// <param name="isPutIntoPlay">Determines whether the revealed cards will be played (normally) or put into play.</param>
        /// <param name="showMessage">Determines whether a message noting the existence or lack of the specific card in play will be shown. Especially useful if using this coroutine on a play clause, i.e. "Play this card unless you reveal a card that is X."</param>
        /// <param name="shuffleReturnedCards">Determines whether to shuffle the non-matching cards.</param>
        /// <param name="revealedCardDisplay">How to display the reveal cards to the decision maker (card controller)</param>
        /// <param name="shuffleBeforehand">A bool that will auto-shuffle the location passed in before doing its thing.</param>
        public IEnumerator RevealCards_PutSomeIntoPlay_ReturnNonMatchingCards(Location location, LinqCardCriteria cardCriteria, int? numberOfMatches, int? numberOfCards = null, bool shuffleAfterwards = true, bool isPutIntoPlay = true, bool showMessage = false, bool shuffleReturnedCards = false, RevealedCardDisplay revealedCardDisplay = RevealedCardDisplay.None, bool shuffleBeforehand = false, List<Card> storedResults = null, bool moveMatchingCardsToTrash = false, bool showMessageIfPlayed = false)
        {
            // Unless matching cards go to the trash, a matching card is either played or put into play,
            // and it is never moved to the hand.
            IEnumerator coroutine = RevealCards_MoveMatching_ReturnNonMatchingCards(location, !isPutIntoPlay && !moveMatchingCardsToTrash, isPutIntoPlay && !moveMatchingCardsToTrash, false, cardCriteria, numberOfMatches, numberOfCards, shuffleAfterwards, showMessage, revealedCardDisplay, shuffleReturnedCards, shuffleBeforehand, storedResults, moveMatchingCardsToTrash, showMessageIfPlayed);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

        }

        /// <summary>
        /// Exactly one way to reveal is used. numberOfCards takes priority over numberOfMatches
        /// when both are set. Matching cards are handled by the first true flag, in this order:
        /// play or put into play, then hand, then trash.
        /// </summary>
        public IEnumerator RevealCards_MoveMatching_ReturnNonMatchingCards(Location source, bool playMatchingCards, bool putMatchingCardsIntoPlay, bool moveMatchingCardsToHand, LinqCardCriteria cardCriteria, int? numberOfMatches, int? numberOfCards = null, bool shuffleSourceAfterwards = true, bool showMessage = false, RevealedCardDisplay revealedCardDisplay = RevealedCardDisplay.None, bool shuffleReturnedCards = false, bool shuffleBeforehand = false, List<Card> storedPlayResults = null, bool moveMatchingCardsToTrash = false, bool showMessageIfPlayed = false)
        {
            IEnumerator coroutine = null;
            if (shuffleBeforehand)
            {
                coroutine = ShuffleLocation(source);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
            List<Card> matchingCards = new List<Card>();
            List<Card> nonMatchingCards = new List<Card>();
            List<Card> storedResultsCard = new List<Card>();
            List<RevealCardsAction> storedResultsAction = new List<RevealCardsAction>();
            if (numberOfCards != null)
            {
                coroutine = RevealCards(source, numberOfCards.Value, storedResultsCard, revealedCardDisplay: revealedCardDisplay);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
                matchingCards.AddRange(storedResultsCard.Where(cardCriteria.Criteria));
                nonMatchingCards.AddRange(storedResultsCard.Where((c) => !cardCriteria.Criteria(c)));
            }
            else if (numberOfMatches != null)
            {
                coroutine = RevealCards(source, cardCriteria.Criteria, numberOfMatches.Value, storedResultsAction, revealedCardDisplay);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
                // The reveal may store no action, for example when it is cancelled. Both lists
                // then stay empty and the "none found" message path follows.
                if (storedResultsAction.FirstOrDefault() != null)
                {
                    matchingCards.AddRange(storedResultsAction.FirstOrDefault().MatchingCards);
                    nonMatchingCards.AddRange(storedResultsAction.FirstOrDefault().NonMatchingCards);
                }
            }
            // The coroutine is still null only when neither numberOfCards nor numberOfMatches was
            // given. Then nothing is revealed, moved or shuffled, and only a warning is logged.
            if (coroutine != null)
            {
                if ((matchingCards.Count() > 0))
                {
                    if (playMatchingCards || putMatchingCardsIntoPlay)
                    {
                        if (showMessage || showMessageIfPlayed)
                        {
                            // The count comes from numberOfMatches, not from the number of cards
                            // found. When only numberOfCards was given, numberOfMatches may be
                            // null and the phrase starts with an empty count.
                            string phrase = $"{numberOfMatches} {cardCriteria.GetDescription()}";
                            if (numberOfMatches == 1)
                            {
                                phrase = cardCriteria.GetDescription(1).AorAn();
                            }
                            if (putMatchingCardsIntoPlay)
                            {
                                coroutine = SendMessage($"{Card.Title} puts {phrase} from {source.GetFriendlyName()} into play...", Priority.Low, showCardSource: true);
                            }
                            else
                            {
                                coroutine = SendMessage($"{Card.Title} plays {phrase} from {source.GetFriendlyName()}...", Priority.Low, showCardSource: true);
                            }
                            // Unlike the other branches, the non-Unity path here does not yield
                            // null after exhausting. The whole play loop then runs without a frame
                            // break in between.
                            if (UseUnityCoroutines)
                            {
                                yield return GameController.StartCoroutine(coroutine);
                            }
                            else
                            {
                                GameController.ExhaustCoroutine(coroutine);
                            }
                        }
                        foreach (Card c in matchingCards)
                        {
                            if (storedPlayResults != null)
                            {
                                storedPlayResults.Add(c);
                            }
                            coroutine = PlayCard(c, putMatchingCardsIntoPlay);
                            // Each matching card is added to the stored results before it is
                            // played, so the list holds it even if the play is later cancelled or
                            // fails.
                            if (UseUnityCoroutines)
                            {
                                yield return GameController.StartCoroutine(coroutine);
                            }
                            else
                            {
                                GameController.ExhaustCoroutine(coroutine);
                            }
                        }
                    }
                    else if (moveMatchingCardsToHand)
                    {
                        if (showMessage)
                        {
                            string phrase = $"{numberOfMatches} {cardCriteria.GetDescription()}";
                            if (numberOfMatches == 1)
                            {
                                phrase = cardCriteria.GetDescription(1).AorAn();
                            }
                            coroutine = SendMessage($"{Card.Title} puts {phrase} into their hand.", Priority.Low, showCardSource: true);
                            if (UseUnityCoroutines)
                            {
                                yield return GameController.StartCoroutine(coroutine);
                            }
                            else
                            {
                                GameController.ExhaustCoroutine(coroutine);
                            }
                        }
                        foreach (Card c in matchingCards)
                        {
                            // A matching card owned by a non-hero has no hand to go to. It is
                            // skipped here and is not added to the stored results, so it stays in
                            // the revealed cards until cleanup returns it.
                            if (c.Owner.IsHero)
                            {
                                if (storedPlayResults != null)
                                {
                                    storedPlayResults.Add(c);
                                }
                                coroutine = MoveCard(c, c.Owner.ToHero().Hand, isPutIntoPlay: false, isDiscard: false, showMessage: false);
                                if (UseUnityCoroutines)
                                {
                                    yield return GameController.StartCoroutine(coroutine);
                                }
                                else
                                {
                                    GameController.ExhaustCoroutine(coroutine);
                                }
                            }
                        }
                    }
                    else if (moveMatchingCardsToTrash)
                    {
                        if (showMessage)
                        {
                            string phrase = $"{numberOfMatches} {cardCriteria.GetDescription()}";
                            if (numberOfMatches == 1)
                            {
                                phrase = cardCriteria.GetDescription(1).AorAn();
                            }
                            coroutine = SendMessage($"{Card.Title} puts {phrase} into their trash.", Priority.Low, showCardSource: true);
                            if (UseUnityCoroutines)
                            {
                                yield return GameController.StartCoroutine(coroutine);
                            }
                            else
                            {
                                GameController.ExhaustCoroutine(coroutine);
                            }
                        }
                        foreach (Card c in matchingCards)
                        {
                            if (storedPlayResults != null)
                            {
                                storedPlayResults.Add(c);
                            }
                            coroutine = MoveCard(c, c.Owner.Trash, isPutIntoPlay: false, isDiscard: false, showMessage: false);
                            if (UseUnityCoroutines)
                            {
                                yield return GameController.StartCoroutine(coroutine);
                            }
                            else
                            {
                                GameController.ExhaustCoroutine(coroutine);
                            }
                        }
                    }
                    // This check runs only when at least one card matched. A null numberOfMatches
                    // makes the comparison false, so a fixed-count reveal never sends this
                    // message.
                    if (matchingCards.Count() < numberOfMatches)
                    {
                        coroutine = SendMessage($"No more {cardCriteria.GetDescription()} were found in {source.GetFriendlyName()}.", Priority.Medium, null, false);
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(coroutine);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(coroutine);
                        }
                    }
                }
                else
                {
                    if (numberOfCards != null)
                    {
                        if (showMessage)
                        {
                            // When one card is revealed, the message is replaced by a singular
                            // form, and that single revealed card is attached so it can be shown.
                            string noMatchMessage = $"The top {numberOfCards.Value} cards of {source.GetFriendlyName()} did not contain a {cardCriteria.GetDescription()}.";
                            List<Card> showCards = null;
                            if (numberOfCards == 1)
                            {
                                noMatchMessage = $"The top card of {source.GetFriendlyName()} was not a {cardCriteria.GetDescription()}.";
                                if (storedResultsCard.Count() > 0)
                                {
                                    showCards = new List<Card>();
                                    showCards.Add(storedResultsCard.FirstOrDefault());
                                }
                            }
                            coroutine = GameController.SendMessageAction(noMatchMessage, Priority.Medium, GetCardSource(), showCards);
                            if (UseUnityCoroutines)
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
                    else
                    {
                        coroutine = GameController.SendMessageAction($"No {cardCriteria.GetDescription()} were found in {source.GetFriendlyName()}.", Priority.Medium, GetCardSource());
                        if (UseUnityCoroutines)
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
                // The shuffle happens in memory before the bulk move, so the non-matching cards go
                // back to the source in random order. It uses the game's RNG so the result stays
                // reproducible for that game.
                if (shuffleReturnedCards)
                {
                    nonMatchingCards.Shuffle(randomNumberGenerator: GameController.Game.RNG);
                }
                IEnumerator moveRevealed = BulkMoveCards(nonMatchingCards, source);
                // The shuffle coroutine is built on every path, but it is only run when
                // shuffleSourceAfterwards is true.
                IEnumerator shuffleIfNecessary = ShuffleLocation(source);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(moveRevealed);
                    if (shuffleSourceAfterwards)
                    {
                        yield return GameController.StartCoroutine(shuffleIfNecessary);
                    }
                }
                else
                {
                    GameController.ExhaustCoroutine(moveRevealed);
                    if (shuffleSourceAfterwards)
                    {
                        GameController.ExhaustCoroutine(shuffleIfNecessary);
                    }
                }
            }
            else
            {
                Log.Warning($"RevealCards_MoveMatching_ReturnNonMatchingCards was called, but with no specified number of cards to reveal.");
            }

            // Cleanup runs on every path, including the warning path. Any card still in the
            // owner's Revealed location is sent back to the source.
            List<Location> revealedLocation = new List<Location>();
            revealedLocation.Add(source.OwnerTurnTaker.Revealed);
            coroutine = CleanupCardsAtLocations(revealedLocation, source);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
        }

        /// <summary>
        /// Reveals either a fixed number of cards from a location, or cards until a certain number of matching cards are revealed.
        /// Matching cards are played or put into play, and the remaining revealed cards are discarded.
        /// </summary>
        /// <param name="numberOfCardToReveal">The number of cards to reveal.</param>
        /// <param name="isPutIntoPlay">Determines whether the revealed cards will be played (normally) or put into play.</param>
        /// <param name="revealedCards">A stored results list that returns the specific set of revealed cards.</param>
        /// <param name="playedCards">A stored results list that returns any cards that match the criteria.</param>
        /// <param name="discardedCards">A stored results list that returns any cards that do not match the criteria.</param>
        /// <param name="fromBottom">Determines whether to reveal cards from the bottom of a deck or from the top of a deck.</param>
        /// <param name="revealUntilNumberOfMatchingCards">Used when no number of cards to reveal is given: cards are revealed until this many matching cards are revealed.</param>
        protected IEnumerator RevealCards_PutSomeIntoPlay_DiscardRemaining(Location location, int? numberOfCardToReveal, LinqCardCriteria cardCriteria, bool isPutIntoPlay = true, List<Card> revealedCards = null, List<Card> playedCards = null, List<Card> discardedCards = null, bool fromBottom = false, int? revealUntilNumberOfMatchingCards = null)
        {
            // Cards are only revealed from a trash after it has been shuffled, so the order read
            // from it is random and not the order of discards.
            if (location.IsTrash)
            {
                IEnumerator shuffleIfNecessary = ShuffleLocation(location);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(shuffleIfNecessary);
                }
                else
                {
                    GameController.ExhaustCoroutine(shuffleIfNecessary);
                    yield return null;
                }
            }
            // A local list is used when the caller passes none, so the filtering later in this
            // method always has a list to work on.
            if (revealedCards == null)
            {
                revealedCards = new List<Card>();
            }
            IEnumerator coroutine;

            // With an empty location nothing is revealed. The empty-location message further down
            // handles that case.
            if ((location.Cards.Count() > 0))
            {
                if (numberOfCardToReveal != null)
                {
                    coroutine = RevealCards(location, numberOfCardToReveal.Value, revealedCards, fromBottom, RevealedCardDisplay.Message);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(coroutine);
                        yield return null;
                    }
                }
                else if (revealUntilNumberOfMatchingCards != null)
                {
                    List<RevealCardsAction> storedResults = new List<RevealCardsAction>();
                    coroutine = RevealCards(location, cardCriteria.Criteria, revealUntilNumberOfMatchingCards.Value, storedResults, RevealedCardDisplay.Message);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(coroutine);
                        yield return null;
                    }
                    if (storedResults.Count() > 0)
                    {
                        revealedCards.AddRange(storedResults.First().RevealedCards);
                    }
                }
            }
            // The matching cards are played in the order they were revealed. playedCards gets
            // every selected card, even if some of those plays were blocked.
            if (revealedCards.Count() > 0)
            {
                List<Card> cardsToPlay = revealedCards.Where(cardCriteria.Criteria).ToList();
                foreach (Card c in cardsToPlay)
                {
                    coroutine = PlayCard(c, isPutIntoPlay);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(coroutine);
                        yield return null;
                    }
                }
                if (playedCards != null)
                {
                    playedCards.AddRange(cardsToPlay);
                }
            }
            else
            if (location.Cards.Count() == 0)
            {
                coroutine = SendMessage($"There are no cards in {location.GetFriendlyName()} for {Card.Title} to reveal.", Priority.Medium, null, true);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
            // Every revealed card that does not match goes to the owner's trash, not to the source
            // location, even when cards were revealed from the bottom.
            List<Card> discardCards = revealedCards.Where((c) => !cardCriteria.Criteria(c)).ToList();
            coroutine = MoveCards(discardCards, location.OwnerTurnTaker.Trash, false, false, true, discardedCards, null, false, false);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            // Cleanup returns any card left in Revealed, for example a matching card whose play
            // failed, to the source location.
            Location revealedLocation = location.OwnerTurnTaker.Revealed;
            List<Location> locationsToCheck = new List<Location>();
            locationsToCheck.Add(revealedLocation);
            coroutine = CleanupCardsAtLocations(locationsToCheck, location);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
        }

        protected IEnumerator SendMessage(string message, Priority priority = Priority.Medium, IEnumerable<Card> associatedCards = null, bool showCardSource = false)
        {
            var coroutine = GameController.SendMessageAction(message, priority, GetCardSource(), associatedCards, showCardSource);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
        }

        protected IEnumerator SelectAndUnincapacitateHero(HeroTurnTakerController decisionMaker, int setHitPoints, int putCardsInHand, List<UnincapacitateHeroAction> storedResults = null)
        {
            var coroutine = GameController.SelectAndUnincapacitateHero(decisionMaker, setHitPoints, putCardsInHand, storedResults, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
        }

        /// <summary>
        /// Selects one possibly incapacitated hero index and asks their hero character to unincapacitate this hero, with a standard amount of hitpoints.
        /// </summary>
        /// <param name="setHitPoints">How much hitpoints to set the hero character to if they accept. If they fail, nothing happens.</param>
        /// <param name="putCardsInHand">If filled, this is the number of cards this hero mat and hero character will put in their hand</param>
        protected IEnumerator SelectAndUnincapacitateHeroCharacter(HeroTurnTakerController decisionMaker, int setHitPoints, int? putCardsInHand, bool optional = true, List<UnincapacitateHeroAction> storedResults = null, LinqCardCriteria heroCriteria = null)
        {
            var coroutine = GameController.SelectAndUnincapacitateHeroCharacter(decisionMaker, setHitPoints, putCardsInHand, optional, storedResults, heroCriteria, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
        }

        protected IEnumerator RemoveTarget(Card card)
        {
            var coroutine = GameController.RemoveTarget(card, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
        }

        /// <summary>
        /// Convenience method for calling the PlayCards method in the game controller.
        /// </summary>
        /// <param name="cardCriteria">A Func that represents the criteria that determines which cards onscreen are allowed to be played.</param>
        /// <param name="optional">When false, forces the hero to choose a card to play.</param>
        /// <param name="storedResults">A reference list that remembers how many decisions were made.</param>
        /// <param name="numberOfCards">A hardcoded number of cards to be played.</param>
        /// <param name="cardTypeDescription">The string that describes the type of cards affected. This string simplifies messaging.</param>
        protected IEnumerator PlayCards(HeroTurnTakerController hero, Func<Card, bool> cardCriteria, bool optional, bool isPutIntoPlay, int? numberOfCards = null, int? requiredDecision = null, bool allowAutoDecide = false, List<SelectCardDecision> storedResults = null, string cardTypeDescription = null, Func<int> dynamicNumberOfCards = null, TurnTaker responsibleTurnTaker = null)
        {
            var coroutine = GameController.PlayCards(hero, cardCriteria, optional, isPutIntoPlay, numberOfCards, requiredDecision, allowAutoDecide, storedResults, cardTypeDescription, dynamicNumberOfCards, GetCardSource(), responsibleTurnTaker);
            if (UseUnityCoroutines)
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
}
