/*
 * Helpers that play cards out of locations, query the card-properties journal for true flags, and
 * apply an action across heroes: discarding, shuffling trash, moving, destroying and revealing
 * cards. Every routine follows the same pattern: it builds an IEnumerator, then either yields it
 * through GameController.StartCoroutine when UseUnityCoroutines is set, or runs it to completion
 * with ExhaustCoroutine and yields null. Most per-hero helpers hand selection to
 * SelectTurnTakersAndDoAction. They pass a turn-taker criteria lambda and a per-turn-taker
 * routine, which runs once for each hero chosen. Actions pass GetCardSource(), so the engine
 * attributes them to this card.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public partial class CardController
    {
        #region Plays
        /// <summary>
        /// Plays or puts into play the cards in a location that match the criteria. If
        /// numberOfCards is given and fewer than the matches, the chooser picks that many.
        /// Otherwise every match is played in turn. An announcement precedes the plays: a "none
        /// found" notice whenever nothing matches (even if showMessage is false), or a summary when
        /// showMessage is true.
        /// </summary>
        protected IEnumerator PlayCardsFromLocation(Location location, LinqCardCriteria cardCriteria, bool isPutIntoPlay = true, bool showMessage = true, int? numberOfCards = null)
        {
            // The Reverse gives the opposite of the location's own card order. ToArray takes a
            // snapshot, so cards that leave the location during play do not disturb the loop
            // below.
            Card[] cards = location.Cards.Where(cardCriteria.Criteria).Reverse().ToArray();
            // With zero matches only the notice is sent. The play step that follows then does
            // nothing: the loop runs zero times, and a non-negative numberOfCards cannot be
            // exceeded by zero cards.
            if (cards.Count() == 0)
            {
                string playVerb = (isPutIntoPlay ? "put into play" : "play");
                string output = "There are no " + cardCriteria.GetDescription().ToString() + " in " + location.GetFriendlyName() + " to " + playVerb + ".";
                IEnumerator sendMessageRoutine = GameController.SendMessageAction(output, Priority.High, GetCardSource());
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(sendMessageRoutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(sendMessageRoutine);
                    yield return null;
                }
                Log.Debug(output);
            }
            else if (showMessage)
            {
                // The pronoun follows the match count: one card reads "it", more read "them".
                string theseCards = cards.Count() == 1 ? "it" : "them";
                string toPlay = (isPutIntoPlay ? "puts " + theseCards + " into play" : "plays " + theseCards);
                string fromLocation = "all of the " + cardCriteria.GetDescription();
                // The default wording is "all of the ...". With a count it becomes "N
                // <description>". If the count is larger than the matches it becomes "all of the
                // available ...". For example, asking for 3 with 2 matches gives "all of the
                // available", while asking for 2 with 5 matches gives "2 " plus the plural
                // description for 2.
                if (numberOfCards != null)
                {
                    fromLocation = numberOfCards.Value + " " + cardCriteria.GetDescription(numberOfCards.Value);

                    if (numberOfCards.Value > cards.Count())
                    {
                        fromLocation = "all of the available " + cardCriteria.GetDescription();
                    }
                }

                string output = (Card.Title + " takes " + fromLocation + " from " + location.GetFriendlyName() + " and " + toPlay + "!").TrimExtraSpaces();
                IEnumerator sendMessageRoutine = GameController.SendMessageAction(output, Priority.High, GetCardSource());
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(sendMessageRoutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(sendMessageRoutine);
                    yield return null;
                }
                Log.Debug(output);
            }

            // A choice is needed only when matches outnumber the requested count. Asking for 2
            // with 5 matches lets DecisionMaker pick 2. Asking for 5 with 3 matches, or giving no
            // count, plays all 3 in array order.
            if (numberOfCards != null && cards.Count() > numberOfCards.Value)
            {
                // The selection is limited to the snapshot array, so cards that entered the
                // location after the snapshot cannot be picked.
                IEnumerator routine = PlayCards(DecisionMaker, card => cards.Contains(card), false, isPutIntoPlay, numberOfCards.Value, null, false, null, "demon", null, null);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(routine);
                }
                else
                {
                    GameController.ExhaustCoroutine(routine);
                    yield return null;
                }
            }
            else
            {
                for (int i = 0; i < cards.Count(); i++)
                {
                    Card cardToPlay = cards.ElementAt(i);
                    // Each card is played on behalf of this card's TurnTakerController. Cards are
                    // played one at a time, so each play finishes before the next begins.
                    IEnumerator playCard = GameController.PlayCard(TurnTakerController, cardToPlay, isPutIntoPlay, null, false, null, null, false, null, null, null, false, false, true, GetCardSource());
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(playCard);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(playCard);
                        yield return null;
                    }
                }
            }
        }
        /// <summary>
        /// Plays the first card in the location whose Identifier matches. When the location is a
        /// deck and shuffleAfterwardsIfDeck is true, the location is shuffled afterwards.
        /// wasCardPlayed and optional are handed straight to PlayCard.
        /// </summary>
        protected IEnumerator PlayCardFromLocation(Location location, string identifier, bool isPutIntoPlay = true, List<bool> wasCardPlayed = null, bool optional = false, bool showMessageIfFailed = true, bool shuffleAfterwardsIfDeck = true)
        {
            Card card = location.Cards.Where((Card c) => c.Identifier == identifier).FirstOrDefault();
            if (card != null)
            {
                // Both routines are created up front, but the announcement is always run before
                // the play.
                IEnumerator sendMessageRoutine = SendMessage(Card.Title + " plays " + card.Title + " from " + location.GetFriendlyName() + "...", Priority.High);
                IEnumerator playCardRoutine = PlayCard(card, isPutIntoPlay, wasCardPlayed, optional);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(sendMessageRoutine);
                    yield return GameController.StartCoroutine(playCardRoutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(sendMessageRoutine);
                    GameController.ExhaustCoroutine(playCardRoutine);
                    yield return null;
                }
                // The shuffle runs after the play routine, whatever that routine did, including
                // when an optional play was declined.
                if (location.IsDeck && shuffleAfterwardsIfDeck)
                {
                    IEnumerator shuffleLocationRoutine = ShuffleLocation(location);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(shuffleLocationRoutine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(shuffleLocationRoutine);
                        yield return null;
                    }
                }
            }
            else if (showMessageIfFailed)
            {
                // The failure message searches the whole game for a card with this identifier, to
                // get its title. If none exists at all, nothing is reported.
                card = GameController.FindCardsWhere((Card c) => c.Identifier == identifier, true).FirstOrDefault();
                if (card != null)
                {
                    IEnumerator sendMessageRoutine = SendMessage(card.Title + " was not found in " + location.GetFriendlyName() + ".", Priority.High);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(sendMessageRoutine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(sendMessageRoutine);
                        yield return null;
                    }
                }
            }
            yield break;
        }
        /// <summary>
        /// Tries every given location in order. Each location that currently holds a card with the
        /// identifier is handed to PlayCardFromLocation. The loop does not stop after a hit, so
        /// several locations can each produce a play.
        /// </summary>
        protected IEnumerator PlayCardFromLocations(IEnumerable<Location> locations, string identifier, bool isPutIntoPlay = true, List<bool> wasCardPlayed = null, bool optional = false, bool showMessageIfFailed = true, bool shuffleAfterwardsIfDeck = true)
        {
            bool cardPlayed = false;
            foreach (Location location in locations)
            {
                // The Any check keeps PlayCardFromLocation's own "not found" message from firing
                // for locations that lack the card. That message only appears in the combined
                // failure report below.
                if (location.Cards.Any((Card c) => c.Identifier == identifier))
                {
                    IEnumerator playCardFromLocationRoutine = PlayCardFromLocation(location, identifier, isPutIntoPlay, wasCardPlayed, optional, showMessageIfFailed, shuffleAfterwardsIfDeck);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(playCardFromLocationRoutine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(playCardFromLocationRoutine);
                        yield return null;
                    }
                    cardPlayed = true;
                }
            }
            // The combined report is built only when no location held the card.
            if (!cardPlayed && showMessageIfFailed)
            {
                IEnumerable<Card> cards = FindCardsWhere(((Card c) => c.Identifier == identifier), true);
                Card card = cards.FirstOrDefault();
                // The default text names the card's title when it exists anywhere, otherwise the
                // raw identifier, and lists all searched locations separated by commas.
                string output = Card.Title + " could not find " + (card != null ? card.Title : identifier) + " in " + locations.Select(l => l.GetFriendlyName()).ToCommaList() + ".";
                // Wording is refined only when exactly one copy exists in the game. In play with
                // game text gives "already in play". In play without game text names the location
                // where it sits.
                if (cards.Count() == 1)
                {
                    if (card.IsInPlayAndHasGameText)
                    {
                        output = card.Title + " is already in play.";
                    }
                    else if (card.IsInPlay)
                    {
                        output = card.Title + " is " + card.Location.GetFriendlyName() + ".";
                    }
                }
                // The report is sent only when some card with this identifier was found. For an
                // unknown identifier nothing is shown.
                if (card != null)
                {
                    IEnumerator sendMessageRoutine = SendMessage(output, Priority.Medium);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(sendMessageRoutine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(sendMessageRoutine);
                        yield return null;
                    }
                }
            }
            yield break;
        }
        #endregion Plays
        #region Journal
        /// <summary>
        /// True if any journal entry this turn for the key has BoolValue true. The default filter
        /// is entries about this card. Because this is an Any, a later false entry for the same key
        /// does not cancel an earlier true one.
        /// </summary>
        protected bool HasBeenSetToTrueThisTurn(string key, Func<CardPropertiesJournalEntry, bool> cardPropertiesToConsider = null)
        {
            if (cardPropertiesToConsider == null)
            {
                cardPropertiesToConsider = ((CardPropertiesJournalEntry cp) => cp.Card == Card);
            }

            return Journal.CardPropertiesEntriesThisTurn(cardPropertiesToConsider).Where((CardPropertiesJournalEntry e) => e.Key == key).Any((CardPropertiesJournalEntry e) => e.BoolValue.HasValue && e.BoolValue.Value);
        }
        /// <summary>
        /// Same test as the turn version, but over every card-properties entry in the journal for
        /// the whole game.
        /// </summary>
        protected bool HasBeenSetToTrueThisGame(string key, Func<CardPropertiesJournalEntry, bool> cardPropertiesToConsider = null)
        {
            if (cardPropertiesToConsider == null)
            {
                cardPropertiesToConsider = ((CardPropertiesJournalEntry cp) => cp.Card == Card);
            }

            return Journal.CardPropertiesEntries(cardPropertiesToConsider).Where((CardPropertiesJournalEntry e) => e.Key == key).Any((CardPropertiesJournalEntry e) => e.BoolValue.HasValue && e.BoolValue.Value);
        }
        /// <summary>
        /// Same test as the turn version, limited to entries from the current round.
        /// </summary>
        protected bool HasBeenSetToTrueThisRound(string key, Func<CardPropertiesJournalEntry, bool> cardPropertiesToConsider = null)
        {
            if (cardPropertiesToConsider == null)
            {
                cardPropertiesToConsider = ((CardPropertiesJournalEntry cp) => cp.Card == Card);
            }

            return Journal.CardPropertiesEntriesThisRound(cardPropertiesToConsider).Where((CardPropertiesJournalEntry e) => e.Key == key).Any((CardPropertiesJournalEntry e) => e.BoolValue.HasValue && e.BoolValue.Value);
        }
        #endregion Journal
        #region Each player
        /// <summary>
        /// Thin wrapper that forwards every argument to GameController.EachPlayerDiscardsCards,
        /// adding this card as source. storedResultsDiscard collects the discard actions from all
        /// heroes.
        /// </summary>
        protected IEnumerator EachPlayerDiscardsCards(int minNumberOfCardsPerHero, int? maxNumberOfCardsPerHero, List<DiscardCardAction> storedResultsDiscard = null, bool allowAutoDecideHeroes = true, int? requiredNumberOfHeroes = null, bool showCounter = false, LinqCardCriteria cardCriteria = null)
        {
            IEnumerator discardRoutine = this.GameController.EachPlayerDiscardsCards(minNumberOfCardsPerHero, maxNumberOfCardsPerHero, storedResultsDiscard, allowAutoDecideHeroes, requiredNumberOfHeroes, showCounter, cardCriteria, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(discardRoutine);
            }
            else
            {
                GameController.ExhaustCoroutine(discardRoutine);
                yield return null;
            }
        }
        /// <summary>
        /// Lets decisionMaker choose among heroes that are neither incapacitated nor out of the
        /// game, and shuffles each chosen hero's trash into their deck via ShuffleTrashIntoDeck.
        /// </summary>
        protected IEnumerator EachPlayerShufflesTheirTrashIntoTheirDeck(HeroTurnTakerController decisionMaker)
        {
            IEnumerator shuffleRoutine = SelectTurnTakersAndDoAction(decisionMaker, new LinqTurnTakerCriteria((TurnTaker tt) => tt.IsHero && !tt.ToHero().IsIncapacitatedOrOutOfGame, "active heroes"), SelectionType.ShuffleTrashIntoDeck, (TurnTaker tt) => ShuffleTrashIntoDeck(tt), null, false, null, null, true, null, null, null);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(shuffleRoutine);
            }
            else
            {
                GameController.ExhaustCoroutine(shuffleRoutine);
                yield return null;
            }
        }
        /// <summary>
        /// Narrows the given criteria to cards in hand. If at least one such card exists,
        /// DiscardCards discards them with decisionMaker choosing. If none exists, a message is
        /// sent instead.
        /// </summary>
        protected IEnumerator EachPlayerDiscardsSpecificCards(HeroTurnTakerController decisionMaker, LinqCardCriteria cardCriteria, bool allowAutoDecide = true)
        {
            LinqCardCriteria inHandCriteria = new LinqCardCriteria(cardCriteria, (Card c) => c.IsInHand);
            // Checking for matches first lets an empty result produce the explanatory message
            // rather than a discard routine with nothing to do.
            if (FindCardsWhere(inHandCriteria.Criteria, false).Count() > 0)
            {
                IEnumerator discardRoutine = DiscardCards(decisionMaker, inHandCriteria);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(discardRoutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(discardRoutine);
                    yield return null;
                }
                // The early exit keeps the "no cards" message from following a real discard.
                yield break;
            }
            IEnumerator routine = SendMessage("There are no " + cardCriteria.GetDescription() + " in any hero's hand.", Priority.Medium);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(routine);
            }
            else
            {
                GameController.ExhaustCoroutine(routine);
                yield return null;
            }
        }
        /// <summary>
        /// Lets heroes move matching cards from a per-hero source location to per-hero
        /// destinations. Each selected hero's own controller picks the cards through
        /// SelectCardsFromLocationAndMoveThem.
        /// </summary>
        protected IEnumerator EachPlayerMovesCards(int? minNumberOfCards, int maxNumberOfCards, SelectionType selectionType, LinqCardCriteria cardCriteria, Func<HeroTurnTaker, Location> fromLocation, Func<HeroTurnTaker, IEnumerable<MoveCardDestination>> toLocation, int? numberOfHeroes = null, int? requiredNumberOfHeroes = null, List<SelectCardDecision> storedResults = null, List<MoveCardAction> storedResultsMove = null, bool isPutIntoPlay = false, bool shuffleSourceAfterwards = false, bool playIfMovingToPlayArea = true, bool flipFaceDown = false, IEnumerable<Card> associatedCards = null, bool showOutput = false)
        {
            // A hero is eligible when active and its source location holds at least one card
            // matching cardCriteria. When every destination is a play area and
            // playIfMovingToPlayArea is true, at least one of those cards must also be playable
            // now.
            Func<TurnTaker, bool> criteria = delegate(TurnTaker tt)
            {
                bool isEligible = tt.IsHero && !tt.ToHero().IsIncapacitatedOrOutOfGame;
                if (isEligible)
                {
                    Location location = fromLocation(tt.ToHero());
                    IEnumerable<Card> foundCards = FindCardsWhere((Card c) => c.IsInLocation(location) && cardCriteria.Criteria(c), false);
                    isEligible &= (foundCards.Count() > 0);
                    // All over an empty destination list is true, so no destinations is treated
                    // like play-area-only destinations for this playability check.
                    if (isEligible && toLocation(tt.ToHero()).All((MoveCardDestination d) => d.Location.IsPlayArea) && playIfMovingToPlayArea)
                    {
                        isEligible &= foundCards.Any((Card c) => GameController.CanPlayCard(FindCardController(c), isPutIntoPlay, null, false, true) == CanPlayCardResult.CanPlay);
                    }
                }
                return isEligible;
            };

            // Selection is left to a player only when fewer heroes are wanted than are eligible.
            // For example, numberOfHeroes 1 with 3 eligible heroes requires a choice, while
            // numberOfHeroes 3 with 2 eligible, or no limit, auto-decides.
            bool autoDecide = true;
            if (numberOfHeroes.HasValue && numberOfHeroes.Value < FindTurnTakersWhere(criteria).Count())
            {
                autoDecide = false;
            }
            // No overall decision maker is passed. The fromLocation and toLocation delegates are
            // evaluated again for each chosen hero. storedResults and storedResultsMove are shared
            // across heroes, so they build up entries from all of them.
            IEnumerator selectTurnTakersRoutine = SelectTurnTakersAndDoAction(null, new LinqTurnTakerCriteria(criteria, "heroes with " + cardCriteria.GetDescription().ToString() + " to move"), selectionType, (TurnTaker tt) => SelectCardsFromLocationAndMoveThem(FindHeroTurnTakerController(tt.ToHero()), fromLocation(tt.ToHero()), minNumberOfCards, maxNumberOfCards, cardCriteria, toLocation(tt.ToHero()), isPutIntoPlay, playIfMovingToPlayArea, shuffleSourceAfterwards, false, storedResults, storedResultsMove, false, flipFaceDown, showOutput, null, false, false), numberOfHeroes, false, requiredNumberOfHeroes, null, autoDecide, null, null, associatedCards);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(selectTurnTakersRoutine);
            }
            else
            {
                GameController.ExhaustCoroutine(selectTurnTakersRoutine);
                yield return null;
            }
            yield break;
        }
        #endregion Each player
        #region Multiple
        /// <summary>
        /// Each eligible hero destroys its own matching cards, up to numberOfCards. The heroes
        /// selected and the cards each destroys are chosen through SelectTurnTakersAndDoAction and
        /// SelectAndDestroyCards. storedResults gathers the destroy actions from every hero.
        /// </summary>
        protected IEnumerator EachPlayerDestroysTheirCards(LinqTurnTakerCriteria heroTurnTakerCriteria, LinqCardCriteria cardCriteria, int? numberOfCards = 1, int? requiredNumberOfCards = null, int? requiredNumberOfHeroes = null, List<DestroyCardAction> storedResults = null)
        {
            // When no card is required per hero, no hero is required to be selected either. The
            // caller's requiredNumberOfHeroes is overridden to 0.
            if (requiredNumberOfCards.HasValue && requiredNumberOfCards.Value == 0)
            {
                requiredNumberOfHeroes = 0;
            }

            // Eligible heroes are active, pass the caller's criteria, and own a card that is in
            // play with game text and matches cardCriteria. If the caller's criteria has no
            // description, one is built from the card description.
            LinqTurnTakerCriteria criteria = new LinqTurnTakerCriteria((TurnTaker tt) => tt.IsHero && !tt.ToHero().IsIncapacitatedOrOutOfGame && heroTurnTakerCriteria.Criteria(tt) && tt.HasCardsWhere((Card c) => c.Owner == tt && c.IsInPlayAndHasGameText && cardCriteria.Criteria(c)), heroTurnTakerCriteria.Description ?? "heroes with " + cardCriteria.GetDescription().ToString() + " in play");
            // The per-hero destroy criteria is cardCriteria restricted to cards that hero owns.
            // The choice is made by that hero's own controller, so one hero never picks another's
            // cards.
            IEnumerator selectTurnTakersRoutine = SelectTurnTakersAndDoAction(null, criteria, SelectionType.DestroyCard, (TurnTaker tt) => SelectAndDestroyCards(ToHeroTurnTakerController(tt), new LinqCardCriteria((Card c) => c.Owner == tt && cardCriteria.Criteria(c), cardCriteria.GetDescription().ToString() + " owned by " + tt.Name), numberOfCards, false, requiredNumberOfCards, null, storedResults, null), null, false, requiredNumberOfHeroes, null, true, null, null, null);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(selectTurnTakersRoutine);
            }
            else
            {
                GameController.ExhaustCoroutine(selectTurnTakersRoutine);
                yield return null;
            }
        }
        #endregion Multiple
        #region RevealCards
        /// <summary>
        /// Reveals the top card of the location and asks the hero a yes/no discard question. A
        /// completed "no" answer returns the card to the location. Afterwards, the owner's Revealed
        /// area is always cleaned up back into the location.
        /// </summary>
        protected IEnumerator RevealTopCard_PutItBackOrDiscardIt(HeroTurnTakerController hero, Location location)
        {
            List<Card> cards = new List<Card>();
            IEnumerator revealRoutine = RevealCards(location, 1, cards, false, RevealedCardDisplay.None);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(revealRoutine);
            }
            else
            {
                GameController.ExhaustCoroutine(revealRoutine);
                yield return null;
            }
            // No card is returned when nothing could be revealed, for example from an empty
            // location. In that case the question is skipped and only the cleanup runs.
            Card card = GetRevealedCard(cards);
            if (card != null)
            {
                List<YesNoDecision> yesNo = new List<YesNoDecision>();
                List<IDecision> decisionSources = new List<IDecision>();

                IEnumerator discardTheCard = MakeYesNoDiscardCardDecision(hero, SelectionType.DiscardCard, card, yesNo);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(discardTheCard);
                }
                else
                {
                    GameController.ExhaustCoroutine(discardTheCard);
                    yield return null;
                }

                // Only a completed decision counts. An incomplete or unanswered decision leaves
                // the card to the cleanup step.
                YesNoDecision yesNoDecision = yesNo.Where(d => d.Completed).FirstOrDefault();

                if (yesNoDecision != null && yesNoDecision.Answer != null)
                {
                    // The decision is recorded as a source of the return move, tying that move to
                    // the player's answer.
                    decisionSources.Add(yesNoDecision);
                    if (!yesNoDecision.Answer.Value)
                    {
                        // Only the "no" answer is handled here. For "yes", no extra step is taken
                        // in this method.
                        IEnumerator moveCardRoutine = MoveCard(card, location, false, false, false, true, false, decisionSources, null, null, false, false, false);
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(moveCardRoutine);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(moveCardRoutine);
                            yield return null;
                        }
                    }
                }

            }

            // Cleanup runs on every path, so a revealed card that was not moved elsewhere does not
            // stay in the Revealed area.
            List<Location> locations = new List<Location>();
            locations.Add(location.OwnerTurnTaker.Revealed);
            IEnumerator cleanupRevealRoutine = CleanupCardsAtLocations(locations, location, false, true, false, false, false, true);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(cleanupRevealRoutine);
            }
            else
            {
                GameController.ExhaustCoroutine(cleanupRevealRoutine);
                yield return null;
            }
        }
        /// <summary>
        /// For each turn taker DecisionMaker selects, reveals one card from that turn taker's deck
        /// via RevealCards_MoveMatching_ReturnNonMatchingCards. autoDiscardCriteria is passed along
        /// to decide which card is handled as a match.
        /// </summary>
        protected IEnumerator RevealTopCardOfEachDeck_ReplaceOrDiscardIt(HeroTurnTakerController hero, LinqTurnTakerCriteria turnTakerCriteria = null, LinqCardCriteria autoDiscardCriteria = null, bool showCards = false)
        {
            // With no criteria given, every turn taker is a candidate, villains and environment
            // included, not only heroes.
            if (turnTakerCriteria == null)
            {
                turnTakerCriteria = new LinqTurnTakerCriteria((TurnTaker tt) => true);
            }

            // showCards only changes how the revealed card is displayed: as a message rather than
            // not at all.
            RevealedCardDisplay display = RevealedCardDisplay.None;
            if (showCards)
            {
                display = RevealedCardDisplay.Message;
            }

            IEnumerator revealAndDiscardRoutine = SelectTurnTakersAndDoAction(DecisionMaker, turnTakerCriteria, SelectionType.RevealCardsFromDeck, tt => RevealCards_MoveMatching_ReturnNonMatchingCards(tt.Deck, false, false, false, autoDiscardCriteria, null, 1, false, false, display, false, false, null, true, false), null, false, null, null, true, null, null, null);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(revealAndDiscardRoutine);
            }
            else
            {
                GameController.ExhaustCoroutine(revealAndDiscardRoutine);
                yield return null;
            }
        }
        /// <summary>
        /// For each turn taker the hero selects, reveals from its deck via
        /// RevealCards_PutSomeIntoPlay_ReturnNonMatchingCards. cardCriteria, numberOfMatches and
        /// numberOfCards decide what is revealed and which matches go into play. The non-matching
        /// cards are returned.
        /// </summary>
        protected IEnumerator RevealTopCardOfEachDeck_PlaySome_ReplaceNonMatching(HeroTurnTakerController hero, LinqCardCriteria cardCriteria, int numberOfMatches, int? numberOfCards, LinqTurnTakerCriteria turnTakerCriteria = null, bool shuffleAfterwards = false, bool isPutIntoPlay = false, bool showCards = false, List<Card> storedResults = null)
        {
            // As in the discard variant, a missing criteria admits every turn taker.
            if (turnTakerCriteria == null)
            {
                turnTakerCriteria = new LinqTurnTakerCriteria((TurnTaker tt) => true);
            }

            RevealedCardDisplay display = RevealedCardDisplay.None;
            if (showCards)
            {
                display = RevealedCardDisplay.ShowRevealedCards;
            }

            // storedResults is shared by every deck processed, so it accumulates cards from all
            // selected turn takers.
            IEnumerator routine = SelectTurnTakersAndDoAction(hero, turnTakerCriteria, SelectionType.RevealCardsFromDeck, tt => RevealCards_PutSomeIntoPlay_ReturnNonMatchingCards(tt.Deck, cardCriteria, numberOfMatches, numberOfCards, shuffleAfterwards, isPutIntoPlay, false, false, display, false, storedResults, false, true), null, false, null, null, true, null, null, null);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(routine);
            }
            else
            {
                GameController.ExhaustCoroutine(routine);
                yield return null;
            }
        }
        #endregion RevealCards
    }
}
