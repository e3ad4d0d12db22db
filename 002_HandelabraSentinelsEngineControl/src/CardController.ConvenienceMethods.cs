/*
 * Supplies helper routines that card controllers call to register triggers and run common
 * multi-step game actions. Every routine that yields runs each sub-step the same way: it either
 * hands the coroutine to GameController.StartCoroutine when UseUnityCoroutines is set, or runs it
 * to completion with ExhaustCoroutine and then yields null. The HP-restore triggers all route into
 * PreventDestroyAndRestoreHitPointsResponse and share the OnlyRestoreHitPointsOncePerGame flag.
 * The prevent-damage pair hands the cancelled action from its Before trigger to its After trigger
 * through the _preventedDamage field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller
{
    public partial class CardController
    {
        #region Convenience Methods

        /// <summary>
        /// Adds the triggers that keep a card from being destroyed or reduced to 0 or fewer HP, restoring its HP instead.
        /// </summary>
        /// <param name="cardThatGetsRestored">The card whose HP gets restored.</param>
        /// <param name="numberOfHitPointsToRestoreTo">The amount to set (or add to) its HP.</param>
        /// <param name="destroyThisCardAfterwards">If true, this card is destroyed after the restore.</param>
        /// <param name="runBeforeRestore">An optional response run before the HP is restored.</param>
        /// <param name="addToHPInsteadOfSet">If true, the card gains the HP instead of having its HP set.</param>
        /// <param name="preventDamage">If true, damage that would reduce the card to 0 or fewer HP is prevented.</param>
        /// <param name="onlyOncePerGame">If true, the restore can only happen once per game.</param>
        protected IEnumerable<ITrigger> AddWhenHPDropsToZeroOrBelowRestoreHPTriggers(Func<Card> cardThatGetsRestored, Func<int> numberOfHitPointsToRestoreTo, bool destroyThisCardAfterwards, Func<GameAction, IEnumerator> runBeforeRestore = null, bool addToHPInsteadOfSet = false, bool preventDamage = true, bool onlyOncePerGame = false)
        {
            // Collects up to three triggers and returns them to the caller: a Before trigger on
            // destruction, an optional Before trigger on damage, and an After trigger on damage.
            List<ITrigger> triggers = new List<ITrigger>();

            // Prevent the destruction of the card while it has 0 or fewer HP, and restore its HP instead.
            Func<DestroyCardAction, bool> destroyCriteria = (DestroyCardAction d) => (!onlyOncePerGame || !HasBeenSetToTrueThisGame(OnlyRestoreHitPointsOncePerGame)) && cardThatGetsRestored != null && d.CardToDestroy.Card == cardThatGetsRestored() && (cardThatGetsRestored().HitPoints.HasValue && cardThatGetsRestored().HitPoints.Value < 1);
            // Both delegates passed in are called only when the trigger fires, not when it is
            // registered, so the card and the restore amount reflect the game state at that
            // moment.
            Func<DestroyCardAction, IEnumerator> destroyResponse = (DestroyCardAction d) => PreventDestroyAndRestoreHitPointsResponse(d, cardThatGetsRestored(), runBeforeRestore, numberOfHitPointsToRestoreTo(), destroyThisCardAfterwards, addToHPInsteadOfSet, onlyOncePerGame);
            // Fires Before the destruction resolves, and only while the card has HP below 1, so
            // destroying the card while its HP is still positive is not intercepted.
            triggers.Add(this.AddTrigger<DestroyCardAction>(destroyCriteria, destroyResponse, new TriggerType[] { TriggerType.CancelAction }, TriggerTiming.Before, null, false, true, null, false, true));

            // Prevent damage that would reduce the card to 0 or fewer HP, and restore its HP instead.
            Func<DealDamageAction, System.Collections.IEnumerator> damageResponse = (DealDamageAction action) =>
            {
                // Both damage triggers share this response, so the Before and After cases run the
                // same cancel, restore and optional self-destruction steps.
                IEnumerator enumerator = PreventDestroyAndRestoreHitPointsResponse(action, cardThatGetsRestored(), runBeforeRestore, numberOfHitPointsToRestoreTo(), destroyThisCardAfterwards, addToHPInsteadOfSet, onlyOncePerGame);

                // In non-Unity mode the response has already run to completion here, and DoNothing
                // hands the trigger system an empty coroutine.
                if (UseUnityCoroutines)
                {
                    return enumerator;
                }
                else
                {
                    GameController.ExhaustCoroutine(enumerator);
                    return DoNothing();
                }
            };
            // When preventDamage is false, no Before trigger exists, so the card really drops to 0
            // or below and only the After trigger restores it.
            if (preventDamage)
            {
                // Projects HP after the hit. With 3 HP, a 3-damage hit gives 3 - 3 = 0, which is
                // below 1, so it fires; a 2-damage hit leaves 1 and does not. IsSuccessful
                // excludes damage that has already been cancelled.
                Func<DealDamageAction, bool> wouldBeDealtDamageCriteria = (DealDamageAction dd) => (!onlyOncePerGame || !HasBeenSetToTrueThisGame(OnlyRestoreHitPointsOncePerGame)) && cardThatGetsRestored != null && dd.Target == cardThatGetsRestored() && (cardThatGetsRestored().HitPoints.HasValue && cardThatGetsRestored().HitPoints.Value - dd.Amount < 1) && dd.IsSuccessful;
                triggers.Add(this.AddTrigger<DealDamageAction>(wouldBeDealtDamageCriteria, damageResponse, new TriggerType[] { TriggerType.WouldBeDealtDamage }, TriggerTiming.Before));
            }

            // Restore the card's HP if it has 0 or fewer HP after damage is dealt.
            Func<DealDamageAction, bool> gainHitPointsCriteria = (DealDamageAction dd) => (!onlyOncePerGame || !HasBeenSetToTrueThisGame(OnlyRestoreHitPointsOncePerGame)) && cardThatGetsRestored != null && dd.Target == cardThatGetsRestored() && (cardThatGetsRestored().HitPoints.HasValue && cardThatGetsRestored().HitPoints.Value < 1);

            // Catches damage that actually landed and left the card below 1 HP. If the Before
            // trigger has already cancelled the damage and restored HP, the HP check here no
            // longer matches.
            triggers.Add(this.AddTrigger<DealDamageAction>(gainHitPointsCriteria, damageResponse, new TriggerType[] { TriggerType.GainHP }, TriggerTiming.After));

            // The caller receives the trigger handles, so it can keep or remove them later.
            return triggers;
        }

        /// <summary>
        /// Adds a trigger that prevents matching damage, optionally followed by a response once that damage has been prevented.
        /// </summary>
        /// <param name="damageCriteria">The base set of damage that can be prevented.</param>
        /// <param name="followUpResponse">The response to perform after preventing the damage.</param>
        /// <param name="followUpTriggerTypes">The trigger types of the follow-up response.</param>
        protected void AddPreventDamageTrigger(Func<DealDamageAction, bool> damageCriteria, Func<DealDamageAction, IEnumerator> followUpResponse = null, IEnumerable<TriggerType> followUpTriggerTypes = null)
        {
            // Stores the action in _preventedDamage before cancelling it, so the After trigger can
            // later recognise this exact action by reference.
            Func<DealDamageAction, IEnumerator> canceller = (dd) =>
            {
                // Only one prevented action is remembered at a time, so a second match overwrites
                // the first.
                _preventedDamage = dd;
                IEnumerator e = CancelAction(dd, true, true);

                if (UseUnityCoroutines)
                {
                    return e;
                }
                else
                {
                    GameController.ExhaustCoroutine(e);
                    return DoNothing();
                }
            };

            // Clears the stored reference before running the follow-up, so a later damage action
            // cannot match a stale value. This delegate is registered only when followUpResponse
            // is non-null.
            Func<DealDamageAction, System.Collections.IEnumerator> preventedDamageResponse = delegate (DealDamageAction dd)
            {
                _preventedDamage = null;

                IEnumerator e = followUpResponse(dd);

                if (UseUnityCoroutines)
                {
                    return e;
                }
                else
                {
                    GameController.ExhaustCoroutine(e);
                    return DoNothing();
                }
            };

            // Damage of 0 or less, or damage that cannot be dealt, is left alone. For example, a
            // 0-damage hit is neither cancelled nor stored, so no follow-up runs for it.
            this.AddTrigger<DealDamageAction>(dd => damageCriteria(dd) && dd.Amount > 0 && dd.CanDealDamage, canceller, TriggerType.WouldBeDealtDamage, TriggerTiming.Before, ActionDescription.Unspecified);

            // The follow-up needs both arguments. Passing a response without trigger types
            // registers nothing beyond the prevention itself.
            if (followUpResponse != null && followUpTriggerTypes != null)
            {
                // Matches only the same action object that the canceller stored, and only if that
                // action is still unsuccessful after the cancellation.
                this.AddTrigger<DealDamageAction>(dd => dd == _preventedDamage && !dd.IsSuccessful, preventedDamageResponse, followUpTriggerTypes, TriggerTiming.After, null, false, false);
            }
        }

        /// <summary>
        /// Takes either a DealDamageAction or a DestroyCardAction. When a destruction was caused by
        /// damage, it also pulls that damage out of ActionSource. It then cancels, runs the
        /// optional pre-step, restores HP, and finally may destroy this controller's own card.
        /// </summary>
        private IEnumerator PreventDestroyAndRestoreHitPointsResponse(GameAction action, Card cardThatGetsRestored, Func<GameAction, IEnumerator> runBeforeRestore, int numberOfHitPoints, bool destroyAfterwards, bool addToHPInsteadOfSet, bool onlyOncePerGame)
        {
            // Both variables stay null when the action is neither type. The cancel check below
            // then fails, but the restore still runs.
            DestroyCardAction destroyCard = null;
            DealDamageAction dealDamage = null;
            if (action is DealDamageAction)
            {
                dealDamage = action as DealDamageAction;
            }
            if (action is DestroyCardAction)
            {
                destroyCard = action as DestroyCardAction;

                // A destruction that comes from damage counts as targeting the card when the
                // damage targeted it, even if the destroy action itself names another card.
                if (destroyCard.ActionSource is DealDamageAction)
                {
                    dealDamage = destroyCard.ActionSource as DealDamageAction;
                } 
            }

            // When the restore amount is 0 or less, nothing is cancelled or restored; only the
            // optional destruction further down still runs.
            if (numberOfHitPoints > 0)
            {
                if (onlyOncePerGame)
                {
                    // The flag is set before the cancel and restore steps, so any trigger that
                    // checks it during those steps already sees the restore as used.
                    SetCardPropertyToTrueIfRealAction(OnlyRestoreHitPointsOncePerGame);
                }

                // Cancel the action.
                if (((destroyCard != null && destroyCard.CardToDestroy.Card == cardThatGetsRestored) || (dealDamage != null && dealDamage.Target == cardThatGetsRestored)))
                {
                    // Cancelling here is what keeps the card in play, or keeps the damage from
                    // landing, before its HP is reset.
                    IEnumerator cancelE = this.CancelAction(action, true, true);
                    if (UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(cancelE);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(cancelE);
                        yield return null;
                    }
                }

                // The pre-step receives the original action and runs after the cancellation but
                // before the HP change.
                if (runBeforeRestore != null)
                {
                    if (UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(runBeforeRestore(action));
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(runBeforeRestore(action));
                        yield return null;
                    }
                }

                IEnumerator restoreE;
                // Adding gains the amount on top of the current HP. Setting replaces the current
                // HP, capped at the maximum when one exists.
                if (addToHPInsteadOfSet)
                {
                    restoreE = this.GainHP(cardThatGetsRestored, numberOfHitPoints);
                }
                else
                {
                    if (cardThatGetsRestored.MaximumHitPoints != null)
                    {
                        // A set to 10 on a card with a maximum of 8 becomes 8. A card with no
                        // maximum keeps the full amount.
                        numberOfHitPoints = System.Math.Min(numberOfHitPoints, (int)cardThatGetsRestored.MaximumHitPoints);
                    }
                    restoreE = this.SetHP(cardThatGetsRestored, numberOfHitPoints);
                }
                if (UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(restoreE);
                }
                else
                {
                    GameController.ExhaustCoroutine(restoreE);
                    yield return null;
                }
            }

            if (destroyAfterwards)
            {
                // Destroys this.Card, the card that owns this controller, which need not be the
                // card whose HP was restored.
                IEnumerator destroyE = this.DestroyCard(this.Card, false);

                if (UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(destroyE);
                }
                else
                {
                    GameController.ExhaustCoroutine(destroyE);
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Perform action until condition is true (or a sanity check of 10000 iterations assumes this never will be met).
        /// </summary>
        /// <param name="action">The action to be performed repeatedly, which should be a method that returns an IEnumerator.</param>
        /// <param name="untilConditionIsTrue">The method that should return the desired state of the game.</param>
        protected IEnumerator PerformActionUntilConditionIsTrue(Func<IEnumerator> action, Func<bool> untilConditionIsTrue)
        {
            // A null condition makes the routine return without running the action at all.
            if (untilConditionIsTrue != null)
            {
                int sanityCheck = 0;
                // The condition is tested before each run, so an action whose condition is already
                // true never runs. A game over also stops the loop.
                while (!this.GameController.IsGameOver && !untilConditionIsTrue())
                {
                    IEnumerator performAction = action();

                    if (UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(performAction);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(performAction);
                        yield return null;
                    }
                    // Counts completed runs, so exactly 10000 actions run before the cap is hit.
                    sanityCheck++;
                    // At the cap, a warning is logged and the loop exits even though the condition
                    // is still false.
                    if (sanityCheck == 10000)
                    {
                        Log.Warning("PerformActionUntilConditionIsTrue got into an infinite loop when running code for " + this.Card.Title + ". Please report this.");
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Add a one-use trigger that reduces matching damage greater than amountToSet down to amountToSet.
        /// </summary>
        /// <param name="damageCriteria">The dd => bool that returns true if the trigger will activate.</param>
        /// <param name="amountToSet">The amount that the damage should be reduced to.</param>
        protected void AddReduceDamageToSetAmountTrigger(Func<DealDamageAction, bool> damageCriteria, int amountToSet)
        {
            // The variable is declared before it is assigned so the response lambda can capture it
            // and pass the trigger itself to ReduceDamage as the one-use source.
            ITrigger trigger = null;
            // Reduces by the excess over the target. With amountToSet 2, a 5-damage hit is reduced
            // by 5 - 2 = 3, down to 2, while hits of 2 or less do not match.
            trigger = this.AddTrigger<DealDamageAction>(dd => damageCriteria(dd) && dd.CanDealDamage && dd.Amount > amountToSet, dd => this.ReduceDamage(dd, dd.Amount - amountToSet, trigger), new TriggerType[] { TriggerType.ReduceDamageOneUse }, TriggerTiming.Before);
        }

        /// <summary>
        /// Let the player select one of the available decks on the board (excluding those of incapacitated or out-of-game turn takers).
        /// </summary>
        protected IEnumerator SelectADeck(HeroTurnTakerController decisionMaker, SelectionType type, Func<Location, bool> deckCriteria, List<SelectLocationDecision> storedResults, bool optional = false)
        {
            List<LocationChoice> choices = new List<LocationChoice>();
            // Keeps decks and subdecks whose owner is still active and that pass deckCriteria. If
            // nothing qualifies, an empty list is passed on to SelectLocation.
            this.FindLocationsWhere((Location l) => !l.OwnerTurnTaker.IsIncapacitatedOrOutOfGame && (l.IsDeck || l.IsSubDeck) && deckCriteria(l)).ForEach((Location l) => choices.Add(new LocationChoice(l)));

            IEnumerator coroutine = this.SelectLocation(decisionMaker, choices, type, storedResults, optional);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
        }

        /// <summary>
        /// Let the player select whether they draw a card or play a card (limited to those that are available).
        /// </summary>
        protected IEnumerator DrawACardOrPlayACard(HeroTurnTakerController hero, bool optional)
        {
            // Each Function carries an availability flag and a message. The message names the
            // other option as impossible, which explains why this option is forced when it is the
            // only one left.
            List<Function> choices = new List<Function>();
            string youMustDrawCard = "so they must draw a card.";
            string youMustPlayCard = "so they must play a card.";
            string whenNotBothEffectedCard = ", so " + this.Card.Title + " has no effect.";
            
            // For this one turn taker identifier only the message wording changes; the available
            // choices and their effects stay the same.
            if (hero.TurnTaker.Identifier == "Guise")
            {
                youMustDrawCard = "so he's gotta draw one. Woo! Free card!";
                youMustPlayCard = "so he's gotta play one. Make sure it's a good one!";
                whenNotBothEffectedCard = ". Bummer!";
            }
            
            // Offered only when CanPlayCardsFromHand is true for this hero. The play is made from
            // the hero's hand.
            choices.Add(new Function(hero, "Play a card", SelectionType.PlayCard, () => this.SelectAndPlayCardFromHand(hero, optional, null, null, false, false, true), this.CanPlayCardsFromHand(hero), hero.TurnTaker.Name + " cannot draw any cards, " + youMustPlayCard));
            
            // Offered only when CanDrawCards is true for this hero. The draw uses the hero's own
            // deck through HeroTurnTaker.
            choices.Add(new Function(hero, "Draw a card", SelectionType.DrawCard, () => this.DrawCard(hero.HeroTurnTaker, optional, (List<DrawCardAction>)null, true), this.CanDrawCards(hero), hero.TurnTaker.Name + " cannot play any cards, " + youMustDrawCard));

            // This message is used when neither option is available, in which case the card has no
            // effect.
            IEnumerator coroutine = this.SelectAndPerformFunction(hero, choices, optional, null, null, hero.TurnTaker.Name + " cannot draw nor play any cards" + whenNotBothEffectedCard, null);

            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
        }

        /// <summary>
        /// Have the specified HeroTurnTaker activate its ability under the specified key.
        /// </summary>
        protected IEnumerator SelectAndActivateAbility(HeroTurnTakerController hero, string abilityKey, LinqCardCriteria cardCriteria = null, List<ActivateAbilityDecision> storedResults = null, bool optional = false)
        {
            // GetCardSource is passed so the engine attributes the activation to this card.
            IEnumerator coroutine = this.GameController.SelectAndActivateAbility(hero, abilityKey, cardCriteria, storedResults, optional, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
        }

        /// <summary>
        /// Reveals cards from a location until the requested number of matches appear, and lets the
        /// hero move some of them to this turn taker's play area and/or hand. The remaining
        /// revealed cards go to this turn taker's deck, that deck is shuffled, and anything left in
        /// the owner's revealed area is cleaned up.
        /// </summary>
        protected IEnumerator RevealCards_SelectSome_MoveThem_ReturnTheRest(HeroTurnTakerController hero,
            Location locationToRevealFrom,
            Func<Card, bool> cardCriteria,
            int numberOfMatchesToReveal,
            int numberOfRevealedCardsToChoose,
            bool canPutInHand,
            bool canPlayCard,
            bool isPutIntoPlay,
            string cardCriteriaDescription)
        {
            List<RevealCardsAction> revealedCards = new List<RevealCardsAction>();
            // Only the first RevealCardsAction stored in the list is read later. The cards are
            // revealed with no display.
            IEnumerator revealE = this.RevealCards(locationToRevealFrom, cardCriteria, numberOfMatchesToReveal, revealedCards, RevealedCardDisplay.None);

            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(revealE);
            }
            else
            {
                this.GameController.ExhaustCoroutine(revealE);
                yield return null;
            }

            // A missing action or a reveal with no matches falls through to the "no cards" message
            // branch.
            RevealCardsAction revealed = revealedCards.FirstOrDefault();
            if (revealed != null && revealed.FoundMatchingCards)
            {
                Card selectedCard = null;
                List<Card> selectedCards = new List<Card>();

                List<MoveCardDestination> destinations = new List<MoveCardDestination>();
                // The play area is added first when both destinations are allowed. If both flags
                // are false, the destination list is empty.
                if (canPlayCard)
                {
                    destinations.Add(new MoveCardDestination(this.TurnTaker.PlayArea));
                }
                if (canPutInHand)
                {
                    destinations.Add(new MoveCardDestination(this.HeroTurnTaker.Hand));
                }

                // If two or more choices have been found
                if (revealed.MatchingCards.Count() > 1)
                {
                    // Let the player know they're out of luck
                    if (revealed.MatchingCards.Count() < numberOfRevealedCardsToChoose)
                    {
                        // Shown when fewer matches appeared than the number to choose. For
                        // example, with 2 found and 3 to choose, the selection below still runs
                        // over the 2.
                        revealE = this.SendMessage("Only found " + revealed.MatchingCards.Count() + " " + cardCriteriaDescription + ".", Priority.High, null, false);
                        if (UseUnityCoroutines)
                        {
                            yield return this.GameController.StartCoroutine(revealE);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(revealE);
                            yield return null;
                        }
                    }

                    // With both destinations allowed, the generic MoveCard type stays. With only
                    // play, it becomes PutIntoPlay, and with only hand, MoveCardToHand.
                    SelectionType selectionType = SelectionType.MoveCard;
                    if (canPlayCard && !canPutInHand)
                    {
                        selectionType = SelectionType.PutIntoPlay;
                    }
                    else if (canPutInHand && !canPlayCard)
                    {
                        selectionType = SelectionType.MoveCardToHand;
                    }
                    // choose the cards to be moved
                    SelectCardsDecision decision = new SelectCardsDecision(this.GameController, hero, (Card c) => revealed.MatchingCards.Contains(c), selectionType, numberOfRevealedCardsToChoose, cardSource: GetCardSource());

                    // Each card decision made during the selection lands in this list, which
                    // drives the exclusion from the return step.
                    List<SelectCardDecision> storedResults = new List<SelectCardDecision>();
                    revealE = this.GameController.SelectCardsAndDoAction(decision, dcd => this.SelectLocationAndMoveCard(hero, dcd.SelectedCard, destinations, isPutIntoPlay), storedResults, cardSource: GetCardSource());
                    if (UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(revealE);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(revealE);
                        yield return null;
                    }

                    // Every stored selection is excluded from the return to the deck.
                    selectedCards.AddRange(storedResults.Where(d => d.SelectedCard != null).Select(d => d.SelectedCard));
                    // Only the first chosen card is stored in selectedCard and removed from
                    // MatchingCards. Any others are excluded from the return through
                    // selectedCards.
                    SelectCardDecision result = storedResults.FirstOrDefault();
                    if (result != null && result.SelectedCard != null)
                    {
                        selectedCard = result.SelectedCard;
                        revealed.MatchingCards.Remove(selectedCard);
                    }
                    else
                    {
                        // When nothing was chosen, a warning is logged and every revealed card
                        // goes back to the deck.
                        Log.Warning("[" + this.Card.Title + "]: A card was unable to be selected from a series of revealed cards: " + revealed.MatchingCards.ToCommaList() + ".");
                    }
                }
                else
                {
                    // With exactly one match, the player is not asked to choose a card; the match
                    // is announced and then moved.
                    selectedCard = revealed.MatchingCards.FirstOrDefault();
                    revealE = this.SendMessage("The only matching card found in " + locationToRevealFrom.GetFriendlyName() + " was " + selectedCard.Title + ".", Priority.High, null, false);
                    if (UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(revealE);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(revealE);
                        yield return null;
                    }

                    if (selectedCard != null)
                    {
                        revealE = this.SelectLocationAndMoveCard(this.HeroTurnTakerController, selectedCard, destinations, true);
                        if (UseUnityCoroutines)
                        {
                            yield return this.GameController.StartCoroutine(revealE);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(revealE);
                            yield return null;
                        }
                        // Removing the moved card from the matching set keeps the set down to the
                        // cards still in the revealed area.
                        revealed.MatchingCards.Remove(selectedCard);
                    }
                }

                // Return all the unselected cards to the deck, then shuffle it.
                revealE = this.MoveCards(revealed.RevealedCards.Where((Card c) => c != selectedCard && !selectedCards.Contains(c)), TurnTaker.Deck, false, false, true);
                // The cards go to this card's own turn taker deck, whatever location they were
                // revealed from, and that same deck is the one shuffled.
                IEnumerator shuffleE = this.ShuffleDeck(DecisionMaker, TurnTaker, false);
                if (UseUnityCoroutines)
                {
                    // In both modes the return move finishes before the shuffle starts.
                    yield return this.GameController.StartCoroutine(revealE);
                    yield return this.GameController.StartCoroutine(shuffleE);
                }
                else
                {
                    GameController.ExhaustCoroutine(revealE);
                    GameController.ExhaustCoroutine(shuffleE);
                    yield return null;
                }
            }
            else
            {
                // Reached when the reveal produced no action or found no match; the message names
                // the criteria and the source location.
                revealE = this.SendMessage("There were no " + cardCriteriaDescription + " in " + locationToRevealFrom.GetFriendlyName() + " to reveal.", Priority.High, null, false);
                if (UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(revealE);
                }
                else
                {
                    GameController.ExhaustCoroutine(revealE);
                    yield return null;
                }
            }

            // Clean up any cards left in the revealed location.
            List<Location> revealedLocations = new List<Location>();
            // Cleans up the revealed area of the source location's owner, with the source location
            // as the destination. It runs after every branch, so cards left behind by a failed or
            // partial selection are not stranded.
            revealedLocations.Add(locationToRevealFrom.OwnerTurnTaker.Revealed);
            revealE = this.CleanupCardsAtLocations(revealedLocations, locationToRevealFrom, false, true, false, false, false, true);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(revealE);
            }
            else
            {
                GameController.ExhaustCoroutine(revealE);
                yield return null;
            }
        }    

        /// <summary>
        /// Have the selected hero give another hero a high five.
        /// </summary>
        protected IEnumerator GiveHighFiveToAnotherHero(HeroTurnTakerController decisionMaker, List<GiveHighFiveAction> storedResults)
        {
            // Runs the high-five through the game controller with this card as the source; the
            // outcome goes into storedResults.
            IEnumerator coroutine = this.GameController.GiveHighFiveToAnotherHero(decisionMaker, storedResults, cardSource: GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
        }

        /// <summary>
        /// Play an air guitar.
        /// </summary>
        protected IEnumerator PlayAirGuitar(HeroTurnTakerController guitarist)
        {
            // Runs the air-guitar action for the given hero with this card as the source.
            IEnumerator coroutine = this.GameController.PlayAirGuitar(guitarist, cardSource: GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
        }

        /// <summary>
        /// Find the set of TurnPhases that meet the turnPhaseCriteria.
        /// </summary>
        /// <param name="turnPhaseCriteria">The method that determines which turn phases to return.</param>
        /// <returns>The set of TurnPhases that meet the turnPhaseCriteria.</returns>
        protected IEnumerable<TurnPhase> FindTurnPhaseWhere(Func<TurnPhase, bool> turnPhaseCriteria)
        {
            // Delegates straight to the game controller's turn-phase search.
            return this.GameController.FindTurnPhasesWhere(turnPhaseCriteria);
        }

        protected TurnPhase FindTurnPhase(TurnTaker tt, Phase phase)
        {
            // Returns the game controller's turn phase for the given turn taker and phase.
            return this.GameController.FindTurnPhase(tt, phase);
        }

        protected TurnTaker FindNextTurnTaker()
        {
            // Delegates to the game controller to find the next turn taker.
            return this.GameController.FindNextTurnTaker();
        }


        #endregion Convenience methods

        #region Miscellaneous

        /// <summary>
        /// Select a word, ability, or something else from a list of strings.
        /// </summary>
        protected IEnumerator SelectWord(HeroTurnTakerController hero, IEnumerable<string> words, SelectionType selectionType, List<SelectWordDecision> storedResults, bool optional = false)
        {
            // The selected word is stored in storedResults, where GetSelectedWord reads it.
            IEnumerator coroutine = this.GameController.SelectWord(DecisionMaker, words, selectionType, storedResults, optional, cardSource: GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
        }

        /// <summary>
        /// Select an identifier from the box.
        /// </summary>
        protected IEnumerator SelectFromBox(HeroTurnTakerController hero, Func<string, bool> identifierCriteria, SelectionType selectionType, List<SelectFromBoxDecision> storedResults, bool optional = false)
        {
            // The chosen identifier is stored in storedResults as a SelectFromBoxDecision.
            IEnumerator coroutine = this.GameController.SelectFromBox(DecisionMaker, identifierCriteria, selectionType, storedResults, optional, cardSource: GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
        }

        /// <summary>
        /// Did the users select a word?
        /// </summary>
        protected bool DidSelectWord(List<SelectWordDecision> storedResults)
        {
            // True only when at least one completed decision holds a non-null word.
            return this.GetSelectedWord(storedResults) != null;
        }

        /// <summary>
        /// Get the word the player selected.
        /// </summary>
        protected string GetSelectedWord(List<SelectWordDecision> storedResults)
        {
            // Skips unfinished decisions and decisions without a word, and takes the first one
            // that remains. An empty list gives null.
            SelectWordDecision sft = storedResults.Where(d => d.Completed && d.SelectedWord != null).FirstOrDefault();
            if (sft != null)
            {
                return sft.SelectedWord;
            }
            return null;
        }

        /// <summary>
        /// Let the decision maker flip a face-down villain card; a one-shot flipped face up this way moves to its owner's trash.
        /// </summary>
        protected IEnumerator FlipFaceDownVillainCard()
        {
            // Flip face-down (but non character) card
            LinqCardCriteria criteria = new LinqCardCriteria((Card c) => c.IsVillain && c.IsFaceDownNonCharacter, "face-down villain", true, false, null, null);

            // The flip result is read back from this list to find which card turned over.
            List<FlipCardAction> storedResults = new List<FlipCardAction>();
            // Exactly one matching card is selected and flipped.
            IEnumerator coroutine = this.SelectAndFlipCards(DecisionMaker, criteria, 1, false, false, null, storedResults);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            FlipCardAction action = storedResults.FirstOrDefault();
            // A card that is no longer flipped is now face up. Only a one-shot in that state gets
            // the announcement and the move to its owner's trash; every other card stays where it
            // is.
            if (action != null && !action.CardToFlip.Card.IsFlipped && action.CardToFlip.Card.IsOneShot)
            {
                coroutine = this.SendMessage("Because " + action.CardToFlip.Card.Title + " is a one-shot, it immediately moves to " + action.CardToFlip.Card.Owner.Trash.GetFriendlyName() + ".", Priority.Low, new Card[] { action.CardToFlip.Card }, false);
                if (UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
                // The move uses the card's owner's trash, the same location named in the message
                // above.
                coroutine = this.MoveCard(action.CardToFlip.Card, action.CardToFlip.Card.Owner.Trash, false, false, false, true);
                if (UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Shuffle every card in a TurnTakerController's play area that corresponds to a specified LinqCardCriteria.
        /// </summary>
        protected IEnumerator ShuffleCardsInPlayArea(TurnTakerController whosePlayArea, LinqCardCriteria cardCriteria, List<ShuffleCardsInPlayAreaAction> storedResults = null)
        {
            // Passes the play area, criteria and result list straight to the game controller, with
            // this card as the source.
            IEnumerator coroutine = this.GameController.ShuffleCardsInPlayArea(whosePlayArea, cardCriteria, storedResults, cardSource: GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
        }

        /// <summary>
        /// Remove tokens from a pool.
        /// </summary>
        /// <param name="tokenPool">The TokenPool to remove tokens from.</param>
        /// <param name="numberOfTokensToRemove">The number of tokens that need to be removed from the pool.</param>
        protected IEnumerator RemoveTokensFromPool(TokenPool tokenPool, int numberOfTokensToRemove, List<RemoveTokensFromPoolAction> storedResults = null, bool optional = false, GameAction gameAction = null)
        {
            // The optional gameAction and the optional flag are passed through unchanged, and the
            // removal result goes into storedResults.
            IEnumerator coroutine = this.GameController.RemoveTokensFromPool(tokenPool, numberOfTokensToRemove, storedResults, optional, gameAction, GetCardSource());

            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
        }

        #endregion Miscellaneous

    }
}
