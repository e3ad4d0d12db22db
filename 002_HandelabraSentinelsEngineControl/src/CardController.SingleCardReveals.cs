/*
 * Helpers that card scripts use to reveal cards from a deck and route them to play, trash, hand or
 * back to the deck, to query and change game state, and to read the results of destroy and damage
 * actions. Most helpers hand their work to GameController, usually passing GetCardSource() so the
 * engine knows which card caused the action. Each coroutine helper runs its inner enumerator with
 * StartCoroutine when UseUnityCoroutines is set, or drains it with ExhaustCoroutine and then
 * yields null, so callers must drive these helpers as enumerators. The reveal helpers share one
 * order: reveal into a local list, act on the first revealed card, then move whatever is left in
 * the owner's Revealed location back to a deck, even when nothing was revealed.
 */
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
        /// Passes the criteria straight through, so the uniqueness test is GameController's.
        /// </summary>
        protected bool IsLowestHitPointsUnique(Func<Card, bool> criteria)
        {
            return GameController.IsLowestHitPointsUnique(criteria);
        }

        /// <summary>
        /// ranking defaults to 1 and is forwarded unchanged with the criteria.
        /// </summary>
        protected bool IsHighestHitPointsUnique(Func<Card, bool> criteria, int ranking = 1)
        {
            return GameController.IsHighestHitPointsUnique(criteria, ranking);
        }

        /// <summary>
        /// Reveals one card from deck, from the bottom when fromBottom is set. If the card can be
        /// played and autoPlayCriteria is given, a matching card goes to the deck owner's play area
        /// and any other card goes to its owner's trash. Without criteria, the player picks the
        /// play area or the trash. If the card can't be played, a message explains why and the card
        /// is trashed. Moves record into storedResults when a list is given.
        /// </summary>
        protected IEnumerator RevealCard_PlayItOrDiscardIt(Location deck, bool isPutIntoPlay = false, bool fromBottom = false, LinqCardCriteria autoPlayCriteria = null, List<MoveCardAction> storedResults = null, bool showRevealedCards = false, TurnTaker responsibleTurnTaker = null)
        {
            // Revealed cards are shown as a message only when the caller asks for it; otherwise
            // nothing is displayed.
            RevealedCardDisplay display = RevealedCardDisplay.None;
            if (showRevealedCards)
            {
                display = RevealedCardDisplay.Message;
            }

            // reveal the top card of the deck
            List<Card> revealedCards = new List<Card>();
            // revealedCards is filled by RevealCards; it stays empty if the deck has nothing to
            // reveal.
            IEnumerator revealE = RevealCards(deck, 1, revealedCards, fromBottom, display);
            // Each coroutine call uses this pattern: a Unity coroutine when UseUnityCoroutines is
            // set, otherwise the enumerator is drained at once and one null is yielded.
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(revealE);
            }
            else
            {
                GameController.ExhaustCoroutine(revealE);
                yield return null;
            }

            // The default is set after the reveal, and it is used only by the discard moves below
            // as the turn taker responsible for the discard.
            if(responsibleTurnTaker == null)
            {
                responsibleTurnTaker = this.TurnTaker;
            }

            // With nothing revealed, every branch is skipped and only the cleanup at the end runs.
            if (revealedCards.Count() > 0)
            {
                Card revealedCard = revealedCards.First();

                CardController cardController = FindCardController(revealedCard);
                // isPutIntoPlay is passed so the check matches the way the card would enter play.
                CanPlayCardResult canPlay = GameController.CanPlayCard(cardController, isPutIntoPlay);

                // Play and trash destinations in the criteria-free and unplayable branches use the
                // deck owner's locations, not those of the card's owner.
                TurnTaker deckOwner = deck.OwnerTurnTaker;
                if (canPlay == CanPlayCardResult.CanPlay)
                {
                    if (autoPlayCriteria != null)
                    {
                        // For example, with criteria that match only one-shots, a revealed
                        // one-shot is moved and played, and any other card is discarded.
                        if (autoPlayCriteria.Criteria(revealedCard))
                        {
                            // move it to its owner's play area and then play it
                            IEnumerator playE = MoveCard(revealedCard, deckOwner.PlayArea, false, isPutIntoPlay,
                                showMessage: true, storedResults: storedResults);
                            // Running this move is what plays or puts the card into play, in line
                            // with the comment above.
                            if (UseUnityCoroutines)
                            {
                                yield return GameController.StartCoroutine(playE);
                            }
                            else
                            {
                                GameController.ExhaustCoroutine(playE);
                                yield return null;
                            }
                        }
                        else
                        {
                            // This discard uses the revealed card's owner's trash, while the
                            // unplayable branch below uses the deck owner's trash.
                            IEnumerator discardE = MoveCard(revealedCard, revealedCard.Owner.Trash, false, false, false, true, false,
                                null, responsibleTurnTaker, storedResults, false, false, true);
                            if (UseUnityCoroutines)
                            {
                                yield return GameController.StartCoroutine(discardE);
                            }
                            else
                            {
                                GameController.ExhaustCoroutine(discardE);
                                yield return null;
                            }
                        }
                    }
                    else
                    {
                        // Without criteria the choice is left to the player: index 0 is the play
                        // area and index 1 is the trash.
                        MoveCardDestination[] validDestinations =
                        {
                            new MoveCardDestination(deckOwner.PlayArea),
                            new MoveCardDestination(deckOwner.Trash)
                        };

                        // The decision maker is this card's HeroTurnTakerController, whatever deck
                        // was revealed from.
                        IEnumerator selectAndMove = SelectLocationAndMoveCard(HeroTurnTakerController, revealedCard,
                            validDestinations, isPutIntoPlay, true, storedResults, false, false, responsibleTurnTaker, true);
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(selectAndMove);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(selectAndMove);
                            yield return null;
                        }
                    }
                }
                else
                {
                    // The default reason assumes the turn taker cannot play cards; it is replaced
                    // when the block comes from a limited card that is already in play.
                    string reason = $"{deckOwner.Name} cannot play cards, so {revealedCard.Title} is discarded.";
                    // The action text follows isPutIntoPlay, so the message says either "play X"
                    // or "put X into play".
                    if(canPlay == CanPlayCardResult.CannotBecauseLimitedAndInPlay)
                    {
                        string action = "play " + revealedCard.Title;
                        if(isPutIntoPlay)
                        {
                            action = "put " + revealedCard.Title + " into play";
                        }

                        // The subject of this sentence is this card's title, not the revealed
                        // card's title.
                        reason = $"{Card.Title} cannot {action} because it is limited and already in play.";
                    }
                    // Both enumerators are built here, and the message runs before the move in
                    // both coroutine modes.
                    IEnumerator message = SendMessage(reason, Priority.Medium, revealedCards);
                    IEnumerator move = MoveCard(revealedCard, deckOwner.Trash, false, false, false, true, false, null, responsibleTurnTaker, storedResults, false, false, true);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(message);
                        yield return GameController.StartCoroutine(move);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(message);
                        GameController.ExhaustCoroutine(move);
                        yield return null;
                    }
                }

            }

            // Cleanup runs on every path. It returns to deck any card still in the deck owner's
            // Revealed location, such as a card left there when a move did not happen.
            List<Location> cardSourcesToCleanUp = new List<Location>();
            cardSourcesToCleanUp.Add(deck.OwnerTurnTaker.Revealed);
            IEnumerator e = CleanupCardsAtLocations(cardSourcesToCleanUp, deck);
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

        /// <summary>
        /// Reveals one card from deck, top or bottom, and lets decisionMaker choose to discard it
        /// to its owner's trash or put it back on deck. toBottom picks which end of the deck it
        /// returns to. Leftover revealed cards are then returned to deck.
        /// </summary>
        protected IEnumerator RevealCard_DiscardItOrPutItOnDeck(HeroTurnTakerController decisionMaker, Location deck, bool toBottom, bool fromBottom = false)
        {
            //reveal the top card of the deck
            List<Card> revealedCards = new List<Card>();
            IEnumerator e = RevealCards(deck, 1, revealedCards, fromBottom);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(e);
            }
            else
            {
                GameController.ExhaustCoroutine(e);
                yield return null;
            }

            // On an empty reveal the choice is skipped and only cleanup runs.
            if (revealedCards.Count() > 0)
            {
                Card revealedCard = revealedCards.First();
                List<MoveCardDestination> destinations = new List<MoveCardDestination>();
                destinations.Add(new MoveCardDestination(revealedCard.Owner.Trash)); //option 0 is the trash
                destinations.Add(new MoveCardDestination(deck, toBottom)); //option 1 is the deck
                // The same enumerator variable is reused for each step, so each step must finish
                // before the next is assigned.
                e = SelectLocationAndMoveCard(decisionMaker, revealedCard, destinations);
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

            // Cleanup targets deck, so a card that was not moved ends up back in the deck it came
            // from.
            List<Location> cardSourcesToCleanUp = new List<Location>();
            cardSourcesToCleanUp.Add(deck.OwnerTurnTaker.Revealed);
            e = CleanupCardsAtLocations(cardSourcesToCleanUp, deck);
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

        /// <summary>
        /// Reveals the top card of deckOwner's deck. If the card can be played, the player chooses
        /// to play it or take it into hand; if not, it goes to deckOwner's hand with an explaining
        /// message. There is no discard option here.
        /// </summary>
        protected IEnumerator RevealCard_PlayItOrMoveItToHand(HeroTurnTaker deckOwner, bool isPutIntoPlay = false)
        {
            var deck = deckOwner.Deck;

            //reveal the top card of the deck
            List<Card> revealedCards = new List<Card>();
            IEnumerator e = RevealCards(deck, 1, revealedCards);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(e);
            }
            else
            {
                GameController.ExhaustCoroutine(e);
                yield return null;
            }

            if (revealedCards.Count() > 0)
            {
                Card revealedCard = revealedCards.First();

                CardController cardController = FindCardController(revealedCard);
                // This check decides whether the play area is offered at all; an unplayable card
                // never reaches the selection.
                CanPlayCardResult canPlay = GameController.CanPlayCard(cardController, isPutIntoPlay);
                if (canPlay == CanPlayCardResult.CanPlay)
                {
                    MoveCardDestination[] validDestinations = {new MoveCardDestination(deckOwner.PlayArea), new MoveCardDestination(deckOwner.Hand)}; 
                    //option 0 is put it into play, option 1 is put it into hand
                    e = SelectLocationAndMoveCard(HeroTurnTakerController, revealedCard, validDestinations, isPutIntoPlay);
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
                else
                {
                    // Unlike RevealCard_PlayItOrDiscardIt, an unplayable card goes to hand, and
                    // the default message says so.
                    string reason = $"{deckOwner.Name} cannot play cards, so {revealedCard.Title} is moved to their hand.";
                    if (canPlay == CanPlayCardResult.CannotBecauseLimitedAndInPlay)
                    {
                        string action = "play " + revealedCard.Title;
                        if (isPutIntoPlay)
                        {
                            action = "put " + revealedCard.Title + " into play";
                        }

                        reason = $"{Card.Title} cannot {action} because it is limited and already in play.";
                    }
                    IEnumerator message = SendMessage(reason, Priority.Medium, revealedCards);
                    // This move takes no storedResults, so callers can't collect the result from
                    // this helper.
                    IEnumerator move = MoveCard(revealedCard, deckOwner.Hand, showMessage: true);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(message);
                        yield return GameController.StartCoroutine(move);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(message);
                        GameController.ExhaustCoroutine(move);
                        yield return null;
                    }
                }
            }

            List<Location> cardSourcesToCleanUp = new List<Location>();
            // Cleanup reads deckOwner.Revealed, the same turn taker whose deck was revealed from.
            cardSourcesToCleanUp.Add(deckOwner.Revealed);
            e = CleanupCardsAtLocations(cardSourcesToCleanUp, deck);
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

        protected bool WillBeDestroyed(Card card)
        {
            return GameController.WillBeDestroyed(card);
        }

        /// <summary>
        /// Sends to their owners' hands the cards in play that match cardCriteria. Matching is
        /// narrowed to cards with game text that are owned by a hero and are not this card.
        /// DecisionMaker makes the selection.
        /// </summary>
        protected IEnumerator ReturnCardsInPlayToOwnersHand(LinqCardCriteria cardCriteria, MoveCardDisplay display = MoveCardDisplay.None)
        {
            // The extra conditions mean a card with no owner, a non-hero card, or this card itself
            // is never moved, whatever cardCriteria allows.
            LinqCardCriteria criteria = new LinqCardCriteria(cardCriteria, (Card c) => c.IsInPlayAndHasGameText
                                                                        && c != Card
                                                                        && c.Owner != null
                                                                        && c.Owner.IsHero);
            // ToHero is reached only for cards that passed the IsHero check above, so each
            // destination is that hero's hand.
            Func<Card, Location> getDestination = (Card c) => c.Owner.ToHero().Hand;

            IEnumerator e = MoveCards(DecisionMaker, criteria, getDestination, false, SelectionType.MoveCardToHand, display: display);
            if(UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(e);
            }
            else
            {
                GameController.ExhaustCoroutine(e);
                yield return null;
            }
        }

        protected IEnumerable<Card> GetPlayableCardsInHand(HeroTurnTakerController hero, bool isPutIntoPlay = false, TurnPhase turnPhase = null)
        {
            return GameController.GetPlayableCardsInHand(hero, isPutIntoPlay, turnPhase);
        }

        /// <summary>
        /// Passing the card source lets the engine judge the draw permission as an action caused by
        /// this card.
        /// </summary>
        protected bool CanDrawCards(HeroTurnTakerController hero)
        {
            return GameController.CanPerformAction<DrawCardAction>(hero, GetCardSource());
        }

        /// <summary>
        /// Same check as CanDrawCards, but for playing cards and for any TurnTakerController.
        /// </summary>
        protected bool CanPlayCards(TurnTakerController ttc)
        {
            return GameController.CanPerformAction<PlayCardAction>(ttc, GetCardSource());
        }

        protected bool CanPlayCardsFromHand(HeroTurnTakerController hero)
        {
            // Depends only on whether any card in hand is playable; isPutIntoPlay and turnPhase
            // keep their defaults.
            return GetPlayableCardsInHand(hero).Count() > 0;
        }

        protected bool HasCardsInTrash(HeroTurnTakerController hero, Func<Card, bool> cardCriteria)
        {
            // Looks only in the given hero's own trash; true if at least one card there matches.
            return hero.TurnTaker.Trash.Cards.Any(cardCriteria);
        }

        /// <summary>
        /// Takes a list of active DestroyCardActions, and loops over it
        /// Any action where the card actually got destroyed and has a HeroTurnTakerController,
        /// Add that HeroTurnTakerController to the output.
        /// 
        /// Each HeroTurnTakerController shows up only once in the output
        /// </summary>
        protected IEnumerable<HeroTurnTakerController> GetHeroesThatDestroyedCards(IEnumerable<DestroyCardAction> list)
        {
            List<HeroTurnTakerController> output = new List<HeroTurnTakerController>();

            // A deferred query: it is re-run for each Contains call below. Actions that did not
            // destroy their card, or whose card has no HeroTurnTakerController, are dropped.
            IEnumerable<HeroTurnTakerController> hheroList =
                from result in (from dca in list
                                where DidDestroyCard(dca) && dca.CardToDestroy.HeroTurnTakerController != null
                                select dca)
                select result.CardToDestroy.HeroTurnTakerController;

            // Walking AllHeroControllers instead of hheroList removes duplicates and keeps the
            // game's hero order. For example, if actions destroyed two of hero B's cards and one
            // of hero A's, the output is A then B when A comes first in AllHeroControllers.
            foreach (var herotake in GameController.AllHeroControllers)
            {
                if (hheroList.Contains(herotake))
                {
                    output.Add(herotake);
                }
            }

            return output;
        }

        /// <summary>
        /// Takes a list of active DestroyCardActions, and loops over it
        /// Any action where CardToDestroy is not null, and where that card actually got destroyed,
        /// Add the card to the output.
        /// </summary>
        protected IEnumerable<Card> GetDestroyedCards(IEnumerable<DestroyCardAction> destroyActions)
        {
            // Only actions that both report a destroyed card and have a CardToDestroy are taken.
            // Order and duplicates are kept as in destroyActions.
            return (from DestroyCardAction d in destroyActions
                    where d.WasCardDestroyed && d.CardToDestroy != null
                    select d.CardToDestroy.Card);
        }

        /// <summary>
        /// Takes a list of active DestroyCardActions, and loops over it
        /// If a HeroTurnTakerController is NOT found in this list, that HeroTurnTakerController is added to the output
        /// </summary>
        protected IEnumerable<HeroTurnTakerController> GetHeroesThatDidNotDestroyCards(IEnumerable<DestroyCardAction> list)
        {
            // Deferred as well. GetHeroesThatDestroyedCards is rebuilt for each hero tested, and
            // list is read only when the result is enumerated.
            return from HeroTurnTakerController httc in GameController.AllHeroControllers
                   where !GetHeroesThatDestroyedCards(list).Contains(httc)
                   select httc;
        }

        /// <summary>
        /// Reveals up to numberOfCardsToReveal cards from turnTaker's deck. decisionMaker then
        /// moves that many cards from turnTaker's Revealed location to the given destinations, by
        /// default the top of the deck, in the order the player chooses. The remaining revealed
        /// cards go to cleanUpDestination, which defaults to that deck.
        /// </summary>
        protected IEnumerator RevealTheTopCardsOfDeck_MoveInAnyOrder(HeroTurnTakerController decisionMaker, TurnTaker turnTaker, int numberOfCardsToReveal, List<MoveCardDestination> moveDestination = null,
            bool isPutIntoPlay = false, bool playIfMovingToPlayArea = true, Location cleanUpDestination = null, bool showCleanupMessage = false)
        {

            //Reveal the top X cards of the deck
            List<Card> RevealedCards = new List<Card>();
            // RevealedCards is filled but not read afterwards; the selection below works from the
            // Revealed location.
            IEnumerator e = RevealCards(turnTaker.Deck, numberOfCardsToReveal, RevealedCards);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(e);
            }
            else
            {
                GameController.ExhaustCoroutine(e);
                yield return null;
            }

            //Set default moveDestination to the top of the deck if it doesn't already exist
            if (moveDestination == null)
            {
                // A null list is replaced by a new one, so the default below can be added.
                moveDestination = new List<MoveCardDestination>();
            }
            // An empty list gets the deck as its only destination. A caller's empty list is
            // changed in place.
            if (moveDestination.Count() == 0)
            {
                moveDestination.Add(new MoveCardDestination(turnTaker.Deck));
            }

            // The selection is skipped when the Revealed location is empty, for example after
            // revealing from an empty deck.
            if (turnTaker.Revealed.Cards.Count() > 0)
            {
                //Select X number of cards from those revealed and place them in any order
                e = SelectCardsFromLocationAndMoveThem(decisionMaker, turnTaker.Revealed, numberOfCardsToReveal,
                    numberOfCardsToReveal, new LinqCardCriteria(c => true), moveDestination, isPutIntoPlay,
                    playIfMovingToPlayArea, false);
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

            //Otherwise default to the top of the deck
            if (cleanUpDestination == null)
            {
                // When no cleanup destination is given, the deck is used, the same default as for
                // moveDestination.
                cleanUpDestination = turnTaker.Deck;
            }

            List<Location> source = new List<Location>();
            source.Add(turnTaker.Revealed);
            // Only cards still in Revealed are moved. sendMessage decides whether the move is
            // announced.
            e = CleanupCardsAtLocations(source, cleanUpDestination, sendMessage: showCleanupMessage);
            if(UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(e);
            }
            else
            {
                GameController.ExhaustCoroutine(e);
                yield return null;
            }
        }

        protected TurnTakerController FindEnvironment()
        {
            // Same call as FindEnvironmentTurnTakerController below.
            return GameController.FindEnvironmentTurnTakerController();
        }

        /// <summary>
        /// Returns the card this card is next to
        /// Returns null if this card is not next to a card
        /// </summary>
        /// <returns></returns>
        protected Card GetCardThisCardIsNextTo()
        {
            // This method reads CardWithoutReplacements, while GetCardThisCardIsBelow reads Card.
            if (CardWithoutReplacements.Location.IsNextToCard)
            {
                return CardWithoutReplacements.Location.OwnerCard;
            }
            return null;
        }

        /// <summary>
        /// Returns the card this card is below
        /// Returns null if this card is not below a card
        /// </summary>
        /// <returns></returns>
        protected Card GetCardThisCardIsBelow()
        {
            // IsBelowCard alone decides the result; OwnerCard is read only in that case.
            if (Card.Location.IsBelowCard)
            {
                return Card.Location.OwnerCard;
            }
            return null;
        }

        /// <summary>
        /// The player selects and destroys one target matching targetCriteria. If the destruction
        /// happened and the target's hit points from before it was destroyed were recorded,
        /// actionToPerform gets that number. In any other case failureMessage is sent at high
        /// priority.
        /// </summary>
        protected IEnumerator DestroyTargetAndPerformActionBasedOnHitPointsOfTargetBeforeItWasDestroyed(LinqCardCriteria targetCriteria, Func<int, IEnumerator> actionToPerform, string failureMessage)
        {
            List<DestroyCardAction> storedResults = new List<DestroyCardAction>();
            // Wraps the caller's criteria with an IsTarget test and keeps its description, suffix
            // and prefix settings, so the prompt reads as the caller's criteria.
            IEnumerator e = SelectAndDestroyCard(HeroTurnTakerController, new LinqCardCriteria((Card c) => c.IsTarget && targetCriteria.Criteria(c), targetCriteria.Description, targetCriteria.UseCardsSuffix, targetCriteria.UseCardsPrefix), false, storedResults);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(e);
            }
            else
            {
                GameController.ExhaustCoroutine(e);
                yield return null;
            }

            // Only the first stored result is checked, since one card is selected.
            if (DidDestroyCard(storedResults))
            {
                if (storedResults.First().HitPointsOfCardBeforeItWasDestroyed.HasValue)
                {
                    // For example, a target destroyed at 5 hit points runs actionToPerform(5).
                    e = actionToPerform(storedResults.First().HitPointsOfCardBeforeItWasDestroyed.Value);
                }
                else
                {
                    e = SendMessage(failureMessage, Priority.High);
                }
            }
            else
            {
                e = SendMessage(failureMessage, Priority.High);
            }

            // Either way the chosen enumerator is run here, so exactly one follow-up runs: the
            // action or the message.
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

        /// <summary>
        /// Registers three After triggers, all answered by MoveCardToPlayAreaResponse: the card
        /// this card is next to being flipped face down, being bulk-moved to somewhere that is not
        /// in play, or being moved out of play. Each trigger moves this card to that card's owner's
        /// play area.
        /// </summary>
        protected void AddIfTheCardThatThisCardIsNextToLeavesPlayMoveItToTheirPlayAreaTrigger(bool alsoRemoveTriggersFromThisCard)
        {
            // The equality test comes first, so the second GetCardThisCardIsNextTo call is reached
            // only when this card is next to the flipped card.
            AddTrigger<FlipCardAction>((FlipCardAction f) => f.CardToFlip.Card == GetCardThisCardIsNextTo() && GetCardThisCardIsNextTo().IsFaceDownNonCharacter,
                (FlipCardAction f) => MoveCardToPlayAreaResponse(f.CardToFlip.Card, alsoRemoveTriggersFromThisCard),
                TriggerType.MoveCard,
                TriggerTiming.After);

            // In a bulk move, the response uses the first moved card that this card is next to.
            AddTrigger<BulkMoveCardsAction>((BulkMoveCardsAction m) =>
                    m.CardsToMove.Any((Card c) => IsThisCardNextToCard(c)) && !m.Destination.IsInPlayAndNotUnderCard,
                (BulkMoveCardsAction m) => MoveCardToPlayAreaResponse(m.CardsToMove.First((Card c) => IsThisCardNextToCard(c)), alsoRemoveTriggersFromThisCard),
                TriggerType.MoveCard,
                TriggerTiming.After);

            // Because the timing is After, Location here is where the moved card ended up, so the
            // trigger fires only when it landed somewhere that is not in play, or under a card.
            AddTrigger<MoveCardAction>((MoveCardAction d) => IsThisCardNextToCard(d.CardToMove)
                                        && !d.CardToMove.Location.IsInPlayAndNotUnderCard,
                (MoveCardAction m) => MoveCardToPlayAreaResponse(m.CardToMove, alsoRemoveTriggersFromThisCard),
                TriggerType.MoveCard,
                TriggerTiming.After);
        }

        /// <summary>
        /// Moves this card, not c, to the play area of c's owner. It then removes this card's
        /// triggers when the flag is set, so they stop responding after the move.
        /// </summary>
        private IEnumerator MoveCardToPlayAreaResponse(Card c, bool alsoRemoveTriggersFromThisCard)
        {
            IEnumerator e = MoveCard(Card, c.Owner.PlayArea);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(e);
            }
            else
            {
                GameController.ExhaustCoroutine(e);
                yield return null;
            }

            if (alsoRemoveTriggersFromThisCard)
            {
                // Runs only after the move has finished in either coroutine mode.
                RemoveAllTriggersAndRemoveFromLists();
            }
        }

        protected IEnumerator FindVillainTurnTakerController(HeroTurnTakerController decisionMaker, SelectionType selectionType, List<TurnTakerController> storedResults, Func<TurnTaker, bool> additionalCriteria)
        {
            // The selected controller is written into storedResults; additionalCriteria narrows
            // which villain turn takers count.
            IEnumerator e = GameController.FindVillainTurnTakerController(decisionMaker, selectionType, storedResults, additionalCriteria, GetCardSource());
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

        protected IEnumerable<TurnTakerController> FindVillainTurnTakerControllers(bool activeOnly)
        {
            // activeOnly is forwarded as is.
            return GameController.FindVillainTurnTakerControllers(activeOnly);
        }

        protected TurnTakerController FindEnvironmentTurnTakerController()
        {
            return GameController.FindEnvironmentTurnTakerController();
        }

        protected IEnumerable<TurnTaker> FindTurnTakersWhere(Func<TurnTaker, bool> turnTakerCriteria)
        {
            return GameController.FindTurnTakersWhere(turnTakerCriteria);
        }

        protected IEnumerator SwitchCards(Card cardA, Card cardB, bool playCardIfMovingToPlayArea = false)
        {
            // playCardIfMovingToPlayArea defaults to false, so a card switched into a play area is
            // not played unless asked.
            IEnumerator e = GameController.SwitchCards(cardA, cardB, playCardIfMovingToPlayArea, GetCardSource());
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

        public void SetCardProperty(string key, bool value)
        {
            // Writes the value into the Journal keyed by this card and key; the int overload below
            // does the same for whole numbers.
            Journal.RecordCardProperties(this.Card, key, value);
        }

        public void SetCardProperty(string key, int value)
        {
            Journal.RecordCardProperties(this.Card, key, value);
        }

        protected IEnumerator AddTokensToPool(TokenPool pool, int numberOfTokens = 1)
        {
            // numberOfTokens defaults to 1; the card source is passed along with the pool.
            IEnumerator e = GameController.AddTokensToPool(pool, numberOfTokens, GetCardSource());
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

        protected IEnumerator MoveTokensFromPoolToPool(TokenPool fromPool, TokenPool toPool, int numberOfTokens)
        {
            // Forwards both pools and the count, with this card as the source.
            IEnumerator e = GameController.MoveTokensFromPoolToPool(fromPool, toPool, numberOfTokens, GetCardSource());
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

        protected IEnumerable<Card> GetCardsBelowThisCard()
        {
            // Reads Card, the same card GetCardThisCardIsBelow uses.
            return Card.BelowLocation.Cards;
        }

        /// <summary>
        /// Returns true at the first action that dealt damage and passes both optional filters; a
        /// null or empty list returns false. For example, with toSpecificTarget set to card X, an
        /// action that dealt 2 damage to Y is skipped and one that dealt damage to X returns true.
        /// </summary>
        protected bool DidDealDamage(List<DealDamageAction> list, Card toSpecificTarget = null, Card fromDamageSource = null)
        {
            if(list != null && list.Count() > 0)
            {
                foreach(DealDamageAction action in list)
                {
                    // Filters are applied only while the action is still valid, and a null filter
                    // leaves it unchanged.
                    bool actionIsValid = action.DidDealDamage;
                    if(actionIsValid && toSpecificTarget != null)
                    {
                        actionIsValid = actionIsValid && action.Target == toSpecificTarget;
                    }
                    if(actionIsValid && fromDamageSource != null)
                    {
                        // The source is compared with IsSameCard, while the target is compared
                        // with ==.
                        actionIsValid = actionIsValid && action.DamageSource.IsSameCard(fromDamageSource);
                    }

                    if(actionIsValid)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
