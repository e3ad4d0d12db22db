/*
 * Helpers that let card code run engine operations as coroutines, tagged with this card as the
 * source. Most methods build an enumerator from GameController, passing GetCardSource() or an
 * explicit source, and then run it in one of two ways chosen by UseUnityCoroutines: they hand it
 * to StartCoroutine and yield the result, or they drain it at once with ExhaustCoroutine and yield
 * null a single time. Caller-supplied result lists are forwarded so the engine can fill them, and
 * the caller reads them after the coroutine completes. A few methods add their own steps:
 * ReviveCardFromTrash chains shuffle, reveal, play, return and cleanup; SearchForCards works out
 * destinations and a search origin; ShuffleDeck can ask a yes/no question first;
 * ReducePhaseActionCountIfInPhase acts only in a matching phase.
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
        /// Lowers the action count of the current phase by amount, but only when a phase is active,
        /// its Phase equals the requested one, and its turn taker passes turnTakerCriteria. If any
        /// check fails the coroutine ends without yielding anything.
        /// </summary>
        protected IEnumerator ReducePhaseActionCountIfInPhase(Func<TurnTaker, bool> turnTakerCriteria, Phase phase, int amount)
        {
            TurnPhase currentTurnPhase = GameController.ActiveTurnPhase;
            if (currentTurnPhase != null && currentTurnPhase.Phase == phase && turnTakerCriteria(currentTurnPhase.TurnTaker))
            {
                // The count is nullable. The lifted comparison null > 0 is false, so a null count
                // skips the reduction just as 0 does. For example, with a count of 2 and amount 1,
                // the reduction runs; with a count of 0 or null, nothing happens.
                int? phaseActionCount = currentTurnPhase.GetPhaseActionCount();
                if (phaseActionCount > 0)
                {
                    IEnumerator setE = ReducePhaseActionCount(GameController.ActiveTurnPhase, amount);
                    // With Unity coroutines, the nested enumerator is scheduled and this one waits
                    // on it. Otherwise the enumerator is run to completion synchronously here, and
                    // the single yield null keeps this method a valid one-step iterator. Every
                    // wrapper below repeats this split.
                    if (this.UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(setE);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(setE);
                        yield return null;
                    }
                }
            }

            yield break;
        }

        /// <summary>
        /// Reveals a fixed number of cards from the top of location, or from the bottom when
        /// fromBottom is set. The revealed cards are added to storedResults, and the reveal actions
        /// go to storedResultsAction when a list is given.
        /// </summary>
        protected IEnumerator RevealCards(Location location, int numberOfCards, List<Card> storedResults, bool fromBottom = false, RevealedCardDisplay revealedCardDisplay = RevealedCardDisplay.None, List<RevealCardsAction> storedResultsAction = null)
        {
            var revealE = GameController.RevealCards(location, numberOfCards, storedResults, fromBottom, revealedCardDisplay, storedResultsAction, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(revealE);
            }
            else
            {
                GameController.ExhaustCoroutine(revealE);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Reveals cards from location one at a time until numberOfMatches cards satisfy
        /// revealUntil or the location runs out. The resulting RevealCardsAction objects are
        /// appended to storedResults so the caller can tell matching cards from non-matching ones.
        /// </summary>
        protected IEnumerator RevealCards(Location location, Func<Card, bool> revealUntil, int numberOfMatches = 1, List<RevealCardsAction> storedResults = null, RevealedCardDisplay revealedCardDisplay = RevealedCardDisplay.None)
        {
            var revealE = GameController.RevealCards(location, revealUntil, numberOfMatches, storedResults, revealedCardDisplay, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(revealE);
            }
            else
            {
                GameController.ExhaustCoroutine(revealE);
                yield return null;
            }
            yield break;
        }

        // this function shuffles the trash, reveals cards from it until one meets the criteria and plays that card
        protected IEnumerator ReviveCardFromTrash(Func<Card, bool> revealUntil)
        {
            // Both enumerators are created before either runs. ShuffleTrash and RevealCards are
            // iterator methods, so their bodies don't execute until enumerated. The trash is
            // therefore shuffled before the reveal in both modes, because shuffleE is started or
            // exhausted first.
            var shuffleE = ShuffleTrash(TurnTaker);
            // Collects the reveal action so the matching and non-matching cards can be inspected
            // after the reveal finishes.
            var revealActions = new List<RevealCardsAction>();
            var revealE = RevealCards(TurnTaker.Trash, revealUntil, 1, revealActions);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(shuffleE);
                yield return GameController.StartCoroutine(revealE);
            }
            else
            {
                GameController.ExhaustCoroutine(shuffleE);
                GameController.ExhaustCoroutine(revealE);
                yield return null;
            }

            // Only the first action is examined. If the reveal recorded no action, the play and
            // return steps are skipped, but cleanup still runs.
            var revealAction = revealActions.FirstOrDefault();

            if (revealAction != null)
            {
                if (revealAction.FoundMatchingCards)
                {
                    // Only one match was requested, so only the first matching card is played.
                    var playE = PlayCard(revealAction.MatchingCards.First());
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
                    Log.Debug("There are no appropriate cards in the trash to bring into play.");
                }

                // Revealed cards that failed the criteria are moved back to the trash together in
                // one bulk move, rather than each being moved separately.
                if (revealAction.NonMatchingCards.Count() > 0)
                {
                    var moveE = BulkMoveCards(revealAction.NonMatchingCards, TurnTaker.Trash);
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
            }

            // Cleanup runs whether or not a card was found. It processes anything left in this
            // turn taker's Revealed location, with the deck passed as the second location
            // argument.
            var e = CleanupCardsAtLocations(new List<Location> { TurnTaker.Revealed }, TurnTaker.Deck);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(e);
            }
            else
            {
                GameController.ExhaustCoroutine(e);
                yield return null;
            }

            yield break;
        }

        /// <summary>
        /// Lets hero choose cards matching cardCriteria and destroys them. The count comes from
        /// numberOfCards or from dynamicNumberOfCards. Destroy actions go to storedResultsAction,
        /// and cancelDecisionsIfTrue is forwarded so the engine can stop further choices.
        /// </summary>
        protected IEnumerator SelectAndDestroyCards(HeroTurnTakerController hero, LinqCardCriteria cardCriteria, int? numberOfCards = null, bool optional = false, int? requiredDecisions = null, Func<int> dynamicNumberOfCards = null, List<DestroyCardAction> storedResultsAction = null, Func<bool> cancelDecisionsIfTrue = null)
        {
            var e = GameController.SelectAndDestroyCards(hero, cardCriteria, numberOfCards, optional, requiredDecisions, dynamicNumberOfCards, storedResultsAction, cancelDecisionsIfTrue, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(e);
            }
            else
            {
                GameController.ExhaustCoroutine(e);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Has hero select and discard one card. When additionalCriteria is given it narrows the
        /// choices, and the discard actions are appended to storedResults.
        /// </summary>
        protected IEnumerator SelectAndDiscardCard(HeroTurnTakerController hero, bool optional = false, Func<Card, bool> additionalCriteria = null, List<DiscardCardAction> storedResults = null, SelectionType selectionType = SelectionType.DiscardCard, IEnumerable<DealDamageAction> dealDamageInfo = null, TurnTaker responsibleTurnTaker = null)
        {
            var selectDiscardE = GameController.SelectAndDiscardCard(hero, optional, additionalCriteria, storedResults, selectionType, dealDamageInfo, responsibleTurnTaker, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(selectDiscardE);
            }
            else
            {
                GameController.ExhaustCoroutine(selectDiscardE);
                yield return null;
            }
            yield break;
        }
        

        /// <summary>
        /// Multi-card version of the discard wrapper. The engine parameter between allowAutoDecide
        /// and gameAction is not exposed here and is always passed as null. requiredDecisions and
        /// optional are forwarded so the engine can tell the mandatory part from the optional part
        /// of the count.
        /// </summary>
        protected IEnumerator SelectAndDiscardCards(HeroTurnTakerController hero, int? numberOfCardsToDiscard, bool optional = false, int? requiredDecisions = null, List<DiscardCardAction> storedResults = null, bool allowAutoDecide = false, GameAction gameAction = null, Func<string> extraInfo = null, LinqCardCriteria cardCriteria = null, SelectionType selectionType = SelectionType.DiscardCard, TurnTaker responsibleTurnTaker = null)
        {
            var selectDiscardE = GameController.SelectAndDiscardCards(hero, numberOfCardsToDiscard, optional, requiredDecisions, storedResults, allowAutoDecide, null, gameAction, extraInfo, cardCriteria, selectionType, responsibleTurnTaker, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(selectDiscardE);
            }
            else
            {
                GameController.ExhaustCoroutine(selectDiscardE);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Has hero pick up to numberOfTargets targets matching additionalCriteria, and each picked
        /// target gains amount HP.
        /// </summary>
        protected IEnumerator SelectAndGainHP(HeroTurnTakerController hero, int amount, bool optional = false, Func<Card, bool> additionalCriteria = null, int numberOfTargets = 1, int? requiredDecisions = null, bool allowAutoDecide = false)
        {
            var e = GameController.SelectAndGainHP(hero, amount, optional, additionalCriteria, numberOfTargets, requiredDecisions, allowAutoDecide, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(e);
            }
            else
            {
                GameController.ExhaustCoroutine(e);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Builds the SelectFunctionDecision itself, from hero, the choices and this card's source,
        /// and then asks the engine to resolve and perform it. associatedCards is given both to the
        /// decision and to the perform call. The decision is appended to storedResults when a list
        /// is given.
        /// </summary>
        protected IEnumerator SelectAndPerformFunction(HeroTurnTakerController hero, IEnumerable<Function> functionChoices, bool optional = false, List<SelectFunctionDecision> storedResults = null, GameAction gameAction = null, string noSelectableFunctionMessage = null, IEnumerable<Card> associatedCards = null)
        {
            var selectFunctionDecision = new SelectFunctionDecision(this.GameController, hero, functionChoices, optional, gameAction, noSelectableFunctionMessage, associatedCards, GetCardSource());
            var e = GameController.SelectAndPerformFunction(selectFunctionDecision, storedResults, associatedCards);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(e);
            }
            else
            {
                GameController.ExhaustCoroutine(e);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Has decider choose a card matching criteria and play it, or put it into play when
        /// isPutIntoPlay is set. noValidCardsMessage is forwarded for the case where nothing
        /// qualifies.
        /// </summary>
        protected IEnumerator SelectAndPlayCard(HeroTurnTakerController decider, Func<Card, bool> criteria, bool optional = false, bool isPutIntoPlay = false, string noValidCardsMessage = null)
        {
            var selectPlayE = GameController.SelectAndPlayCard(decider, criteria, optional, isPutIntoPlay, GetCardSource(), noValidCardsMessage);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(selectPlayE);
            }
            else
            {
                GameController.ExhaustCoroutine(selectPlayE);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Has hero choose and use one power. The count of 1 and the three fixed true arguments are
        /// not exposed. powerCriteria filters which powers are offered, and allowAnyHeroPower and
        /// allowReplacements are passed through unchanged.
        /// </summary>
        protected IEnumerator SelectAndUsePower(HeroTurnTakerController hero, bool optional = true, Func<Power, bool> powerCriteria = null, List<UsePowerDecision> storedResults = null, bool showMessage = false, bool allowAnyHeroPower = false, bool allowReplacements = true)
        {
            var powerE = GameController.SelectAndUsePower(hero, optional, powerCriteria, 1, true, storedResults, showMessage, allowAnyHeroPower, allowReplacements, true, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(powerE);
            }
            else
            {
                GameController.ExhaustCoroutine(powerE);
                yield return null;
            }
            yield break;
        }

        protected IEnumerator SelectCardFromLocationAndMoveIt(HeroTurnTakerController hero, Location location, LinqCardCriteria criteria, Location destination, bool isPutIntoPlay = false, bool playIfMovingToPlayArea = true, bool shuffleAfterwards = false, bool optional = false, bool toBottom = false, List<SelectCardDecision> storedResults = null, bool flipFaceDown = false, bool showOutput = false, TurnTaker responsibleTurnTaker = null, bool isDiscardIfMovingToTrash = false, bool allowAutoDecide = false, List<MoveCardAction> storedResultsMove = null)
        {
            // Turns the single destination into a one-element MoveCardDestination array, using
            // toBottom and two fixed false flags. That lets it call the engine's multi-destination
            // selection directly.
            var e = GameController.SelectCardFromLocationAndMoveIt(hero, location, criteria, new MoveCardDestination[] { new MoveCardDestination(destination, toBottom, false, false) }, isPutIntoPlay, playIfMovingToPlayArea, shuffleAfterwards, optional, storedResults, flipFaceDown, showOutput, responsibleTurnTaker, isDiscardIfMovingToTrash, allowAutoDecide, storedResultsMove, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(e);
            }
            else
            {
                GameController.ExhaustCoroutine(e);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Overload for an already built MoveCardDestination. It wraps the destination in an array,
        /// so overload resolution sends the call to the IEnumerable overload of this class. That
        /// adds a second coroutine layer, and flipFaceDown, responsibleTurnTaker and
        /// isDiscardIfMovingToTrash are fixed to false, null and false.
        /// </summary>
        protected IEnumerator SelectCardFromLocationAndMoveIt(HeroTurnTakerController hero, Location location, LinqCardCriteria criteria, MoveCardDestination destination, bool isPutIntoPlay = false, bool playIfMovingToPlayArea = true, bool shuffleAfterwards = false, bool optional = false, bool toBottom = false, List<SelectCardDecision> storedResults = null, bool showOutput = false, bool allowAutoDecide = false)
        {
            var e = SelectCardFromLocationAndMoveIt(hero, location, criteria, new MoveCardDestination[] { destination }, isPutIntoPlay, playIfMovingToPlayArea, shuffleAfterwards, optional, toBottom, storedResults, false, showOutput, null, false, allowAutoDecide: allowAutoDecide);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(e);
            }
            else
            {
                GameController.ExhaustCoroutine(e);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// General single-card form: hero picks one card from location matching criteria and a
        /// destination from possibleDestinations. Both the selection decision and the move actions
        /// are returned through the optional lists.
        /// </summary>
        protected IEnumerator SelectCardFromLocationAndMoveIt(HeroTurnTakerController hero, Location location, LinqCardCriteria criteria, IEnumerable<MoveCardDestination> possibleDestinations, bool isPutIntoPlay = false, bool playIfMovingToPlayArea = true, bool shuffleAfterwards = false, bool optional = false, bool toBottom = false, List<SelectCardDecision> storedResults = null, bool flipFaceDown = false, bool showOutput = false, TurnTaker responsibleTurnTaker = null, bool isDiscardIfMovingToTrash = false, bool allowAutoDecide = false, List<MoveCardAction> storedResultsMove = null)
        {
            var e = GameController.SelectCardFromLocationAndMoveIt(hero, location, criteria, possibleDestinations, isPutIntoPlay, playIfMovingToPlayArea, shuffleAfterwards, optional, storedResults, flipFaceDown, showOutput, responsibleTurnTaker, isDiscardIfMovingToTrash, allowAutoDecide, storedResultsMove, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(e);
            }
            else
            {
                GameController.ExhaustCoroutine(e);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Multi-card form: hero moves between minNumberOfCards and maxNumberOfCards matching cards
        /// from location. A null minimum is forwarded unchanged. autoDecideCard and allowAutoDecide
        /// are separate flags, both passed to the engine.
        /// </summary>
        protected IEnumerator SelectCardsFromLocationAndMoveThem(HeroTurnTakerController hero, Location location, int? minNumberOfCards, int maxNumberOfCards, LinqCardCriteria criteria, IEnumerable<MoveCardDestination> possibleDestinations, bool isPutIntoPlay = false, bool playIfMovingToPlayArea = true, bool shuffleAfterwards = false, bool optional = false, List<SelectCardDecision> storedResults = null, List<MoveCardAction> storedResultsMove = null, bool autoDecideCard = false, bool flipFaceDown = false, bool showOutput = false, TurnTaker responsibleTurnTaker = null, bool isDiscardIfMovingToTrash = false, bool allowAutoDecide = false)
        {
            var e = GameController.SelectCardsFromLocationAndMoveThem(hero, location, minNumberOfCards, maxNumberOfCards, criteria, possibleDestinations, isPutIntoPlay, playIfMovingToPlayArea, shuffleAfterwards, optional, storedResults, storedResultsMove, autoDecideCard, flipFaceDown, showOutput, responsibleTurnTaker, isDiscardIfMovingToTrash, allowAutoDecide, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(e);
            }
            else
            {
                GameController.ExhaustCoroutine(e);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Searches hero's deck and/or trash for cards matching cardCriteria and moves them to the
        /// chosen destinations. The origin is decided first, either by the flags or by a location
        /// decision, and then the work is delegated to SelectCardsFromLocationAndMoveThem.
        /// </summary>
        protected IEnumerator SearchForCards(HeroTurnTakerController hero, bool searchDeck, bool searchTrash, int? minNumberOfCards, int maxNumberOfCards, LinqCardCriteria cardCriteria, bool putIntoPlay = false, bool putInHand = true, bool putOnDeck = false, bool optional = false, List<SelectCardDecision> storedResults = null, bool autoDecideCard = false, bool? shuffleAfterwards = null)
        {
            // Destinations accumulate in the order play area, hand, deck, so any combination of
            // the three flags can be offered together. If none apply, the list stays empty.
            List<MoveCardDestination> possibleDestinations = new List<MoveCardDestination>();
            if (putIntoPlay)
            {
                possibleDestinations.Add(new MoveCardDestination(hero.TurnTaker.PlayArea));
            }
            if (putInHand && TurnTaker.IsHero)
            {  // Only heroes can put things in hand
                possibleDestinations.Add(new MoveCardDestination(hero.HeroTurnTaker.Hand));
            }
            if (putOnDeck && TurnTaker.IsHero)
            {  // Only heroes can put things on their deck
                possibleDestinations.Add(new MoveCardDestination(hero.TurnTaker.Deck));
            }

            // Stays null unless a single location is requested or a location decision returns one.
            // A null origin ends in the warning below.
            Location origin = null;

            // Exactly one flag set picks that location directly. Both flags set, or neither, falls
            // through to a player choice between deck and trash. For example, searchDeck=false and
            // searchTrash=false still prompts the player.
            if (searchDeck && !searchTrash)
            {
                origin = hero.TurnTaker.Deck;
            }
            else if (searchTrash && !searchDeck)
            {
                origin = hero.TurnTaker.Trash;
            }
            else
            {
                var storedLocation = new List<SelectLocationDecision>();
                var selectSearchLocationDecisionE = SelectLocation(hero, new LocationChoice[] { new LocationChoice(hero.TurnTaker.Deck), new LocationChoice(hero.TurnTaker.Trash) }, SelectionType.SearchLocation, storedLocation);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(selectSearchLocationDecisionE);
                }
                else
                {
                    GameController.ExhaustCoroutine(selectSearchLocationDecisionE);
                    yield return null;
                }
                // If the decision produced nothing, origin remains null and no search happens.
                if (storedLocation.FirstOrDefault() != null)
                {
                    origin = storedLocation.FirstOrDefault().SelectedLocation.Location;
                }
            }

            if (origin != null)
            {
                // An unspecified shuffle defaults to whether the origin is a deck. Searching the
                // deck shuffles it afterwards; searching the trash does not, unless the caller
                // passed true.
                if (shuffleAfterwards == null)
                {
                    shuffleAfterwards = origin.IsDeck;
                }

                // putIntoPlay is reused as isPutIntoPlay, playIfMovingToPlayArea is fixed to true,
                // and no move-result list is collected.
                var e = SelectCardsFromLocationAndMoveThem(hero, origin, minNumberOfCards, maxNumberOfCards, cardCriteria, possibleDestinations, putIntoPlay, true, shuffleAfterwards.GetValueOrDefault(), optional, storedResults, null, autoDecideCard);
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
                // Reached when the location decision yielded no selection.
                Log.Warning("[" + Card.Title + "]: SearchForCards was called with no origin to search from.");
            }
            yield break;
        }

        /// <summary>
        /// Has hero choose a damage type, from choices when that is given. The decision is appended
        /// to storedResults so the caller can read the chosen type.
        /// </summary>
        protected IEnumerator SelectDamageType(HeroTurnTakerController hero, List<SelectDamageTypeDecision> storedResults = null, IEnumerable<DamageType> choices = null, GameAction gameAction = null)
        {
            var selectTypeE = GameController.SelectDamageType(hero, storedResults, GetCardSource(), choices, gameAction);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(selectTypeE);
            }
            else
            {
                GameController.ExhaustCoroutine(selectTypeE);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Has hero select a hero and move a card for them. The from and to locations are computed
        /// per selected hero by the two delegates. Selecting the hero and moving the card are
        /// optional separately.
        /// </summary>
        protected IEnumerator SelectHeroToMoveCard(HeroTurnTakerController hero, Func<HeroTurnTakerController, Location> fromLocation, Func<HeroTurnTakerController, Location> toLocation, bool optionalSelectHero = false, bool optionalMoveCard = true, bool allowAutoDecide = false, bool toBottom = false, bool isPutIntoPlay = false, bool playIfMovingToPlayArea = true, LinqTurnTakerCriteria additionalCriteria = null, List<SelectTurnTakerDecision> storedResults = null)
        {
            var e = GameController.SelectHeroToMoveCard(hero, fromLocation, toLocation, optionalSelectHero, optionalMoveCard, allowAutoDecide, toBottom, isPutIntoPlay, playIfMovingToPlayArea, additionalCriteria, storedResults, null, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(e);
            }
            else
            {
                GameController.ExhaustCoroutine(e);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Like SelectHeroToMoveCard, but the source is always the selected hero's trash, and
        /// cardCriteria restricts which trash cards qualify.
        /// </summary>
        protected IEnumerator SelectHeroToMoveCardFromTrash(HeroTurnTakerController hero, Func<HeroTurnTakerController, Location> toLocation, bool optionalSelectHero = false, bool optionalMoveCard = true, bool allowAutoDecide = false, bool toBottom = false, bool isPutIntoPlay = false, bool playIfMovingToPlayArea = true, List<SelectTurnTakerDecision> storedResults = null, LinqCardCriteria cardCriteria = null)
        {
            var e = GameController.SelectHeroToMoveCardFromTrash(hero, toLocation, optionalSelectHero, optionalMoveCard, allowAutoDecide, toBottom, isPutIntoPlay, playIfMovingToPlayArea, storedResults, cardCriteria, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(e);
            }
            else
            {
                GameController.ExhaustCoroutine(e);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Has hero choose where cardToMove goes among possibleDestinations, and then moves it
        /// there. The two engine parameters after playIfMovingToPlayArea are not exposed and are
        /// passed as null.
        /// </summary>
        protected IEnumerator SelectLocationAndMoveCard(HeroTurnTakerController hero, Card cardToMove, IEnumerable<MoveCardDestination> possibleDestinations, bool isPutIntoPlay = false, bool playIfMovingToPlayArea = true, List<MoveCardAction> storedResults = null, bool flipFaceDown = false, bool showOutput = false, TurnTaker responsibleTurnTaker = null, bool isDiscardIfMovingToTrash = false)
        {
            var e = GameController.SelectLocationAndMoveCard(hero, cardToMove, possibleDestinations, isPutIntoPlay, playIfMovingToPlayArea, null, null, storedResults, flipFaceDown, showOutput, responsibleTurnTaker, isDiscardIfMovingToTrash, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(e);
            }
            else
            {
                GameController.ExhaustCoroutine(e);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Public, unlike the other selection wrappers. It only records the chosen destination in
        /// storedResults and does not move the card. decisionSources is forwarded so the engine can
        /// link this decision to others.
        /// </summary>
        public IEnumerator SelectMoveCardDestination(HeroTurnTakerController hero, Card cardToMove, IEnumerable<MoveCardDestination> possibleDestinations, List<MoveCardDestination> storedResults, bool isPutIntoPlay = false, bool showMessage = false, List<IDecision> decisionSources = null)
        {
            var e = GameController.SelectMoveCardDestination(hero, cardToMove, possibleDestinations, storedResults, isPutIntoPlay, showMessage, decisionSources, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(e);
            }
            else
            {
                GameController.ExhaustCoroutine(e);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Sets card's HP to amount directly through the engine, with this card as the source.
        /// </summary>
        protected IEnumerator SetHP(Card card, int amount)
        {
            var setHPE = GameController.SetHP(card, amount, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(setHPE);
            }
            else
            {
                GameController.ExhaustCoroutine(setHPE);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Sets HP on cards matching criteria, with each card's new value computed by
        /// hpAmountToRestore. The remaining engine options are fixed to null or false.
        /// </summary>
        protected IEnumerator SetHP(HeroTurnTakerController hero, Func<Card, bool> criteria, Func<Card, int> hpAmountToRestore)
        {

            var setHPE = GameController.SetHP(hero, criteria, hpAmountToRestore, null, false, null, null, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(setHPE);
            }
            else
            {
                GameController.ExhaustCoroutine(setHPE);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Makes turnPhase's action count depend on how many cards match the given criteria; the
        /// engine does the counting.
        /// </summary>
        protected IEnumerator SetPhaseActionCountBasedOnNumberOfMatchingCards(TurnPhase turnPhase, CardCriteria amount)
        {
            var setE = GameController.SetPhaseActionCountBasedOnNumberOfMatchingCards(turnPhase, amount, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(setE);
            }
            else
            {
                GameController.ExhaustCoroutine(setE);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Clears the action count of the phase being entered (ToPhase, not FromPhase) by setting
        /// it to null.
        /// </summary>
        protected IEnumerator SetPhaseActionCountBaseToNull(PhaseChangeAction phaseChange)
        {
            var setCountE = GameController.SetPhaseActionCount(phaseChange.ToPhase, null, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(setCountE);
            }
            else
            {
                GameController.ExhaustCoroutine(setCountE);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Shuffles tt's deck. When optional is set, decisionMaker is asked first, and the deck is
        /// shuffled only after a yes answer.
        /// </summary>
        protected IEnumerator ShuffleDeck(HeroTurnTakerController decisionMaker, TurnTaker tt, bool optional = false)
        {
            // A non-optional call shuffles without asking. The optional branch resets this to
            // false and sets it back only after a yes.
            bool proceed = true;
            if (optional)
            {
                proceed = false;
                List<YesNoDecision> storedResults = new List<YesNoDecision>();
                SelectionType type = SelectionType.ShuffleDeck;
                // The prompt type depends on whose deck it is: villain, environment, or any other
                // turn taker, which gets ShuffleTargetDeck.
                if (tt.IsVillain)
                {
                    type = SelectionType.ShuffleVillainDeck;
                }
                else if (tt.IsEnvironment)
                {
                    type = SelectionType.ShuffleEnvironmentDeck;
                }
                else
                {
                    type = SelectionType.ShuffleTargetDeck;
                }
                var e = MakeYesNoDecision(decisionMaker, type, storedResults: storedResults);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(e);
                }
                else
                {
                    GameController.ExhaustCoroutine(e);
                    yield return null;
                }
                // A no answer, or no recorded answer, leaves proceed false, so the deck is not
                // shuffled.
                if (DidPlayerAnswerYes(storedResults))
                {
                    proceed = true;
                }
            }
            if (proceed)
            {
                // Goes through ShuffleLocation, so the shuffle is attributed to this card like the
                // other shuffles here.
                var shuffleAction = ShuffleLocation(tt.Deck);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(shuffleAction);
                }
                else
                {
                    GameController.ExhaustCoroutine(shuffleAction);
                    yield return null;
                }
            }
            yield break;
        }

        protected IEnumerator ShuffleTrashIntoDeck(TurnTaker tt)
        {
            // Looks up the controller for tt before asking the engine to shuffle its trash into
            // its deck. The false argument is fixed and not exposed.
            var e = GameController.ShuffleTrashIntoDeck(GameController.FindTurnTakerController(tt), false, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(e);
            }
            else
            {
                GameController.ExhaustCoroutine(e);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Shared by ShuffleDeck and ShuffleTrash, and used directly by card code for any location.
        /// </summary>
        protected IEnumerator ShuffleLocation(Location location)
        {
            var shuffleAction = GameController.ShuffleCards(location, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(shuffleAction);
            }
            else
            {
                GameController.ExhaustCoroutine(shuffleAction);
                yield return null;
            }
            yield break;
        }

        protected IEnumerator ShuffleTrash(TurnTaker tt)
        {
            // Wraps ShuffleLocation, so in Unity mode two coroutine layers are nested before the
            // engine shuffle runs.
            var shuffleAction = ShuffleLocation(tt.Trash);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(shuffleAction);
            }
            else
            {
                GameController.ExhaustCoroutine(shuffleAction);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Unlike the other wrappers, it takes the card source from the caller instead of calling
        /// GetCardSource().
        /// </summary>
        protected IEnumerator SkipToNextTurn(CardSource cardSource)
        {
            var skipE = GameController.SkipToNextTurn(cardSource);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(skipE);
            }
            else
            {
                GameController.ExhaustCoroutine(skipE);
                yield return null;
            }
            yield break;
        }

        #region Private cancellation functions
        /// <summary>
        /// Sets CanPerformAction on the phase being left and logs the permission. The single yield
        /// null lets it run as a coroutine even though it makes no engine call.
        /// </summary>
        private IEnumerator AllowPhaseActionResponse(PhaseChangeAction phaseChange)
        {
            Log.Debug(this.Card.Title + " permits phase action of phase " + phaseChange.FromPhase.Phase + ".");
            phaseChange.FromPhase.CanPerformAction = true;
            yield return null;
            yield break;
        }
        #endregion
    }
}
