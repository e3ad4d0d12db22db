/*
 * Provides CardController helpers that run engine coroutines for discarding from the top of a
 * deck, returning cards to hand or deck, destroying cards and then acting on the count, and
 * dealing multiple instances of damage. Each coroutine helper drives its inner coroutine the same
 * way: with Unity coroutines it yields GameController.StartCoroutine, otherwise it runs the
 * coroutine to completion with ExhaustCoroutine and yields null. The damage helpers treat the
 * first DealDamageAction in a list as the damage used to pick a target, and the remaining entries
 * as follow-up damage to that same target. Each pass through the loop re-checks whether dealing
 * can go on, using flip state, play state and a snapshot of play indexes. While the loop runs, the
 * card is registered in GameController.MultipleInstancesOfDamageOutput.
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
        /// Moves numberOfCards from the deck to the trash, refilling the deck from the trash when
        /// it runs short. Example: the deck holds 3 and 5 are asked for. The message says 3, the
        /// first MoveCards records 3 moves, so 2 remain; the trash is shuffled into the deck, a
        /// second message says 2, and 2 more cards are moved.
        /// </summary>
        protected IEnumerator DiscardCardsFromTopOfDeck(TurnTakerController ttc, int numberOfCards, bool toBottom = false, List<MoveCardAction> storedResults = null, bool showMessage = false, TurnTaker responsibleTurnTaker = null)
        {
            var numberOfCardsInDeck = ttc.GetCardsAtLocation(ttc.TurnTaker.Deck).Count();
            // Caps the first message's count at the deck size, so it never announces more cards
            // than the deck can supply.
            var remainingNumber = Math.Min(numberOfCards, numberOfCardsInDeck);
            if (showMessage) {
                var e = ShowDiscardFromTopOfDeckMessage(GetCardSource(), ttc, remainingNumber);
                if (UseUnityCoroutines) {
                    yield return GameController.StartCoroutine(e);
                }
                else {
                    GameController.ExhaustCoroutine(e);
                    yield return null;
                }
            }

            // With enough cards, one MoveCards call covers the whole request and no reshuffle is
            // needed.
            if (numberOfCardsInDeck >= numberOfCards)
            {
                var moveCardsE = MoveCards(ttc.TurnTaker.Deck, ttc.TurnTaker.Trash, numberOfCards, toBottom, false, true, storedResults, responsibleTurnTaker);
                if (UseUnityCoroutines) {
                    yield return GameController.StartCoroutine(moveCardsE);
                }
                else {
                    GameController.ExhaustCoroutine(moveCardsE);
                    yield return null;
                }
            }
            else
            {
                // A list is needed here even when the caller passed none, because the count of
                // moves it records decides whether a reshuffle follows.
                if (storedResults == null)
                {
                    storedResults = new List<MoveCardAction>();
                }
                // The full numberOfCards is requested even though the deck is short; the moves
                // actually made are read back from storedResults.
                var moveCardsE = MoveCards(ttc.TurnTaker.Deck, ttc.TurnTaker.Trash, numberOfCards, toBottom, false, true, storedResults, responsibleTurnTaker);
                if (UseUnityCoroutines) {
                    yield return GameController.StartCoroutine(moveCardsE);
                }
                else {
                    GameController.ExhaustCoroutine(moveCardsE);
                    yield return null;
                }

                var numberOfCardsCurrentlyMoved = storedResults.Count();
                // Example: 5 requested with 3 recorded gives 2 left to discard after the
                // reshuffle.
                var remainingNumberAgain = numberOfCards - numberOfCardsCurrentlyMoved;
                if (remainingNumberAgain > 0) {
                    // Refills the deck from the trash so the rest of the discards can be taken
                    // from it.
                    var shuffleDeckE = ShuffleTrashIntoDeck(ttc.TurnTaker);
                    if (UseUnityCoroutines) {
                        yield return GameController.StartCoroutine(shuffleDeckE);
                    }
                    else {
                        GameController.ExhaustCoroutine(shuffleDeckE);
                        yield return null;
                    }

                    if (showMessage)
                    {
                        var e = ShowDiscardFromTopOfDeckMessage(GetCardSource(), ttc, remainingNumberAgain);
                        if (UseUnityCoroutines) {
                            yield return GameController.StartCoroutine(e);
                        }
                        else {
                            GameController.ExhaustCoroutine(e);
                            yield return null;
                        }
                    }

                    // The same storedResults list is passed again, so the caller sees the moves
                    // from both calls together.
                    moveCardsE = MoveCards(ttc.TurnTaker.Deck, ttc.TurnTaker.Trash, remainingNumberAgain, toBottom, false, true, storedResults, responsibleTurnTaker, false, false);
                    if (UseUnityCoroutines) {
                        yield return GameController.StartCoroutine(moveCardsE);
                    }
                    else {
                        GameController.ExhaustCoroutine(moveCardsE);
                        yield return null;
                    }
                }
            }
        }

        /// <summary>
        /// Sends nothing when the deck is empty. For a single card it names the deck's current top
        /// card, which works only because callers show the message before the move.
        /// </summary>
        private IEnumerator ShowDiscardFromTopOfDeckMessage(CardSource cardSource, TurnTakerController ttc, int numberOfCards)
        {
            if (ttc.TurnTaker.Deck.Cards.Count() > 0)
            {
                IEnumerator e;
                if (numberOfCards == 1)
                {
                    e = SendMessage(cardSource.Card.Title + " discards " + ttc.TurnTaker.Deck.TopCard.Title + " from the top of " + ttc.TurnTaker.Deck.GetFriendlyName() + ".");
                }
                else
                {
                    e = SendMessage(cardSource.Card.Title + " discards " + numberOfCards + " cards from the top of " + ttc.TurnTaker.Deck.GetFriendlyName() + ".");
                }
                if (UseUnityCoroutines) {
                    yield return GameController.StartCoroutine(e);
                }
                else {
                    GameController.ExhaustCoroutine(e);
                    yield return null;
                }
            }
        }

        #region Card Movement Utility Methods

        protected IEnumerator SelectAndReturnCardsToPlayersHands(HeroTurnTakerController hero, int? numberOfCards, LinqCardCriteria cardCriteria, bool optional = false, int? requiredDecisions = null, List<MoveCardAction> storedResults = null, Func<int> dynamicNumberOfCards = null)
        {
            // Passes toHand true and toDeck false, so the selected cards go to their owners'
            // hands.
            var e = GameController.SelectAndReturnCards(hero, numberOfCards, cardCriteria, toHand: true, toDeck: false, optional: optional, requiredDecisions: requiredDecisions, storedResults: storedResults, dynamicNumberOfCards: dynamicNumberOfCards, cardSource: GetCardSource());
            if (UseUnityCoroutines) {
                yield return GameController.StartCoroutine(e);
            }
            else {
                GameController.ExhaustCoroutine(e);
                yield return null;
            }
        }

        protected IEnumerator SelectAndReturnCardsToTopOfDeck(HeroTurnTakerController hero, int? numberOfCards, LinqCardCriteria cardCriteria, bool optional = false, int? requiredDecisions = null, List<MoveCardAction> storedResults = null, Func<int> dynamicNumberOfCards = null)
        {
            // The positional false and true fill the toHand and toDeck parameters, so the selected
            // cards go back onto a deck rather than into hand.
            var e = GameController.SelectAndReturnCards(hero, numberOfCards, cardCriteria,false,true, optional: optional, requiredDecisions: requiredDecisions, storedResults: storedResults, dynamicNumberOfCards: dynamicNumberOfCards, cardSource: GetCardSource());
            if (UseUnityCoroutines) {
                yield return GameController.StartCoroutine(e);
            }
            else {
                GameController.ExhaustCoroutine(e);
                yield return null;
            }
        }

        /// <summary>
        /// This coroutine makes them destroy x cards, then does an action based on how many cards were destroyed.
        /// Example: Destroy 2 non-ongoing cards. Then, did you destroy at least 1 card? if so, discard all cards from the villain's deck.
        /// </summary>
        protected IEnumerator DestroyCardsAndDoActionBasedOnNumberOfCardsDestroyed(HeroTurnTakerController decisionMaker, LinqCardCriteria destroyCriteria, Func<int, IEnumerator> action, bool showOutput = true, List<DestroyCardAction> storedResults = null)
        {
            // Clears a caller's list so the count passed to the action reflects only this call's
            // destructions. A new list is made when none is given, because the count is still
            // needed.
            if (storedResults != null)
            {
                storedResults.Clear();
            }
            else
            {
                storedResults = new List<DestroyCardAction>();
            }
            // The false argument leaves the destruction mandatory, and the results go into
            // storedResults so they can be counted.
            var e = DestroyCards(decisionMaker, destroyCriteria, false, storedResults, showOutput);
            if (UseUnityCoroutines) {
                yield return GameController.StartCoroutine(e);
            }
            else {
                GameController.ExhaustCoroutine(e);
                yield return null;
            }

            // Counts only the entries where the card was actually destroyed. Example: two
            // destruction attempts with one prevented calls the action with 1.
            e = action(storedResults.Where(d => d.WasCardDestroyed).Count());
            if (UseUnityCoroutines) {
                yield return GameController.StartCoroutine(e);
            }
            else {
                GameController.ExhaustCoroutine(e);
                yield return null;
            }
        }

        #endregion Card Movement Utility Methods

        #region Damage Utility Methods

        /// <summary>
        /// Handles "[choose X targets] deal this target [one target] [multiple instances of damage]."
        /// </summary>
        protected IEnumerator DealMultipleInstancesOfDamage(List<DealDamageAction> damageInfo, Func<Model.Card, bool> targetCriteria, TargetInfo exceptFor = null, int? numberOfTargets = null, List<DealDamageAction> storedResults = null)
        {
            // numberOfTargets becomes the maximum only; with no minimum, every pass after the
            // first stays mandatory and required.
            var e = SelectTargetsAndDealMultipleInstancesOfDamage(damageInfo, targetCriteria, exceptFor, maxNumberOfTargets: numberOfTargets, storedResultsAction: storedResults);
            if (UseUnityCoroutines) {
                yield return GameController.StartCoroutine(e);
            }
            else {
                GameController.ExhaustCoroutine(e);
                yield return null;
            }
        }

        /// <summary>
        /// Handles "select x targets, deal this target [number of targets] [multiple instances of damage]."
        /// You can input a target with the target info. It will exclude the target from being dealt damage.
        /// </summary>
        protected IEnumerator SelectTargetsAndDealMultipleInstancesOfDamage(List<DealDamageAction> damageInfo, Func<Model.Card, bool> targetCriteria = null, TargetInfo exceptFor = null, int? minNumberOfTargets = null, int? maxNumberOfTargets = null, bool evenIfCannotDealDamage = false, List<DealDamageAction> storedResultsAction = null)
        {
            // Holds one decision per pass. These decisions exclude targets already chosen, supply
            // the target for follow-up damage, and end the loop when a pass selects no card.
            var storedResults = new List<SelectCardDecision>();
            var autoDecide = false;
            // The first entry drives target selection, and the entries after it are dealt as
            // follow-ups. An empty list leaves this null, so the whole dealing block is skipped.
            var initialDamage = damageInfo.FirstOrDefault();

            // The base rule admits only in-play cards that have game text and are targets. Caller
            // criteria, when given, narrow this further.
            Func<Model.Card, bool> fullCriteria = (Model.Card c) => c.IsInPlayAndHasGameText && c.IsTarget;

            if (targetCriteria != null)
            {
                fullCriteria = (Model.Card c) => c.IsInPlayAndHasGameText && c.IsTarget && targetCriteria(c);
            }

            // Exclusions are worked out only for a card damage source.
            if (damageInfo.FirstOrDefault() != null && damageInfo.FirstOrDefault().DamageSource.IsCard)
            {
                if (exceptFor != null)
                {
                    var exceptions = new List<Model.Card>();
                    // A probe DealDamageAction that copies the first entry's source, amount, type
                    // and irreducibility, with output hidden, is handed to exceptFor so that it
                    // can fill exceptions.
                    var e = exceptFor.GetTargets(GameController, exceptions, new DealDamageAction(GetCardSource(), damageInfo.FirstOrDefault().DamageSource, null, damageInfo.FirstOrDefault().Amount, damageInfo.FirstOrDefault().DamageType, isIrreducible: damageInfo.FirstOrDefault().IsIrreducible) { ShowOutput = false }, evenIfCannotDealDamage, SelectionType.CharacterCard, GetCardSource());

                    if (UseUnityCoroutines) {
                        yield return GameController.StartCoroutine(e);
                    }
                    else {
                        GameController.ExhaustCoroutine(e);
                        yield return null;
                    }

                    // Rebuilds the criteria so the excluded cards can never be chosen, while still
                    // applying the caller's criteria.
                    fullCriteria = (Model.Card c) => c.IsInPlayAndHasGameText && c.IsTarget && (targetCriteria == null || targetCriteria(c)) && !exceptions.Contains(c);
                }
            }
            
            //This is done to catch activations like Nightmare Child naturally losing it's ability on flipside.
            var flipped = false;
            if (initialDamage != null && initialDamage.DamageSource != null && initialDamage.DamageSource.IsCard)
            {
                // Snapshots the source card's flip state. The loop stops, and follow-ups are
                // withheld, once the current state differs from this snapshot.
                flipped = initialDamage.DamageSource.Card.IsFlipped;
            }

            var isInPlay = true;
            if (initialDamage != null && initialDamage.DamageSource != null && initialDamage.DamageSource.IsCard)
            {
                // Snapshots whether the source card is in play. The loop condition stops further
                // passes if this changes.
                isInPlay = initialDamage.DamageSource.Card.IsInPlay;
            }

            if (initialDamage != null)
            {
                int? sequenceIndex = 1;

                //Set up max numbers.
                var realMax = FindCardsWhere(fullCriteria).Count();
                // realMax defaults to the number of matching targets now in play and is replaced
                // by maxNumberOfTargets when one is given. It is only recorded in
                // MultipleInstancesOfDamageOutput.
                if (maxNumberOfTargets != null)
                {
                    realMax = maxNumberOfTargets.Value;
                }
                // Keyed by this controller's Card and removed after the loop, so it marks the card
                // as running multiple instances only while dealing goes on.
                GameController.MultipleInstancesOfDamageOutput.Add(Card, realMax);

                var skipped = false;
                // Each pass picks one target, and i counts the passes taken so far. The
                // continuation check is re-evaluated before every pass.
                for (int i = 0; ShouldContinueDealingMultipleInstancesOfDamage(initialDamage, fullCriteria, storedResults, i, maxNumberOfTargets, flipped, skipped, isInPlay); i++)
                {
                    List<DealDamageAction> followUp = null;
                    // Follow-up damage is every entry after the first, rebuilt on each pass. With
                    // a single entry it stays null.
                    if (damageInfo.Count() > 1) {
                        followUp = new List<DealDamageAction>();
                        for (int j = 1; j < damageInfo.Count(); j++) {
                            followUp.Add(damageInfo.ElementAt(j));
                        }
                    }

                    var additionalAssociatedCardSources = new List<CardSource>();
                    // When the initial damage's card source belongs to this controller, its
                    // associated card sources not already attached are added for the selection and
                    // removed right after it.
                    if (initialDamage.CardSource.CardController == this)
                    {
                        additionalAssociatedCardSources = initialDamage.CardSource.AssociatedCardSources.Where((CardSource cs) => !AssociatedCardSources.Contains(cs)).ToList();
                    }
                    AddAssociatedCardSources(additionalAssociatedCardSources);

                    var required = true;
                    var optional = false;
                    var targets = FindCardsWhere(c => fullCriteria(c));
                    // Drops cards already chosen. A past decision blocks a card when either play
                    // index is missing or both match, so a card that re-entered play with a new
                    // play index can be chosen again.
                    targets = targets.Where((Model.Card c) => !storedResults.Any((SelectCardDecision d) => d.SelectedCard == c && ((d.PlayIndexOfSelectedCard == null || c.PlayIndex == null) ? true : (d.PlayIndexOfSelectedCard.Value == c.PlayIndex.Value))));

                    // The selection stops being required once a minimum is set and at least that
                    // many unchosen targets remain.
                    if (minNumberOfTargets != null && minNumberOfTargets.Value <= targets.Count())
                    {
                        required = false;
                    }

                    // Passes at or beyond the minimum become optional. Example: with a minimum of
                    // 2, passes 0 and 1 are mandatory, and pass 2 onward may be declined.
                    if (minNumberOfTargets != null && minNumberOfTargets.Value <= i)
                    {
                        optional = true;
                    }

                    IEnumerator e = null;
                    if (initialDamage.DamageSource.IsCard)
                    {
                        // A card source picks the target and deals the initial damage in one step.
                        // Follow-ups and the sequence index are passed along with that selection.
                        e = SelectTargetAndDealDamage(initialDamage.DamageSource.Card, initialDamage.Amount, initialDamage.DamageType, optional, initialDamage.IsIrreducible, (Model.Card c) => targets.Contains(c), storedResults, storedResultsAction, required, autoDecide, followUp, sequenceIndex: sequenceIndex);
                    }
                    else if(initialDamage.DamageSource.IsTurnTaker)
                    {
                        // An optional pass allows zero selections, and a mandatory one needs at
                        // least one.
                        var minimum = optional ? 0 : 1;
                        e = GameController.SelectTargetsAndDealDamage(DecisionMaker, initialDamage.DamageSource, initialDamage.Amount, initialDamage.DamageType, 1, optional, minimum, initialDamage.IsIrreducible, required, autoDecide, (Model.Card c) => targets.Contains(c), storedResults, followUpDamageInformation: followUp, overrideSequenceIndex: sequenceIndex, cardSource: GetCardSource());
					}

                    // e stays null when the source is neither a card nor a turn taker, and then
                    // nothing is dealt this pass.
                    if (e != null)
                    {
                        if(UseUnityCoroutines) {
                            yield return GameController.StartCoroutine(e);
                        }
                        else {
                            GameController.ExhaustCoroutine(e);
                            yield return null;
                        }
                    }

                    RemoveAssociatedCardSources(additionalAssociatedCardSources);

                    //Check to see if damage was dealt.
                    if (storedResults.LastOrDefault() != null)
                    {
                        if (storedResults.LastOrDefault().SelectedCard != null)
                        {
                            // The play index recorded when the target was selected; follow-ups hit
                            // the target only while it is still the same instance in play.
                            var playIndexWhenInitiated = storedResults.LastOrDefault().PlayIndexOfSelectedCard;
                            foreach (var fd in followUp ?? Enumerable.Empty<DealDamageAction>())
                            {
                                // Re-checked before every follow-up, so an earlier follow-up that
                                // removes the target or stops the source withholds the rest.
                                if (ShouldDealFollowUpDamage(initialDamage, storedResults.LastOrDefault(), playIndexWhenInitiated, flipped))
                                {
                                    Model.Card targetCard = storedResults.LastOrDefault().SelectedCard;
                                    // Each follow-up runs with its own associated card sources,
                                    // and these are cleared once it has been dealt.
                                    ReplaceAssociatedCardSources(fd.CardSource.AssociatedCardSources);
                                    e = null;
                                    if (fd.DamageSource.IsCard)
                                    {
                                        e = DealDamage(fd.DamageSource.Card, targetCard, fd.Amount, fd.DamageType, isIrreducible: fd.IsIrreducible);
                                    }
                                    else if (fd.DamageSource.IsTurnTaker)
                                    {
                                        e = GameController.DealDamage(fd.DamageSource, targetCard, fd.Amount, fd.DamageType, isIrreducible: fd.IsIrreducible);
                                    }
                                    if(UseUnityCoroutines) {
                                        yield return GameController.StartCoroutine(e);
                                    }
                                    else {
                                        GameController.ExhaustCoroutine(e);
                                        yield return null;
                                    }
                                    ClearAssociatedCardSources();
                                }
                                // Once any decision is auto-decided, all later passes are
                                // auto-decided too.
                                if (storedResults.LastOrDefault().AutoDecided)
                                {
                                    autoDecide = true;
                                }
                            }
                        }
                        else
                        {
                            skipped = true;
                        }
                    }

                    // Numbers the passes 1, 2, 3 and so on.
                    sequenceIndex = sequenceIndex != null ? sequenceIndex + 1 : null;

                    followUp = null;
                    e = null;
                }
                GameController.MultipleInstancesOfDamageOutput.Remove(Card);

                //Check to see if this is because the character was incapacitated.
                if (initialDamage.DamageSource.IsCard)
                {
                    // After the loop, a non-null preventer means the source card is now blocked
                    // from dealing damage. That preventer is announced at high priority.
                    var preventer = GameController.CanDealDamage(initialDamage.DamageSource.Card, true, GetCardSource());

                    if (preventer != null)
                    {
                        //Announce this situation.
                        var message = string.Format("{0} prevented {1} from dealing damage.", preventer.Card.Title, initialDamage.DamageSource.Card.Title);
                        var e = GameController.SendMessageAction(message, Priority.High, GetCardSource(), new Model.Card[] { preventer.Card });
                        if (UseUnityCoroutines) {
                            yield return GameController.StartCoroutine(e);
                        }
                        else {
                            GameController.ExhaustCoroutine(e);
                            yield return null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when the selected target is still in play with game text, the game is
        /// not over, the source card can still deal damage, and the initial damage's controller is
        /// not inhibited. Play indexes must also match where both are known, and the source card's
        /// flip state must equal the snapshot.
        /// </summary>
        private bool ShouldDealFollowUpDamage(DealDamageAction initialDamage, SelectCardDecision mostRecent, int? playIndexWhenInitiated, bool? flipped)
        {
			var castingSourceStillCanDealDamage = true;
			if(initialDamage.DamageSource.IsCard) {
                castingSourceStillCanDealDamage = GameController.CanDealDamage(initialDamage.DamageSource.Card, true, GetCardSource()) == null;
            }
            var shouldDealFollowUpDamage = mostRecent != null && mostRecent.SelectedCard != null && mostRecent.SelectedCard.IsInPlayAndHasGameText && !GameController.IsGameOver && castingSourceStillCanDealDamage && !GameController.IsInhibited(initialDamage.CardSource.CardController);

            //If their play indexes were set try and compare.
            if (shouldDealFollowUpDamage)
            {
                if (mostRecent.SelectedCard.PlayIndex != null && playIndexWhenInitiated != null)
                {
                    // Example: a target chosen at play index 7 that left play and returned as 9
                    // gets no more follow-up damage.
                    shouldDealFollowUpDamage &= mostRecent.SelectedCard.PlayIndex.Value == playIndexWhenInitiated.Value;
                }
            }

            //If you flip back to your original side, you shouldn't do any more damage where your flip mattered.
            if (shouldDealFollowUpDamage && flipped != null && initialDamage.DamageSource.IsCard)
            {
                // Compares against the flip state snapshot taken before the loop, not against the
                // state at selection time.
                shouldDealFollowUpDamage &= flipped.Value == initialDamage.DamageSource.Card.IsFlipped;
            }

            return shouldDealFollowUpDamage;
        }

        /// <summary>
        /// Deals multiple instances of damage to the target(s) with the highest current HP.
        /// </summary>
        protected IEnumerator DealMultipleInstancesOfDamageToHighestHP(List<DealDamageAction> damageInfo, Func<Model.Card, bool> cardCriteria, int ranking = 1, int numberOfTargets = 1)
        {
            // Finds up to numberOfTargets cards at the given HP ranking among those matching
            // cardCriteria, then confines the damage to them. Nothing is dealt when none are
            // found.
            var storedResults = new List<Model.Card>();
            var e = FindTargetsWithHighestHitPoints(ranking, numberOfTargets, cardCriteria, storedResults, null, damageInfo);
            if (UseUnityCoroutines) {
                yield return GameController.StartCoroutine(e);
            }
            else {
                GameController.ExhaustCoroutine(e);
                yield return null;
            }
            if (storedResults.Count() > 0)
            {
                // numberOfTargets also caps the passes, so each found card can be picked at most
                // once per play index.
                e = DealMultipleInstancesOfDamage(damageInfo, (Model.Card c) => storedResults.Contains(c), numberOfTargets: numberOfTargets);
                if (UseUnityCoroutines) {
                    yield return GameController.StartCoroutine(e);
                }
                else {
                    GameController.ExhaustCoroutine(e);
                    yield return null;
                }
            }
        }

        /// <summary>
        /// This function determines if the DealMultipleInstancesOfDamage is able to continue.
        /// It should stop if there are no more legal targets OR there are no more preventions of damage to the MI of damage OR the character running the damage has been incapacitated.
        /// </summary>
        private bool ShouldContinueDealingMultipleInstancesOfDamage(DealDamageAction initialDamage, Func<Model.Card, bool> cardCriteria, List<SelectCardDecision> storedResults, int currentTargetIndex, int? maxNumberOfTargets, bool? flipped, bool skipped, bool? isInPlay)
        {
            // Rebuilds the pool of unchosen targets with the same play-index rule that the
            // selection step uses, so the loop ends once no fresh target remains.
            var targets = FindCardsWhere(c => cardCriteria(c));
            targets = targets.Where((Model.Card c) => !storedResults.Any((SelectCardDecision d) => d.SelectedCard == c && ((d.PlayIndexOfSelectedCard == null || c.PlayIndex == null) ? true : (d.PlayIndexOfSelectedCard.Value == c.PlayIndex.Value))));

            // Tracks whether the villain characters now in play match those recorded in the
            // initial damage's card source. A change ends the loop.
            var sameVillains = GameController.DoesHaveSameVillainsNowAsWhenCreated(initialDamage.CardSource.VillainCharacterIdentifiers);

            // Continues only if the game is not over and no pass was skipped. The pass count must
            // be below any maximum, and the prevention count must be non-null and below any
            // maximum. The initial damage's controller must not be inhibited, a target must
            // remain, and a card source's flip and in-play states must equal their snapshots.
            return !GameController.IsGameOver && !skipped && (maxNumberOfTargets == null || currentTargetIndex < maxNumberOfTargets.Value) && GameController.HowManyTimesIsDamagePrevented(initialDamage.DamageSource) != null && (maxNumberOfTargets == null || GameController.HowManyTimesIsDamagePrevented(initialDamage.DamageSource).Value < maxNumberOfTargets.Value) && !GameController.IsInhibited(initialDamage.CardSource.CardController) && targets.Count() > 0 && (!initialDamage.DamageSource.IsCard || flipped == null || flipped.Value == initialDamage.DamageSource.Card.IsFlipped) && (!initialDamage.DamageSource.IsCard || isInPlay == null || isInPlay.Value == initialDamage.DamageSource.Card.IsInPlay) && sameVillains;
        }

        #endregion Damage Utility Methods
    }
}
