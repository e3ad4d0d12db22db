/*
 * These are coroutine helpers on GameController for player choices: picking a destination for a
 * card being moved, a location, a turn phase, cards, a damage type, or a hero who then discards,
 * draws or moves cards. Each helper builds a decision object and runs it through
 * MakeDecisionAction or another selection helper. Several then read the finished decision back to
 * start a follow-up action on the chosen hero. Results go back to the caller only through the
 * storedResults lists, which the caller reads after the coroutine ends. Each nested coroutine is
 * either started with StartCoroutine when UseUnityCoroutines is set, or handed to
 * ExhaustCoroutine, after which this coroutine yields a single null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller
{
    public partial class GameController
    {
        /// <summary>
        /// Works out one destination and appends it to storedResults as a MoveCardDestination; the
        /// destination is null when none could be settled. When two or more options remain, the
        /// player is asked only if every option is a location owned by a card. A choice is then
        /// turned into a destination only when all options are next-to locations or all are under
        /// locations. In every other multi-option case the destination stays null and toBottom
        /// stays false.
        /// </summary>
        public IEnumerator SelectMoveCardDestination(HeroTurnTakerController hero, Card cardToMove, IEnumerable<MoveCardDestination> possibleDestinations, List<MoveCardDestination> storedResults, bool isPutIntoPlay = false, bool showMessage = false, List<IDecision> decisionSources = null, CardSource cardSource = null)
        {
            // Copies the options into a new list so that the RemoveAll below changes only this
            // list and never the caller's sequence.
            List<MoveCardDestination> destinations = new List<MoveCardDestination>();
            destinations.AddRange(possibleDestinations);
            Location destination = null;
            bool toBottom = false;

            // Null when no destination is in play.
            Location firstInPlayDestination = destinations.Where(mcd => mcd.Location.IsInPlay).Select(d => d.Location).FirstOrDefault();
            // In-play options are dropped only when all three hold: the card is not already in
            // play with game text, at least one option is in play, and CanPlayCard (with
            // isPutIntoPlay passed through) reports anything other than CanPlay.
            if (!cardToMove.IsInPlayAndHasGameText && firstInPlayDestination != null && CanPlayCard(FindCardController(cardToMove), isPutIntoPlay) != CanPlayCardResult.CanPlay)
            {
                destinations.RemoveAll((MoveCardDestination d) => d.Location.IsInPlay);
                string text = ".";
                // Example: the options are a play area and a trash. After the in-play one is
                // removed, only the trash is left, so the message reads "<title> cannot be played,
                // so it is moved to <trash name>." With zero or several options left, the message
                // ends at the plain period.
                if (destinations.Count() == 1)
                {
                    text = ", so it is moved to " + destinations.First().Location.GetFriendlyName() + ".";
                }
                IEnumerator sendMessageSfbCoroutine = this.SendMessageAction(cardToMove.Title + " cannot be played" + text, Priority.High, cardSource, new Card[] { cardToMove }, false);
                // This pattern repeats throughout the file. Under Unity the nested coroutine is
                // started and awaited. Otherwise it is passed to ExhaustCoroutine before this
                // coroutine yields null once, so the steps still run in the same order.
                if (this.UseUnityCoroutines)
                {
                    yield return this.StartCoroutine(sendMessageSfbCoroutine);
                }
                else
                {
                    this.ExhaustCoroutine(sendMessageSfbCoroutine);
                    yield return null;
                }
            }

            // The count is taken after the filtering above, so an unplayable card can drop from
            // several options to one and take the single-destination branch.
            if (destinations.Count() > 1)
            {
                // Check to see if all the destinations are NextToCard or UnderCard locations
                if (destinations.All((MoveCardDestination d) => d.Location.OwnerCard != null))
                {
                    SelectionType sType = SelectionType.MoveCard;
                    // Both flags are computed over the same list. Since a location has one Name
                    // and there are at least two options here, at most one flag can be true. If
                    // the options mix under and next-to locations, both are false and sType stays
                    // MoveCard.
                    bool under = destinations.All((MoveCardDestination d) => d.Location.Name == LocationName.UnderCard);
                    bool nextTo = destinations.All((MoveCardDestination d) => d.Location.Name == LocationName.NextToCard);

                    if (nextTo)
                    {
                        sType = SelectionType.MoveCardNextToCard;
                    }
                    else if (under)
                    {
                        sType = SelectionType.MoveCardToUnderCard;
                    }
                    // The player picks among the owner cards, not the locations. The picked card
                    // is mapped back through its NextToLocation or UnderLocation, so any ToBottom
                    // flag on these options is not used.
                    IEnumerable<Card> cards = destinations.Select((MoveCardDestination d) => d.Location.OwnerCard);

                    // The decision is created as not optional (the first false).
                    var cardDecision = new SelectCardDecision(this, hero, sType, cards, false, false, null, null, null, null, null, false, true, cardSource);
                    // Adding the decision to decisionSources lets the caller inspect the card
                    // choice that produced the destination.
                    if (decisionSources != null)
                    {
                        decisionSources.Add(cardDecision);
                    }
                    IEnumerator selectCardE = this.MakeDecisionAction(cardDecision, true);

                    if (this.UseUnityCoroutines)
                    {
                        yield return this.StartCoroutine(selectCardE);
                    }
                    else
                    {
                        this.ExhaustCoroutine(selectCardE);
                        yield return null;
                    }
                    // An uncompleted decision leaves destination null. That null still gets stored
                    // below.
                    if (cardDecision.Completed)
                    {
                        if (nextTo)
                        {
                            destination = cardDecision.SelectedCard.NextToLocation;
                        }
                        else if (under)
                        {
                            destination = cardDecision.SelectedCard.UnderLocation;
                        }
                    }
                }
            }
            else if (destinations.Count() == 1)
            {
                // With exactly one option, no decision is made: its Location and ToBottom are
                // taken directly.
                destination = destinations.First().Location;
                toBottom = destinations.First().ToBottom;

                // This only ever turns showMessage on, and it does not do so for next-to
                // destinations. A true value passed in by the caller is kept in every branch.
                if(ShouldShowOffScreenMessage(cardToMove, destination) && !destination.IsNextToCard)
                {
                    showMessage = true;
                }
            }

            // A result is recorded even when destination is null, for example when filtering left
            // no options. With a null storedResults the outcome is lost.
            if (storedResults != null)
                storedResults.Add(new MoveCardDestination(destination, toBottom, showMessage));
            yield return null;
        }

        /// <summary>
        /// True when the destination belongs to a hero turn taker other than the active one. For
        /// hero cards it is true only when the destination is also next to or under a card.
        /// Example: a villain card going to a non-active hero's deck gives true; a hero card going
        /// to that hero's hand gives false.
        /// </summary>
        private bool ShouldShowOffScreenMessage(Card cardToMove, Location destination)
        {
            bool showMessage = destination.OwnerTurnTaker.IsHero && destination.OwnerTurnTaker != this.ActiveTurnTaker;
            if(cardToMove.IsHero)
            {
                showMessage &= destination.IsNextToCard || destination.IsUnderCard;
            }
            return showMessage;
        }

        /// <summary>
        /// Asks hero to choose among possibleDestinations and leaves the outcome on the
        /// SelectLocationDecision added to storedResults.
        /// </summary>
        public IEnumerator SelectLocation(HeroTurnTakerController hero, IEnumerable<LocationChoice> possibleDestinations, SelectionType selectionType, List<SelectLocationDecision> storedResults, bool optional = false, CardSource cardSource = null)
        {
            // Set up the SelectLocationDecision object
            var selectLocationDecision = new SelectLocationDecision(this, hero, possibleDestinations, selectionType, optional, cardSource);
            // The decision is stored before it runs, so the caller can read it even when the
            // single-choice shortcut below completes it without a prompt.
            if (storedResults != null)
            {
                storedResults.Add(selectLocationDecision);
            }

            // If there's only one location return, don't display the console-D-pad.
            if (selectLocationDecision.Choices.Count() == 1 && !selectLocationDecision.IsOptional)
            {
                // The only choice is assigned directly and FinishedSelecting is set by hand,
                // because MakeDecisionAction is never called on this path. An optional decision
                // with one choice still goes to the player, since they may decline.
                selectLocationDecision.SelectedLocation = selectLocationDecision.Choices.FirstOrDefault();
                selectLocationDecision.FinishedSelecting = true;
                yield break;
            }

            // Run the SelectLocationDecision
            IEnumerator makeDecisionCoroutine = this.MakeDecisionAction(selectLocationDecision);
            if (this.UseUnityCoroutines)
            {
                yield return this.StartCoroutine(makeDecisionCoroutine);
            }
            else
            {
                this.ExhaustCoroutine(makeDecisionCoroutine);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Mirrors SelectLocation for turn phases: store the decision, auto-pick a lone
        /// non-optional phase, otherwise run the decision.
        /// </summary>
        public IEnumerator SelectPhase(HeroTurnTakerController decisionMaker, IEnumerable<TurnPhase> possiblePhases, SelectionType selectionType,
            List<SelectTurnPhaseDecision> storedResults, bool optional = false, CardSource cardSource = null)
        {
            // Set up the SelectTurnPhaseDecision object
            var selectTurnPhaseDecision = new SelectTurnPhaseDecision(this, decisionMaker, possiblePhases, selectionType, optional, cardSource);
            if (storedResults != null)
                storedResults.Add(selectTurnPhaseDecision);

            // If there's only one turn phase to return, don't display the console-D-pad.
            if (selectTurnPhaseDecision.Choices.Count() == 1 && !selectTurnPhaseDecision.IsOptional)
            {
                // Set directly because MakeDecisionAction is skipped. Callers read SelectedPhase
                // from the stored decision in both paths.
                selectTurnPhaseDecision.SelectedPhase = selectTurnPhaseDecision.Choices.FirstOrDefault();
                selectTurnPhaseDecision.FinishedSelecting = true;
                yield break;
            }

            // Run the SelectTurnPhaseDecision
            IEnumerator makeDecisionCoroutine = this.MakeDecisionAction(selectTurnPhaseDecision);
            
            if (this.UseUnityCoroutines)
            {
                yield return this.StartCoroutine(makeDecisionCoroutine);
            }
            else
            {
                this.ExhaustCoroutine(makeDecisionCoroutine);
                yield return null;
            }
            yield break;
        }

        public IEnumerator SelectCardsAndStoreResults(HeroTurnTakerController hero, SelectionType selectionType, Func<Card, bool> criteria, int numberOfCards, List<SelectCardsDecision> storedResults, bool optional, int? requiredDecisions = null, bool eliminateOptions = false, bool allowAutoDecide = false, bool allAtOnce = false, Func<int> dynamicNumberOfCards = null, CardSource cardSource = null)
        {
            // The final hurrah of SelectCard! This function sets up a SelectCardsDecision and then hands it off to SelectCardsAndDoAction to
            // give the user their interface with which to choose cards.
            SelectCardsDecision decision = new SelectCardsDecision(this, hero, criteria, selectionType, numberOfCards, optional,
                    requiredDecisions, eliminateOptions, allowAutoDecide, allAtOnce, dynamicNumberOfCards, cardSource: cardSource);
            // The caller's list holds the same decision object that SelectCardsAndDoAction fills
            // in, so the chosen cards are read from it after this coroutine ends.
            if (storedResults != null)
                storedResults.Add(decision);

            // The per-card action is DoNothing, so the only effect is the selection recorded on
            // the decision.
            IEnumerator selectCardsAndDoActionCoroutine = this.SelectCardsAndDoAction(decision, card => this.DoNothing(), cardSource: cardSource);

            if (this.UseUnityCoroutines)
            {
                yield return this.StartCoroutine(selectCardsAndDoActionCoroutine);
            }
            else
            {
                this.ExhaustCoroutine(selectCardsAndDoActionCoroutine);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Makes one card decision over the given choices and stores it; nothing else is done with the
        /// selected card.
        /// </summary>
        public IEnumerator SelectCardAndStoreResults(HeroTurnTakerController hero, SelectionType selectionType, IEnumerable<Card> choices, List<SelectCardDecision> storedResults, bool optional, bool allowAutoDecide = false, Func<Card, bool> additionalCriteria = null, GameAction gameAction = null, IEnumerable<DealDamageAction> damageInfo = null, SelectionType? secondarySelectionType = null, int? selectionTypeOrdinal = null, bool maintainCardOrder = false, CardSource cardSource = null)
        {
            // The decision is stored and then run through SelectCardAndDoAction with a no-op
            // action, so the selected card is read from the stored SelectCardDecision.
            SelectCardDecision decision = new SelectCardDecision(this, hero, selectionType, choices, optional, allowAutoDecide, additionalCriteria, gameAction, damageInfo, null, null, maintainCardOrder, true, cardSource);
            // Secondary type and ordinal are set after construction, before the decision runs, so
            // both are in place when it is presented.
            decision.SecondarySelectionType = secondarySelectionType;
            decision.SelectionTypeOrdinal = selectionTypeOrdinal;
            if (storedResults != null)
                storedResults.Add(decision);

            IEnumerator selectCardCoroutine = this.SelectCardAndDoAction(decision, card => this.DoNothing());
            if (this.UseUnityCoroutines)
            {
                yield return this.StartCoroutine(selectCardCoroutine);
            }
            else
            {
                this.ExhaustCoroutine(selectCardCoroutine);
                yield return null;
            }
        }

        /// <summary>
        /// The same, with the choices being the cards that match cardCriteria.
        /// </summary>
        public IEnumerator SelectCardAndStoreResults(HeroTurnTakerController hero, SelectionType selectionType, LinqCardCriteria cardCriteria, List<SelectCardDecision> storedResults, bool optional, bool allowAutoDecide = false, GameAction gameAction = null, CardSource cardSource = null)
        {
            // Delegates to the overload above, with FindCardsWhere(cardCriteria) as the choices,
            // no additional criteria or damage info, and maintainCardOrder false.
            IEnumerator selectCardCoroutine = this.SelectCardAndStoreResults(hero, selectionType, this.FindCardsWhere(cardCriteria), storedResults, optional, allowAutoDecide, null, gameAction, null, null, null, false, cardSource);
            if (this.UseUnityCoroutines)
            {
                yield return this.StartCoroutine(selectCardCoroutine);
            }
            else
            {
                this.ExhaustCoroutine(selectCardCoroutine);
                yield return null;
            }
        }

        /// <summary>
        /// Runs one SelectDamageTypeDecision, adding it to storedResults first when a list is
        /// given, so the caller can read the chosen type afterwards.
        /// </summary>
        public IEnumerator SelectDamageType(HeroTurnTakerController hero, List<SelectDamageTypeDecision> storedResults = null, CardSource cardSource = null, IEnumerable<DamageType> choices = null, 
            GameAction gameAction = null, SelectionType selectionType = SelectionType.DamageType)
        {
            if (choices == null)
            {
                // Only null is replaced. An empty sequence passed by the caller is kept as it is.
                choices = GenericEnumerationExtensions.GetEnumerable<DamageType>();
            }
            var decision = new SelectDamageTypeDecision(this, hero, choices, cardSource, gameAction, selectionType);
            if (storedResults != null)
            {
                storedResults.Add(decision);
            }
            IEnumerator decideCoroutine = this.MakeDecisionAction(decision);
            if (this.UseUnityCoroutines)
            {
                yield return this.StartCoroutine(decideCoroutine);
            }
            else
            {
                this.ExhaustCoroutine(decideCoroutine);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Two steps in order: choose a hero through SelectHeroTurnTaker, then have that hero's
        /// controller select and discard one card. The same selectionType labels both the hero
        /// choice and the discard.
        /// </summary>
        public IEnumerator SelectHeroToDiscardCard(HeroTurnTakerController hero, bool optionalSelectHero = false, bool optionalDiscardCard = true, bool allowAutoDecide = false,
            LinqTurnTakerCriteria additionalHeroCriteria = null, Func<Card, bool> additionalCardCriteria = null, List<SelectTurnTakerDecision> storedResultsTurnTaker = null, List<DiscardCardAction> storedResultsDiscard = null,
            GameAction gameAction = null, SelectionType selectionType = SelectionType.DiscardCard, CardSource cardSource = null)
        {
            // A local list is needed even when the caller passes none, because the chosen hero is
            // read back from it after the selection.
            if (storedResultsTurnTaker == null)
            {
                storedResultsTurnTaker = new List<SelectTurnTakerDecision>();
            }
            if (additionalHeroCriteria == null)
            {
                // The default criteria accept every turn taker and supply the "valid heroes"
                // description used below.
                additionalHeroCriteria = new LinqTurnTakerCriteria((TurnTaker httc) => true, "valid heroes");
            }
            // Eligible heroes must be heroes, not incapacitated or out of game, and have a
            // non-empty hand, and must also pass the extra criteria. The extra criteria's
            // description is kept as the description shown.
            LinqTurnTakerCriteria heroCriteria = new LinqTurnTakerCriteria((TurnTaker httc) => httc.IsHero && !httc.ToHero().IsIncapacitatedOrOutOfGame && !httc.ToHero().Hand.IsEmpty && additionalHeroCriteria.Criteria(httc), additionalHeroCriteria.Description);

            IEnumerator selectHeroCoroutine = this.SelectHeroTurnTaker(hero, selectionType, optionalSelectHero, allowAutoDecide, storedResultsTurnTaker, heroCriteria, gameAction: gameAction, cardSource: cardSource);
            if (this.UseUnityCoroutines)
            {
                yield return this.StartCoroutine(selectHeroCoroutine);
            }
            else
            {
                this.ExhaustCoroutine(selectHeroCoroutine);
                yield return null;
            }
            // Takes the first completed decision in the list. A declined or uncompleted selection
            // gives null and skips the discard.
            TurnTaker decision = (from d in storedResultsTurnTaker where d.Completed select d.SelectedTurnTaker).FirstOrDefault();
            if (decision != null && decision.IsHero)
            {
                // The coroutine variable is reused, but it now holds the discard step for the
                // chosen hero's controller.
                selectHeroCoroutine = this.SelectAndDiscardCard(this.FindHeroTurnTakerController(decision.ToHero()), optionalDiscardCard, additionalCardCriteria, storedResultsDiscard, selectionType, cardSource: cardSource);
                if (this.UseUnityCoroutines)
                {
                    yield return this.StartCoroutine(selectHeroCoroutine);
                }
                else
                {
                    this.ExhaustCoroutine(selectHeroCoroutine);
                    yield return null;
                }
            }
            yield break;
        }
        /// <summary>
        /// Same two-step flow as SelectHeroToDiscardCard, but the chosen hero discards between
        /// minNumberOfCards and maxNumberOfCards cards, and the hero selection always uses
        /// SelectionType.DiscardCard.
        /// </summary>
        public IEnumerator SelectHeroToDiscardCards(HeroTurnTakerController hero, int minNumberOfCards, int? maxNumberOfCards, bool optionalSelectHero = false, bool optionalDiscardCard = true, bool allowAutoDecide = false,
            LinqTurnTakerCriteria additionalHeroCriteria = null, Func<Card, bool> additionalCardCriteria = null, List<SelectTurnTakerDecision> storedResultsTurnTaker = null, List<DiscardCardAction> storedResultsDiscard = null, CardSource cardSource = null)
        {
            if (storedResultsTurnTaker == null)
            {
                storedResultsTurnTaker = new List<SelectTurnTakerDecision>();
            }
            if (additionalHeroCriteria == null)
            {
                additionalHeroCriteria = new LinqTurnTakerCriteria((TurnTaker httc) => true, "valid heroes");
            }
            LinqTurnTakerCriteria heroCriteria = new LinqTurnTakerCriteria((TurnTaker httc) => httc.IsHero && !httc.ToHero().IsIncapacitatedOrOutOfGame && !httc.ToHero().Hand.IsEmpty && additionalHeroCriteria.Criteria(httc), additionalHeroCriteria.Description);

            // This count only informs the hero selection. Example: min 1 and max 3 gives 3; min 2
            // and max null gives 2.
            int numberOfCards = maxNumberOfCards ?? minNumberOfCards;
            IEnumerator selectHeroCoroutine = this.SelectHeroTurnTaker(hero, SelectionType.DiscardCard, optionalSelectHero, allowAutoDecide, storedResultsTurnTaker, heroCriteria, numberOfCards, cardSource: cardSource);
            if (this.UseUnityCoroutines)
            {
                yield return this.StartCoroutine(selectHeroCoroutine);
            }
            else
            {
                this.ExhaustCoroutine(selectHeroCoroutine);
                yield return null;
            }
            TurnTaker validTurnTaker = (from d in storedResultsTurnTaker where d.Completed select d.SelectedTurnTaker).FirstOrDefault();
            if (validTurnTaker != null && validTurnTaker.IsHero)
            {
                LinqCardCriteria cardCriteria = null;
                // The card predicate is wrapped into a LinqCardCriteria only when one was given;
                // otherwise null criteria are passed on.
                if(additionalCardCriteria != null)
                {
                    cardCriteria = new LinqCardCriteria(additionalCardCriteria);
                }

                // maxNumberOfCards goes through unchanged, null included, with minNumberOfCards as
                // the separate lower bound.
                var selectAndDiscardCardsCoroutine = this.SelectAndDiscardCards(this.FindHeroTurnTakerController(validTurnTaker.ToHero()), maxNumberOfCards, optionalDiscardCard, minNumberOfCards, storedResultsDiscard, allowAutoDecide, cardCriteria: cardCriteria, cardSource: cardSource);
                if (this.UseUnityCoroutines)
                {
                    yield return this.StartCoroutine(selectAndDiscardCardsCoroutine);
                }
                else
                {
                    this.ExhaustCoroutine(selectAndDiscardCardsCoroutine);
                    yield return null;
                }
            }
            yield break;
        }
        /// <summary>
        /// Each active hero discards from minNumberOfCardsPerHero to maxNumberOfCardsPerHero cards
        /// (any number when the maximum is null) that match cardCriteria. showCounter shows the
        /// number of cards discarded so far with each card choice.
        /// </summary>
        public IEnumerator EachPlayerDiscardsCards(int minNumberOfCardsPerHero, int? maxNumberOfCardsPerHero, List<DiscardCardAction> storedResultsDiscard = null, bool allowAutoDecideHeroes = true, int? requiredNumberOfHeroes = null, bool showCounter = false, LinqCardCriteria cardCriteria = null, CardSource cardSource = null)
        {
            // A list is always created because the counter closure below reads it while the
            // discards happen.
            if (storedResultsDiscard == null)
            {
                storedResultsDiscard = new List<DiscardCardAction>();
            }
            Func<string> counter = null;
            if (showCounter)
            {
                // The closure re-counts on every call, and only actions where a card was actually
                // discarded are counted. Example: after two heroes have each discarded 2 cards,
                // the next card choice shows "Cards discarded: 4".
                counter = () => "Cards discarded: " + storedResultsDiscard.Count((DiscardCardAction d) => d.WasCardDiscarded);
            }
            // Unlike SelectHeroToDiscardCard, heroes with empty hands are not excluded here.
            LinqTurnTakerCriteria heroCriteria = new LinqTurnTakerCriteria((TurnTaker tt) => tt.IsHero && !tt.ToHero().IsIncapacitatedOrOutOfGame, "active heroes");
            // No decision maker is given for choosing heroes. Each hero picked discards with the
            // optional flag false and auto-decide false, and all discards go into the shared
            // storedResultsDiscard that the counter reads. requiredNumberOfHeroes and
            // allowAutoDecideHeroes apply only to choosing the heroes.
            IEnumerator discardCoroutine = this.SelectTurnTakersAndDoAction(null, heroCriteria, SelectionType.DiscardCard, (TurnTaker tt) => this.SelectAndDiscardCards(this.FindHeroTurnTakerController(tt.ToHero()), maxNumberOfCardsPerHero, false, minNumberOfCardsPerHero, storedResultsDiscard, false, null, null, counter, cardCriteria, cardSource: cardSource), null, false, requiredNumberOfHeroes, null, allowAutoDecideHeroes, cardSource: cardSource);
            if (this.UseUnityCoroutines)
            {
                yield return this.StartCoroutine(discardCoroutine);
            }
            else
            {
                this.ExhaustCoroutine(discardCoroutine);
                yield return null;
            }
        }
        /// <summary>
        /// Chooses one active hero through SelectTurnTaker, then runs DiscardHand on that hero's
        /// controller.
        /// </summary>
        public IEnumerator SelectHeroToDiscardTheirHand(HeroTurnTakerController decisionMaker, bool optionalSelectHero = false, bool optionalDiscardCards = true, bool allowAutoDecide = false,
            Func<TurnTaker, bool> additionalHeroCriteria = null, List<SelectTurnTakerDecision> storedResultsTurnTaker = null, List<DiscardCardAction> storedResultsDiscard = null, CardSource cardSource = null)
        {
            if (storedResultsTurnTaker == null)
            {
                storedResultsTurnTaker = new List<SelectTurnTakerDecision>();
            }
            // No hand check is made, so a hero with an empty hand can be chosen. DiscardHand then
            // only announces the empty hand.
            Func<TurnTaker, bool> heroCriteria;
            if (additionalHeroCriteria != null)
            {
                heroCriteria = (TurnTaker tt) => tt.IsHero && !tt.ToHero().IsIncapacitatedOrOutOfGame && additionalHeroCriteria(tt);
            }
            else
            {
                heroCriteria = (TurnTaker tt) => tt.IsHero && !tt.ToHero().IsIncapacitatedOrOutOfGame;
            }

            IEnumerator selectHeroCoroutine = this.SelectTurnTaker(decisionMaker, SelectionType.DiscardHand, optionalSelectHero, allowAutoDecide,
                storedResultsTurnTaker, heroCriteria, cardSource: cardSource);
            if (this.UseUnityCoroutines)
            {
                yield return this.StartCoroutine(selectHeroCoroutine);
            }
            else
            {
                this.ExhaustCoroutine(selectHeroCoroutine);
                yield return null;
            }
            // This reads the first stored decision whether or not it completed, and relies on its
            // SelectedTurnTaker being null when nothing was chosen. A list passed in that already
            // holds entries would make First() refer to an older decision.
            if (storedResultsTurnTaker.Count() > 0 && storedResultsTurnTaker.First().SelectedTurnTaker != null
               && storedResultsTurnTaker.First().SelectedTurnTaker.IsHero)
            {
                HeroTurnTakerController selectedHero = this.FindHeroTurnTakerController(storedResultsTurnTaker.First().SelectedTurnTaker.ToHero());
                IEnumerator discardHandCoroutine = this.DiscardHand(selectedHero, optionalDiscardCards, storedResultsDiscard, cardSource);
                if (this.UseUnityCoroutines)
                {
                    yield return this.StartCoroutine(discardHandCoroutine);
                }
                else
                {
                    this.ExhaustCoroutine(discardHandCoroutine);
                    yield return null;
                }
            }
            yield break;
        }

        /// <summary>
        /// Discards the hero's whole hand, one pass at a time, recording each DiscardCardAction in
        /// storedResults.
        /// </summary>
        public IEnumerator DiscardHand(HeroTurnTakerController hero, bool optional, List<DiscardCardAction> storedResults, CardSource cardSource)
        {
            if (hero.HeroTurnTaker.Hand.Cards.Count() > 0)
            {
                // The loop repeats until the hand is empty or a pass discards nothing, re-reading
                // the count each pass, since a discard can change the hand.
                while (hero.HeroTurnTaker.Hand.Cards.Count() > 0)
                {
                    // The hand size before this pass; the check after the pass compares against
                    // it.
                    int countBefore = hero.HeroTurnTaker.Hand.Cards.Count();
                    IEnumerator discardHandCoroutine;
                    // With auto-discard, each pass discards only the top card. Example: a hand of
                    // 3 takes three passes of one card each.
                    if (this.ShouldAutoDiscardHand())
                    {
                        discardHandCoroutine = this.DiscardCard(hero, hero.HeroTurnTaker.Hand.TopCard, null, storedResults: storedResults, cardSource: cardSource);
                    }
                    else
                    {
                        // Otherwise the player is asked to discard as many cards as the hand
                        // holds, honouring optional. If an optional selection stops partway but
                        // discards at least one card, the loop asks again for what is left.
                        discardHandCoroutine = this.SelectAndDiscardCards(hero, hero.HeroTurnTaker.Hand.Cards.Count(), optional, null, storedResults, true, cardSource: cardSource);
                    }
                    if (this.UseUnityCoroutines)
                    {
                        yield return this.StartCoroutine(discardHandCoroutine);
                    }
                    else
                    {
                        this.ExhaustCoroutine(discardHandCoroutine);
                        yield return null;
                    }
                    // Stop when a pass leaves the hand no smaller, since repeating would not change it.
                    if (hero.HeroTurnTaker.Hand.Cards.Count() >= countBefore)
                    {
                        break;
                    }
                }
            }
            else
            {
                // An empty hand gets a low-priority message and a debug log entry instead of any
                // discard.
                IEnumerator message = SendMessageAction(hero.Name + " discards their empty hand.", Priority.Low, cardSource: cardSource);
                if (this.UseUnityCoroutines)
                {
                    yield return this.StartCoroutine(message);
                }
                else
                {
                    this.ExhaustCoroutine(message);
                    yield return null;
                }

                Log.Debug(hero.Name + " discards their empty hand.");
            }
            yield break;
        }

        /// <summary>
        /// numberOfCards is given only to the hero selection. The follow-up is a single DrawCard
        /// call for the chosen hero.
        /// </summary>
        public IEnumerator SelectHeroToDrawCard(HeroTurnTakerController hero, bool optionalSelectHero = false, bool optionalDrawCard = true, bool allowAutoDecideHero = false,
            List<SelectTurnTakerDecision> storedResults = null, LinqTurnTakerCriteria additionalCriteria = null, int? numberOfCards = null, CardSource cardSource = null)
        {
            if (storedResults == null)
            {
                storedResults = new List<SelectTurnTakerDecision>();
            }
            // additionalCriteria may be null and is passed through as it is.
            IEnumerator selectHeroCoroutine = this.SelectHeroTurnTaker(hero, SelectionType.DrawCard, optionalSelectHero, allowAutoDecideHero, storedResults, additionalCriteria, numberOfCards: numberOfCards, cardSource: cardSource);

            if (this.UseUnityCoroutines)
            {
                yield return this.StartCoroutine(selectHeroCoroutine);
            }
            else
            {
                this.ExhaustCoroutine(selectHeroCoroutine);
                yield return null;
            }
            TurnTaker selectedTurnTaker = (from d in storedResults where d.Completed select d.SelectedTurnTaker).FirstOrDefault();
            if (selectedTurnTaker != null && selectedTurnTaker.IsHero)
            {
                // Uses optionalDrawCard, stores no draw results, and passes true for the remaining
                // flag.
                IEnumerator drawCardE = this.DrawCard(selectedTurnTaker.ToHero(), optionalDrawCard, null, true, cardSource: cardSource);

                if (this.UseUnityCoroutines)
                {
                    yield return this.StartCoroutine(drawCardE);
                }
                else
                {
                    this.ExhaustCoroutine(drawCardE);
                    yield return null;
                }
            }
            yield break;
        }

        /// <summary>
        /// After a hero is chosen, that hero draws up to numberOfCards cards. A yes/no question
        /// comes first when the draws are optional, and stopCondition can cut the draws short.
        /// </summary>
        public IEnumerator SelectHeroToDrawCards(HeroTurnTakerController hero, int numberOfCards = 1, bool optionalSelectHero = false, bool optionalDrawCards = true, int? requiredDraws = null,
            bool allowAutoDraw = false, List<SelectTurnTakerDecision> storedResults = null, LinqTurnTakerCriteria additionalCriteria = null, Func<bool> stopCondition = null,
            List<DrawCardAction> storedDrawResults = null, CardSource cardSource = null)
        {
            if (storedResults == null)
            {
                storedResults = new List<SelectTurnTakerDecision>();
            }
            IEnumerator selectHeroCoroutine = this.SelectHeroTurnTaker(hero, SelectionType.DrawCard, optionalSelectHero, allowAutoDraw, storedResults, additionalCriteria, numberOfCards, cardSource: cardSource);
            if (this.UseUnityCoroutines)
            {
                yield return this.StartCoroutine(selectHeroCoroutine);
            }
            else
            {
                this.ExhaustCoroutine(selectHeroCoroutine);
                yield return null;
            }
            TurnTaker turnTaker = (from d in storedResults where d.Completed select d.SelectedTurnTaker).FirstOrDefault();
            if (turnTaker != null && turnTaker.IsHero)
            {
                YesNoAmountDecision yesNo = null;
                // When ShouldAutoDrawCards allows it, the draws become mandatory. This skips the
                // yes/no question, but the cards are still drawn.
                if (this.ShouldAutoDrawCards(turnTaker.ToHero(), numberOfCards))
                {
                    // Function requires a player to be chosen, but the specific player might allow us to skip sending a player decision. If this is the case,
                    // we still need to draw cards, but we don't need to ask the player any questions.
                    optionalDrawCards = false;
                }
                // The yes/no question is asked only for optional draws with no requiredDraws. With
                // requiredDraws set, optionality is decided per draw in the loop instead.
                if (optionalDrawCards && requiredDraws == null)
                {
                    yesNo = new YesNoAmountDecision(this, this.FindTurnTakerController(turnTaker).ToHero(), SelectionType.DrawCard, numberOfCards, cardSource: cardSource);
                    IEnumerator yesNoCoroutine = this.MakeDecisionAction(yesNo);
                    if (this.UseUnityCoroutines)
                    {
                        yield return this.StartCoroutine(yesNoCoroutine);
                    }
                    else
                    {
                        this.ExhaustCoroutine(yesNoCoroutine);
                        yield return null;
                    }
                }
                // DidAnswerYes is checked only when the draws are optional. It is reached with a
                // null yesNo only when requiredDraws was set and the question was skipped.
                if (!optionalDrawCards || this.DidAnswerYes(yesNo))
                {
                    for (int i = 0; i < numberOfCards; i++)
                    {
                        bool optional = false;
                        // Draws with an index at or beyond requiredDraws are optional. Example:
                        // numberOfCards 3 and requiredDraws 1 make draw 0 mandatory and draws 1
                        // and 2 optional.
                        if (requiredDraws != null && requiredDraws <= i)
                        {
                            optional = true;
                        }
                        selectHeroCoroutine = this.DrawCard(turnTaker.ToHero(), optional, storedDrawResults, allowAutoDraw, cardSource: cardSource);
                        if (this.UseUnityCoroutines)
                        {
                            yield return this.StartCoroutine(selectHeroCoroutine);
                        }
                        else
                        {
                            this.ExhaustCoroutine(selectHeroCoroutine);
                            yield return null;
                        }
                        // stopCondition is checked only after each draw, so at least one draw is
                        // attempted before it can end the loop.
                        if (stopCondition != null && stopCondition())
                        {
                            break;
                        }
                    }
                }
            }
            yield break;
        }

        /// <summary>
        /// Chooses a hero, then has that hero select a card from fromLocation(hero) that matches
        /// cardCriteria and move it to toLocation(hero) through SelectAndMoveCard.
        /// </summary>
        public IEnumerator SelectHeroToMoveCard(HeroTurnTakerController hero, Func<HeroTurnTakerController, Location> fromLocation, Func<HeroTurnTakerController, Location> toLocation,
            bool optionalSelectHero = false, bool optionalMoveCard = true, bool allowAutoDecide = false, bool toBottom = false, bool isPutIntoPlay = false, bool playIfMovingToPlayArea = true,
            LinqTurnTakerCriteria additionalCriteria = null, List<SelectTurnTakerDecision> storedResults = null, LinqCardCriteria cardCriteria = null, CardSource cardSource = null)
        {
            if (storedResults == null)
            {
                storedResults = new List<SelectTurnTakerDecision>();
            }
            IEnumerator selectHeroCoroutine = this.SelectHeroTurnTaker(hero, SelectionType.MoveCard, optionalSelectHero, allowAutoDecide, storedResults, additionalCriteria, cardSource: cardSource);
            if (this.UseUnityCoroutines)
            {
                yield return this.StartCoroutine(selectHeroCoroutine);
            }
            else
            {
                this.ExhaustCoroutine(selectHeroCoroutine);
                yield return null;
            }
            TurnTaker turnTaker = (from d in storedResults where d.Completed select d.SelectedTurnTaker).FirstOrDefault();
            if (turnTaker != null && turnTaker.IsHero)
            {
                HeroTurnTakerController chosenOne = this.FindHeroTurnTakerController(turnTaker.ToHero());
                // An empty LinqCardCriteria stands in when none is given, so the predicate below
                // can call Criteria without a null check.
                if(cardCriteria == null)
                {
                    cardCriteria = new LinqCardCriteria();
                }
                // fromLocation is called inside the predicate, once for each card tested.
                // toLocation is called once, when the coroutine is built.
                IEnumerator selectCardE = this.SelectAndMoveCard(chosenOne, (Card card) => card.Location == fromLocation(chosenOne) && cardCriteria.Criteria(card), toLocation(chosenOne), toBottom, optionalMoveCard,
                    isPutIntoPlay, playIfMovingToPlayArea, cardSource: cardSource);

                if (this.UseUnityCoroutines)
                {
                    yield return this.StartCoroutine(selectCardE);
                }
                else
                {
                    this.ExhaustCoroutine(selectCardE);
                    yield return null;
                }
            }
            yield break;
        }
    }

}
