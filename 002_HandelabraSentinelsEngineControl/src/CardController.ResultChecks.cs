/*
 * Gives card controllers three kinds of helpers: coroutines that move cards from one or more
 * locations back to a single destination, predicates that read the result collections a coroutine
 * filled in, and thin wrappers over GameController lookups and actions. Every coroutine here uses
 * the same pattern: it builds an inner IEnumerator, then yields it through
 * GameController.StartCoroutine when UseUnityCoroutines is set, or runs it to completion with
 * ExhaustCoroutine and yields null. The predicates are meant to be called right after such a
 * coroutine, on the stored-results collection that was passed into it. Any inhibitor exception a
 * cleanup adds is removed once its move has run.
 */
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller
{
    public partial class CardController
    {
        #region "MakeChecksBasedOnRevealedCards"
        /// <summary>
        /// Moves every card in revealedLocation to originalLocation, optionally announcing the move
        /// first and shuffling the destination afterwards. When revealedLocation is empty, nothing
        /// is announced or moved, but shuffleAfterwards still shuffles originalLocation.
        /// </summary>
        protected IEnumerator CleanupRevealedCards(Location revealedLocation, Location originalLocation, bool toBottom = false, bool addInhibitorException = true, bool shuffleAfterwards = false, bool sendMessage = false)
        {
            if (revealedLocation.Cards.Count() > 0)
            {
                Log.Debug("Moving cards in Revealed location back from whence they came.");
                if (sendMessage)
                {
                    // Lists the titles as one comma-separated string, so revealing A and B into a
                    // deck gives "A, B will be returned to" followed by the deck's friendly name.
                    // The cards are attached to the low-priority message.
                    var message = string.Format("{0} will be returned to {1}.", revealedLocation.Cards.Select(c => c.Title).ToCommaList(), originalLocation.GetFriendlyName());
                    IEnumerator messageRoutine = this.SendMessage(message, Priority.Low, revealedLocation.Cards, false);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(messageRoutine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(messageRoutine);
                        yield return null;
                    }
                }

                // Registers an exception for this controller whose predicate matches only
                // BulkMoveCardsAction. It applies to the move below and is removed right after
                // that move, so it does not last beyond this cleanup.
                if (addInhibitorException)
                {
                    GameController.AddInhibitorException(this, (GameAction a) => a is BulkMoveCardsAction);
                }
                // Hands the cards over in reverse of their order in revealedLocation, so revealed
                // A, B, C are passed as C, B, A. The final argument is fixed to false here, while
                // the multi-location version passes its isDiscard flag in that position.
                IEnumerator moveRoutine = this.BulkMoveCards(revealedLocation.Cards.Reverse(), originalLocation, toBottom, null, true, true, null, false);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(moveRoutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(moveRoutine);
                    yield return null;
                }
                if (addInhibitorException)
                {
                    GameController.RemoveInhibitorException(this);
                }
            }

            // The shuffle does not depend on whether anything was moved; it also runs when the
            // revealed location was empty.
            if (shuffleAfterwards)
            {
                IEnumerator shuffleRoutine = this.ShuffleLocation(originalLocation);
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
        }

        /// <summary>
        /// Multi-location form of the revealed-card cleanup: each location in checkLocations is
        /// handled in list order, with its own message, inhibitor exception and bulk move into
        /// originalLocation. A null list skips all moves but still permits the final shuffle.
        /// isReturnedToOriginalLocation only changes the wording of the message, and isDiscard is
        /// forwarded to the move.
        /// </summary>
        protected IEnumerator CleanupCardsAtLocations(List<Location> checkLocations, Location originalLocation, bool toBottom = false, bool addInhibitorException = true, bool shuffleAfterwards = false, bool sendMessage = false, bool isDiscard = false, bool isReturnedToOriginalLocation = true)
        {
            if (checkLocations != null)
            {
                for (int i = 0; i < checkLocations.Count(); i++)
                {
                    var currentCheckedLocation = checkLocations.ElementAt(i);
                    // Empty locations are skipped entirely, so they produce no message and no
                    // inhibitor exception.
                    if (currentCheckedLocation.Cards.Count() > 0)
                    {
                        Log.Debug("Moving cards in " + currentCheckedLocation.Name + " location back from whence they came.");
                        if (sendMessage)
                        {
                            // The verb defaults to "returned" and becomes "sent" when the
                            // destination is not where the cards came from, giving for example "A,
                            // B will be sent to" plus the destination name.
                            var returnedOrSent = "returned";
                            if (!isReturnedToOriginalLocation)
                            {
                                returnedOrSent = "sent";
                            }
                            // The placeholders do not follow the argument order: {0} is the
                            // titles, {2} the verb and {1} the destination name.
                            var message = string.Format("{0} will be {2} to {1}.", currentCheckedLocation.Cards.Select(c => c.Title).ToCommaList(), originalLocation.GetFriendlyName(), returnedOrSent);
                            IEnumerator messageRoutine = this.SendMessage(message, Priority.Low, currentCheckedLocation.Cards, false);
                            if (UseUnityCoroutines)
                            {
                                yield return GameController.StartCoroutine(messageRoutine);
                            }
                            else
                            {
                                GameController.ExhaustCoroutine(messageRoutine);
                                yield return null;
                            }
                        }

                        // The exception is added and removed separately for each location, so it
                        // never spans the moves of two different locations.
                        if (addInhibitorException)
                        {
                            GameController.AddInhibitorException(this, (GameAction a) => a is BulkMoveCardsAction);
                        }

                        // As in the single-location version, the cards are reversed before the
                        // move; isDiscard goes in the last position.
                        IEnumerator moveRoutine = this.BulkMoveCards(currentCheckedLocation.Cards.Reverse(), originalLocation, toBottom, null, true, true, null, isDiscard);
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(moveRoutine);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(moveRoutine);
                            yield return null;
                        }
                        if (addInhibitorException)
                        {
                            GameController.RemoveInhibitorException(this);
                        }
                    }
                }
            }

            // A single shuffle of the destination happens after all locations are processed, not
            // once per location.
            if (shuffleAfterwards)
            {
                IEnumerator shuffleRoutine = this.ShuffleLocation(originalLocation);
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

        }
        #endregion

        #region "Check for data"
        /// <summary>
        /// Check the storedResults immediately after the coroutine to check if the YesNo decision was Yes.
        /// </summary>
        protected bool DidPlayerAnswerYes(IEnumerable<YesNoDecision> decision)
        {
            // True when at least one decision in the sequence is completed and answered yes; an
            // empty sequence gives false. A null sequence makes Any throw.
            return decision.Any(d => d.Completed && d.Answer.HasValue && d.Answer.Value);
        }

        /// <summary>
        /// Check the storedResults immediately after the coroutine to check if the YesNoCard decision was Yes.
        /// </summary>
        protected bool DidPlayerAnswerYes(IEnumerable<YesNoCardDecision> decision)
        {
            // Same test as the YesNoDecision sequence overload, applied to card-specific yes/no
            // decisions.
            return decision.Any(d => d.Completed && d.Answer.HasValue && d.Answer.Value);
        }

        /// <summary>
        /// Check the storedResults immediately after the coroutine to check if the YesNo decision was Yes.
        /// </summary>
        protected bool DidPlayerAnswerYes(YesNoDecision decision)
        {
            // The single-decision form accepts null. A null, unfinished or unanswered decision
            // counts as "no".
            return decision != null && decision.Completed && decision.Answer.HasValue && decision.Answer.Value;
        }

        /// <summary>
        /// Check the storedResults immediately after the coroutine to check if any of the SelectTurnTaker decisions were completed.
        /// </summary>
        protected bool DidSelectTurnTaker(IEnumerable<SelectTurnTakerDecision> decision)
        {
            // True when any decision completed with a turn taker chosen. A completed decision
            // whose selection is null does not count.
            return decision.Any(d => d.Completed && d.SelectedTurnTaker != null);
        }

        protected TurnTaker GetSelectedTurnTaker(IEnumerable<SelectTurnTakerDecision> decision)
        {
            // Returns the turn taker of the first qualifying decision in sequence order, or null
            // when none qualifies.
            return decision.Where(d => d.Completed && d.SelectedTurnTaker != null).Select(d => d.SelectedTurnTaker).FirstOrDefault();
        }

        protected TurnTaker GetSelectedTurnTaker(IEnumerable<TurnTakerController> ttcs)
        {
            // Yields the first controller's TurnTaker. The result is null for a null sequence, an
            // empty sequence, or a sequence whose first element is null.
            if (ttcs != null && ttcs.FirstOrDefault() != null)
            {
                return ttcs.FirstOrDefault().TurnTaker;
            }
            return null;
        }

        protected TurnTakerController GetSelectedTurnTakerController(IEnumerable<TurnTakerController> ttc)
        {
            // Returns the first controller, or null for an empty sequence; a null sequence throws.
            return ttc.FirstOrDefault();
        }


        /// <summary>
        /// Check the storedResults immediately after the coroutine to see how many targets actually had damage dealt to them.
        /// </summary>
        protected int GetNumberOfTargetsDealtDamage(IEnumerable<DealDamageAction> actions)
        {
            // Counts actions rather than distinct targets, so two damaging actions against the
            // same card count as 2.
            return actions.Where(d => d.DidDealDamage).Count();
        }

        /// <summary>
        /// Check the storedResults immediately after the coroutine to check if the stored list is greater than 0.
        /// </summary>
        protected bool DoesHaveCard(List<Card> list)
        {
            // Looks only at the first element: a list whose first entry is null gives false even
            // if later entries hold cards. A null list throws.
            return list.FirstOrDefault() != null;
        }

        /// <summary>
        /// Check the storedResults immediately after the coroutine to see if the intended target actually had damage dealt to it.
        /// </summary>
        protected bool DidIntendedTargetTakeDamage(IEnumerable<DealDamageAction> actions, Card intendedTarget)
        {
            // Inspects only the first action. If the intended target was hit only by the second
            // action in the sequence, the result is false.
            return actions.Count() > 0 && actions.First().DidDealDamage && actions.First().Target == intendedTarget;
        }

        /// <summary>
        /// Check the storedResults immediately after the coroutine to see if the power has been used.
        /// </summary>
        protected bool WasPowerUsed(IEnumerable<UsePowerDecision> list)
        {
            // Accepts null and looks only at the first decision. If the first decision selected no
            // power, the result is false, whatever later decisions hold.
            return list != null && list.Count() > 0 && list.First().SelectedPower != null;
        }

        /// <summary>
        /// Check the storedResults immediately after the coroutine to see if an action has destroyed the card.
        /// </summary>
        protected bool DidDestroyCard(DestroyCardAction action)
        {
            // Requires both a card to destroy and the destroyed flag; passing a null action
            // throws.
            return action.CardToDestroy != null && action.WasCardDestroyed;
        }

        /// <summary>
        /// Check the storedResults immediately after the coroutine to see if any of the actions have destroyed the card.
        /// </summary>
        protected bool DidDestroyCard(IEnumerable<DestroyCardAction> actions)
        {
            return actions.Any(d => DidDestroyCard(d));
        }

        /// <summary>
        /// Check the storedResults immediately after the coroutine to check if any of the SelectLocation decisions selected a deck.
        /// </summary>
        protected bool DidSelectDeck(IEnumerable<SelectLocationDecision> decisions)
        {
            // Unfinished decisions are dropped first. Then a selection counts only if its location
            // is a deck or a sub-deck.
            return decisions.Where(d => d.Completed).Any(d => d.SelectedLocation.Location != null && (d.SelectedLocation.Location.IsDeck || d.SelectedLocation.Location.IsSubDeck));
        }

        /// <summary>
        /// Check the storedResults immediately after the coroutine to get the proper selected deck.
        /// </summary>
        protected Location GetSelectedLocation(IEnumerable<SelectLocationDecision> decisions)
        {
            // Returns the location of the first completed decision with a non-null location,
            // whether or not it is a deck. The result is null when none qualifies.
            Location loc = decisions.Where(d => d.Completed && d.SelectedLocation.Location != null).Select(d => d.SelectedLocation.Location).FirstOrDefault();
            return loc;
        }

        /// <summary>
        /// Check the storedResults immediately after the coroutine to check if the destroy card actions destroyed cards.
        /// </summary>
        protected bool DidDestroyCards(IEnumerable<DestroyCardAction> actions, int? min = 1, int? max = null)
        {
            // The count must fall inside the optional bounds and also be above zero. For example,
            // 3 destroyed with min 1 and max 2 gives false, and 0 destroyed with min 0 still gives
            // false. The default min of 1 means a call with no bounds simply asks for at least one
            // destruction.
            int amount = GetNumberOfCardsDestroyed(actions);
            if (min != null && amount < min.Value)
            {
                return false;
            }
            if (max != null && amount > max.Value)
            {
                return false;
            }
            if (amount > 0)
                return true;
            

            return false;
        }

        /// <summary>
        /// Check the storedResults immediately after the coroutine to see if any damage was dealt as a result of the coroutine.
        /// </summary>
        protected bool WasDamageDealt(IEnumerable<DealDamageAction> list)
        {
            // A null or empty list gives false; otherwise the result is true if any action dealt
            // damage.
            if (list != null)
            {
                if (list.Count() > 0)
                {
                    return list.Any(dd => dd.DidDealDamage);
                }
                else
                    return false;
            }
            return false;
        }

        /// <summary>
        /// Check the storedResults immediately after the coroutine to check if the play card actions actuall resulted in a card being played.
        /// </summary>
        protected bool DidPlayCards(IEnumerable<PlayCardAction> list, int? expectedNumber = null)
        {
            // Only actions that actually played a card are counted. With expectedNumber, the count
            // must match exactly, so 3 played against an expected 2 is false. Without it, one play
            // is enough.
            int numberOfCards = list.Where(p => p.WasCardPlayed).Count();
            if (expectedNumber != null)
            {
                if (numberOfCards == expectedNumber)
                {
                    return true;
                }
                return false;
            }
            else
            {
                return (numberOfCards > 0);
            }
        }

        /// <summary>
        /// Check the storedResults immediately after the coroutine to see if the suppled number of cards were drawn.
        /// </summary>
        protected bool DidDrawCards(IEnumerable<DrawCardAction> list, int? expectedNumber = null)
        {
            // The same rule as for plays: an exact match when expectedNumber is given, otherwise
            // at least one drawn card.
            int numberOfCards = list.Where(d => d.DidDrawCard).Count();

            if (expectedNumber != null)
            {
                return numberOfCards == expectedNumber.Value;
            }

            return (numberOfCards > 0);
        }

        /// <summary>
        /// Check the storedResults immediately after the coroutine to see if the discard card actions completed successfully.
        /// </summary>
        protected bool DidDiscardCards(IEnumerable<DiscardCardAction> list, int? numberExpected = null)
        {
            if (list != null)
            {
                // An entry with a null CardToDiscard is excluded even when its discarded flag is
                // set. A null list gives false.
                int numberOfCards = list.Where(d => d.CardToDiscard != null && d.WasCardDiscarded).Count();

                if (numberExpected != null)
                {
                    return numberOfCards == numberExpected.Value;
                }
                return numberOfCards > 0;
            }

            return false;
        }

        /// <summary>
        /// Check the storedResults immediately after the coroutine to see if the move card actions completed successfully.
        /// </summary>
        protected bool DidMoveCard(IEnumerable<MoveCardAction> storedResults)
        {
            // True if any move succeeded; a null or empty collection gives false.
            if (storedResults != null && storedResults.Count() > 0)
            {
                return storedResults.Any(a => a.IsSuccessful);
            }
            return false;
        }

        /// <summary>
        /// Check the storedResults immediately after the coroutine to see if the player has selected a card via a Select Card Decision.
        /// </summary>
        protected bool DidSelectCard(IEnumerable<SelectCardDecision> list)
        {
            if (list != null)
            {
                // Accepts null; true when any decision completed with a card selected.
                return list.Any(d => d.Completed && d.SelectedCard != null);
            }
            return false;
        }
        protected bool DidFindCard(IEnumerable<Card> list)
        {
            // Tests only that the sequence is non-null and non-empty; the elements themselves are
            // not inspected.
            return (list != null && list.Count() > 0);
        }
        protected bool DidFindCards(IEnumerable<Card> list, int? expectedNumber = null)
        {
            if (list != null)
            {
                // With expectedNumber, the count of cards must match exactly; without it, any card
                // is enough. A null list is always false.
                if (expectedNumber != null)
                {
                    if (list.Count() == expectedNumber)
                    {
                        return true;
                    }
                    return false;
                }
                else
                {
                    return list.Count() > 0;
                }
            }
            return false;
        }
        /// <summary>
        /// Check the storedResults immediately after the coroutine to see if the player has selected a card via a Select Card Decision.
        /// </summary>
        protected bool DidSelectCards(IEnumerable<SelectCardDecision> list, int? numberExpected = null)
        {
            if (list != null)
            {
                // Only decisions that completed with a card are counted against numberExpected.
                // The filtered sequence is re-evaluated by each Count call.
                IEnumerable<SelectCardDecision> actualList = list.Where(d => d.Completed && d.SelectedCard != null);
                if (numberExpected != null)
                {
                    if (actualList.Count() == numberExpected)
                    {
                        return true;
                    }
                    return false;
                }
                else
                {
                    return actualList.Count() > 0;
                }
            }
            return false;
        }

        /// <summary>
        /// Check the storedResults immediately after the coroutine to see if the player has selected a card via a Select Card Decision.
        /// </summary>
        protected bool DidSelectCards(IEnumerable<SelectCardsDecision> list, int? numberExpected = null)
        {
            if (list != null)
            {
                // Flattens the inner card decisions of completed multi-card decisions, then keeps
                // the inner ones that completed with a card. For example, two completed decisions
                // with 2 and 1 inner selections give 3, which is then compared with numberExpected
                // if it is given.
                IEnumerable<SelectCardDecision> actualList = list.Where(d => d.Completed).SelectMany(d => d.SelectCardDecisions).Where(d => d.Completed && d.SelectedCard != null);
                if (numberExpected != null)
                {
                    if (actualList.Count() == numberExpected)
                    {
                        return true;
                    }
                    return false;
                }
                else
                {
                    return actualList.Count() > 0;
                }
            }
            return false;
        }

        #endregion

        #region "GameController Shortcuts"

        /// <summary>
        /// Coroutine - This Card's controller will perform the specified index power on the card.
        /// </summary>
        protected IEnumerator UsePowerOnOtherCard(Card card, int index = 0, bool canBeCancelled = true)
        {
            // Only hero-owned cards are handled. For any other owner, a warning is logged and the
            // coroutine ends without yielding.
            if (card.Owner.IsHero)
            {
                // The decider is the hero controller of the card's owner, and the power comes from
                // that card's own controller.
                HeroTurnTakerController decider = GameController.FindHeroTurnTakerController(card.Owner.ToHero());
                CardController cardController = this.GameController.FindCardController(card);
                // Builds a Power from the power at the given index in the card's CurrentPowers,
                // together with the coroutine returned by its controller's UsePower(index).
                // ElementAt throws if the index is past the card's powers. The target card's
                // source is used, not this card's.
                IEnumerator usePowerRoutine = this.GameController.UsePower(new Power(decider, cardController, cardController.Card.CurrentPowers.ElementAt(index), cardController.UsePower(index), index, null, cardController.GetCardSource()), canBeCancelled, cardController.GetCardSource());
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(usePowerRoutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(usePowerRoutine);
                    yield return null;
                }
            }
            else
            {
                Log.Warning("UsePowerOnOtherCard was called on card: " + card.Title + ", which is not a hero card!");
            }
        }

        protected IEnumerator FindTargetWithHighestHitPoints(int ranking = 1, Func<Card, bool> additionalCriteria = null, List<Card> storedResults = null, IEnumerable<DealDamageAction> dealDamageInfo = null, bool optional = false, IEnumerator beforeDecisionAction = null)
        {
            // Forwards to GameController with this card as the source. The fixed null and false
            // arguments fill positions this wrapper does not expose.
            IEnumerator routine = this.GameController.FindTargetWithHighestHitPoints(ranking, additionalCriteria, storedResults, null, dealDamageInfo, false, optional, beforeDecisionAction, GetCardSource());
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

        protected IEnumerator FindTargetWithLowestHitPoints(int ranking = 1, Func<Card, bool> additionalCriteria = null, List<Card> storedResults = null, IEnumerable<DealDamageAction> dealDamageInfo = null, bool optional = false, IEnumerator beforeDecisionAction = null)
        {
            // Lowest-hit-points counterpart of the wrapper above, with the same fixed arguments
            // and this card's source.
            IEnumerator routine = this.GameController.FindTargetWithLowestHitPoints(ranking, additionalCriteria, storedResults, null, dealDamageInfo, false, optional, beforeDecisionAction, GetCardSource());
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

        public IEnumerator FindTargetsWithLowestHitPoints(int ranking, int numberOfTargets, Func<Card, bool> additionalCriteria, List<Card> lowestCards, GameAction gameAction = null, IEnumerable<DealDamageAction> dealDamageInfo = null, bool evenIfCannotDealDamage = false, bool optional = false, IEnumerator beforeDecisionAction = null)
        {
            // Public wrapper that forwards every parameter, including gameAction and
            // evenIfCannotDealDamage, and adds this card's source.
            IEnumerator routine = GameController.FindTargetsWithLowestHitPoints(ranking, numberOfTargets, additionalCriteria, lowestCards, gameAction, dealDamageInfo, evenIfCannotDealDamage, optional, beforeDecisionAction, GetCardSource());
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

        public IEnumerator FindTargetsWithHighestHitPoints(int ranking, int numberOfTargets, Func<Card, bool> additionalCriteria, List<Card> lowestCards, GameAction gameAction = null, IEnumerable<DealDamageAction> dealDamageInfo = null, bool evenIfCannotDealDamage = false, bool optional = false, IEnumerator beforeDecisionAction = null)
        {
            // The list parameter is named lowestCards here as well. It is forwarded in the same
            // position as in the lowest-hit-points version.
            IEnumerator routine = GameController.FindTargetsWithHighestHitPoints(ranking, numberOfTargets, additionalCriteria, lowestCards, gameAction, dealDamageInfo, evenIfCannotDealDamage, optional, beforeDecisionAction, GetCardSource());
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

        protected HeroTurnTakerController FindHeroTurnTakerController(HeroTurnTaker hero)
        {
            return GameController.FindHeroTurnTakerController(hero);
        }



        /// <summary>
        /// Enumerates all Card instances that match cardCriteria.
        /// </summary>
        public IEnumerable<Card> FindCardsWhere(Func<Card, bool> cardCriteria, bool includeOutOfGameOrOffToTheSide = false)
        {
            // includeOutOfGameOrOffToTheSide defaults to false, which narrows the search compared
            // with the LinqCardCriteria overload.
            return GameController.FindCardsWhere(cardCriteria, includeOutOfGameOrOffToTheSide);
        }
        protected IEnumerable<Card> FindCardsWhere(LinqCardCriteria cardCriteria)
        {
            // Always passes true for the flag the Func overload defaults to false, so the two
            // overloads can return different sets for equivalent criteria.
            return GameController.FindCardsWhere(cardCriteria, true);
        }
        protected Card FindCard(string identifier)
        {
            // Returns the first card whose Identifier matches, searching with that flag set to
            // true; null when nothing matches.
            return GameController.FindCardsWhere((Card c) => c.Identifier == identifier, true).FirstOrDefault();
        }
        protected IEnumerator DestroyAnyCardsThatShouldBeDestroyed()
        {
            // Runs the controller's destroy check with this card as the source.
            IEnumerator destroyRoutine = GameController.DestroyAnyCardsThatShouldBeDestroyed(GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(destroyRoutine);
            }
            else
            {
                GameController.ExhaustCoroutine(destroyRoutine);
                yield return null;
            }
        }
        #endregion


        #region "Complex shortcuts built on GameController stuff"

        /// <summary>
        /// Return true if this card being played is the first time this kind of card has been played this turn.
        /// </summary>
        protected bool IsFirstTimeCardPlayedThisTurn(Card cardBeingPlayed, Func<Card, bool> cardCriteria, TriggerTiming timing)
        {
            bool result = false;
            // Stays false before the game has started or when the played card does not meet
            // cardCriteria.
            if (GameController.HasGameStarted)
            {
                if (cardCriteria(cardBeingPlayed))
                {
                    // Reads this turn's play entries from the game journal and keeps those whose
                    // played card meets the same criteria.
                    IEnumerable<PlayCardJournalEntry> matchingPlaysThisTurn = GameController.Game.Journal.PlayCardEntriesThisTurn().Where((PlayCardJournalEntry e) => cardCriteria(e.CardPlayed));
                    // At Before timing the check expects no matching entry yet. At any other
                    // timing it expects exactly one matching entry, belonging to this card. For
                    // example, after a second qualifying play this turn the count is 2, so the
                    // result is false.
                    if (timing == TriggerTiming.Before)
                    {
                        result = matchingPlaysThisTurn.Count() == 0;
                    }
                    else
                    {
                        result = matchingPlaysThisTurn.Count() == 1 && matchingPlaysThisTurn.Any((PlayCardJournalEntry e) => e.CardPlayed == cardBeingPlayed);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Optionally plays up to numberOfCopies copies of identifier under its owner's control from location.
        /// </summary>
        protected IEnumerator PlayCardsFromLocation(Location location, string identifier, int numberOfCopies = 1, bool isPutIntoPlay = true, List<bool> wereCardsPlayed = null, bool optional = false, bool showMessageIfFailed = true)
        {
            // Tries to play one copy per iteration, up to numberOfCopies. The loop stops at the
            // first iteration that finds no copy in the location.
            for (int i = 0; i < numberOfCopies; i++)
            {
                if (location.Cards.Any((Card c) => c.Identifier == identifier))
                {
                    // Plays by identifier from the location, forwarding isPutIntoPlay,
                    // wereCardsPlayed and optional. The last two arguments are fixed.
                    IEnumerator playCardRoutine = this.PlayCardFromLocation(location, identifier, isPutIntoPlay, wereCardsPlayed, optional, false, true);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(playCardRoutine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(playCardRoutine);
                        yield return null;
                    }
                }
                else
                {
                    // With messages turned off, a missing copy ends the loop silently.
                    if (!showMessageIfFailed)
                        break;
                    // The wording switches to "more" after the first iteration. With
                    // numberOfCopies 3 and one copy present, the first pass plays it and the
                    // second reports "There are no more copies of ..." and stops.
                    string numberOfCopiesMessage = i == 0 ? "" : "more ";
                    // The title comes from a search over all cards with that identifier, including
                    // those out of game or off to the side. At least one such card must exist
                    // somewhere, or FirstOrDefault returns null and reading Title throws.
                    string message = "There are no " + numberOfCopiesMessage + "copies of " + GameController.FindCardsWhere((Card c) => c.Identifier == identifier, true).FirstOrDefault().Title + " in " + location.GetFriendlyName() + " to play.";
                    IEnumerator messageRoutine = this.SendMessage(message, Priority.High);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(messageRoutine);
                        // Both branches break after the message, so a single failure is reported
                        // once and ends the loop.
                        break;
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(messageRoutine);
                        yield return null;
                        break;
                    }
                }
            }
            yield break;
        }
        #endregion


    }
}
