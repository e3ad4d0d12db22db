/*
 * Advances play from one turn phase to the next and supplies lookups for cards, locations, turn
 * takers and targets ranked by hit points, along with small wrappers that build flip and HP-gain
 * actions. EnterNextTurnPhase repeatedly calls DetermineNextTurnPhase, which gets a candidate from
 * FindNextTurnPhase and reports whether a hero's play or power phase must be skipped, until a
 * phase is accepted; only then is SetTurnPhase run. Coroutine results come back through lists the
 * caller passes in. Each nested routine is either started as a Unity coroutine or exhausted
 * synchronously and followed by a single yield, depending on UseUnityCoroutines.
 * Game.OverrideNextTurnPhase is shared state: FindNextTurnPhase reads it, and EnterNextTurnPhase
 * clears it after every pass.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller
{
    public partial class GameController
    {
        public IEnumerator EnterNextTurnPhase()
        {
            // Triggers flagged for removal are purged before any phase is chosen, so they cannot
            // fire while the game walks through or enters the next phase.
            _triggerManager.RemoveTriggersMarkedForRemoval();

            bool determined = false;
            List<TurnPhase> storedResults = null;

            // The search starts from the active phase. Each skipped phase becomes the new starting
            // point, so every pass looks one phase further ahead.
            TurnPhase fromTurnPhase = ActiveTurnPhase;

            // The loop ends when a pass reports an accepted phase or the game is over. In either
            // case, the phase stored by the last pass is the one entered below.
            while (!_isGameOver && !determined)
            {
                // New lists are made on every pass because DetermineNextTurnPhase appends to them,
                // and only the first element of each list is read afterwards.
                storedResults = new List<TurnPhase>();
                List<bool> determinedResults = new List<bool>();
                var determineNextPhase = DetermineNextTurnPhase(fromTurnPhase, storedResults, determinedResults);
                // With Unity coroutines, the routine runs across frames. Otherwise it is run to
                // completion right here, and one null is yielded so this method still behaves as a
                // coroutine.
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(determineNextPhase);
                }
                else
                {
                    ExhaustCoroutine(determineNextPhase);
                    yield return null;
                }
                // The override is used for a single step. If it were not cleared, a skipped
                // override phase would be returned again on every pass and the loop would never
                // move on.
                Game.OverrideNextTurnPhase = null;
                if (storedResults.Count() > 0)
                {
                    fromTurnPhase = storedResults.First();
                }
                if (determinedResults.Count() > 0)
                {
                    determined = determinedResults.First();
                }
            }

            // storedResults stays null only when the loop never ran, which happens when the game
            // was already over on entry. In that case no phase is set.
            if (storedResults != null)
            {
                TurnPhase resultTurnPhase = storedResults.FirstOrDefault();
                if (resultTurnPhase != null)
                {
                    var setPhase = SetTurnPhase(resultTurnPhase, false);
                    if (UseUnityCoroutines)
                    {
                        yield return StartCoroutine(setPhase);
                    }
                    else
                    {
                        ExhaustCoroutine(setPhase);
                        yield return null;
                    }
                }
            }
        }

        /// <summary>
        /// The next phase is chosen in this order: an override phase is returned as is, and cards
        /// are not consulted. With no active phase, the first phase of the first turn taker is
        /// used. Otherwise the active turn taker's phase after currentPhase is used, or the first
        /// phase of the next turn taker once that turn taker has no phases left. Without an
        /// override, cards may then replace the result.
        /// </summary>
        public TurnPhase FindNextTurnPhase(TurnPhase currentPhase)
        {
            TurnPhase nextPhase = null;
            if (Game.OverrideNextTurnPhase == null)
            {
                if (ActiveTurnPhase == null)
                {
                    // This branch covers the case where no phase is active yet, so play begins
                    // with the first listed turn taker.
                    nextPhase = Game.TurnTakers.First().TurnPhases.First();
                }
                else
                {
                    nextPhase = ActiveTurnPhase.TurnTaker.GetNextTurnPhase(currentPhase);
                    if (nextPhase == null)
                    {
                        // A null from GetNextTurnPhase means currentPhase was the last phase of
                        // that turn, so play passes to the next turn taker's opening phase.
                        TurnTaker nextTurnTaker = FindNextTurnTaker();
                        nextPhase = nextTurnTaker.TurnPhases.First();
                    }
                }

                // Ask all cards if they want to change the next phase
                TurnPhase changedNextPhase = AskAllCardControllersInList<TurnPhase>(CardControllerListType.ChangesPhaseOrder, (CardController cc) => cc.AskIfTurnPhaseShouldBeChanged(currentPhase, nextPhase));
                // A null answer means no card asked for a change, and the phase found above is
                // kept.
                if (changedNextPhase != null)
                {
                    nextPhase = changedNextPhase;
                }
            }
            else
            {
                nextPhase = Game.OverrideNextTurnPhase;
            }

            return nextPhase;

        }

        /// <summary>
        /// The method walks forward from the turn taker's first phase, calling FindNextTurnPhase
        /// each time, until the next phase belongs to another turn taker. It returns the last phase
        /// that still belonged to tt. Because FindNextTurnPhase is used, an override or a
        /// card-changed phase order shapes the result. The walk also stops early if the game ends.
        /// </summary>
        public TurnPhase FindLastTurnPhase(TurnTaker tt)
        {
            TurnPhase lastTurnPhaseOfTT = tt.TurnPhases.FirstOrDefault();
            bool endOfTTTurn = false;
            while (!IsGameOver && !endOfTTTurn)
            {
                TurnPhase nextPhase = FindNextTurnPhase(lastTurnPhaseOfTT);
                if (nextPhase.TurnTaker == tt)
                {
                    lastTurnPhaseOfTT = nextPhase;
                }
                else
                {
                    endOfTTTurn = true;
                }
            }
            return lastTurnPhaseOfTT;
        }

        /// <summary>
        /// The method finds the candidate phase and marks it as not found when it is a hero's Play
        /// phase with nothing playable, or a hero's Use Power phase with no usable powers. In those
        /// cases a high-priority message is sent first. The candidate and the flag are always
        /// appended to the caller's lists, so the caller can step past a skipped phase.
        /// </summary>
        private IEnumerator DetermineNextTurnPhase(TurnPhase fromTurnPhase, List<TurnPhase> storedResults, List<bool> determinedResults)
        {
            TurnPhase nextPhase = FindNextTurnPhase(fromTurnPhase);
            bool foundNext = true;
            // Plural decks take "have" and singular decks take "has" in the skip messages.
            string hasOrHave = nextPhase.TurnTaker.DeckDefinition.IsPlural ? "have" : "has";

            // if the next phase is play card phase and the next turn taker is a hero
            if (nextPhase.Phase == Phase.PlayCard && nextPhase.TurnTaker.IsHero)
            {
                IEnumerator messageRoutine = null;
                HeroTurnTakerController nextTurnTakerController = FindTurnTakerController(nextPhase.TurnTaker).ToHero();

                // if they have no cards in hand, skip their turn
                if (nextTurnTakerController.HeroTurnTaker.Hand.Cards.Count() == 0)
                {
                    // An empty hand skips the phase at once, without checking whether anything
                    // could be played.
                    messageRoutine = SendMessageAction(nextPhase.TurnTaker.Name + " " + hasOrHave + " no cards in hand. Skipping their Play phase.", Priority.High, null, null, false);
                    foundNext = false;
                }
                else
                {

                    // find all playable cards in the hand
                    IEnumerable<Card> playableCardsInHand = GetPlayableCardsInHand(nextTurnTakerController, false, nextPhase, true);

                    // if there are no cards it's possible to play, skip their turn
                    if (playableCardsInHand.Count() == 0)
                    {
                        // No card is playable at this point, so unplayable is the whole hand. Each
                        // card's CanPlayCardResult is collected to pick the most specific
                        // explanation.
                        IEnumerable<Card> unplayable = nextTurnTakerController.HeroTurnTaker.Hand.Cards.Except(playableCardsInHand);
                        IEnumerable<CanPlayCardResult> unplayableReasons = unplayable.Select((Card c) => CanPlayCard(FindCardController(c), false, nextPhase));
                        // Plural names get a bare apostrophe and singular names get "'s" for the
                        // possessive.
                        string apostrophe = nextTurnTakerController.TurnTaker.DeckDefinition.IsPlural ? "'" : "'s";
                        // This generic reason is kept when the hand fails for mixed reasons. For
                        // example, one card limited and already in play plus one card blocked by
                        // its own text matches none of the All checks below.
                        string reason = "Cannot play any cards in " + nextTurnTakerController.Name + apostrophe + " hand. Skipping their Play phase.";

                        // if all can't be played because some card says they can't
                        if (unplayableReasons.All((CanPlayCardResult r) => r == CanPlayCardResult.CannotBecauseOtherCard))
                        {
                            // Every card is blocked by another card, so the message names
                            // whichever card prevents the first card of the hand from being
                            // played.
                            Card preventingCard = DoesAnyCardPreventCardFromBeingPlayed(unplayable.First());
                            reason = preventingCard.Title + " prevented " + nextTurnTakerController.Name + " from playing cards. Skipping their Play phase.";
                        }
                        // or if all can't be played because they're "limited" and are already in play
                        else if (unplayableReasons.All((CanPlayCardResult r) => r == CanPlayCardResult.CannotBecauseLimitedAndInPlay))
                        {
                            reason = "All cards in " + nextTurnTakerController.Name + apostrophe + " hand cannot be played because they are limited and already in play. Skipping their Play phase.";
                        }
                        // or if all can't be played because of their card text
                        else if (unplayableReasons.All((CanPlayCardResult r) => r == CanPlayCardResult.CannotBecauseCardText))
                        {
                            reason = "All cards in " + nextTurnTakerController.Name + apostrophe + " hand cannot be played in the Play phase. Skipping their Play phase.";
                        }

                        messageRoutine = SendMessageAction(reason, Priority.High, null, null, false);
                        foundNext = false;
                    }
                }

                // messageRoutine is set only on a skip path, so a playable hand sends no message.
                if (messageRoutine != null)
                {
                    if (UseUnityCoroutines)
                    {
                        yield return StartCoroutine(messageRoutine);
                    }
                    else
                    {
                        ExhaustCoroutine(messageRoutine);
                        yield return null;
                    }
                }
            }

            // Otherwise if the next phase is use power phase and the next turn taker is a hero
            else if (nextPhase.Phase == Phase.UsePower && nextPhase.TurnTaker.IsHero && GetUsablePowersThisTurn(FindHeroTurnTakerController(nextPhase.TurnTaker.ToHero())).Count() == 0)
            {
                string reason = nextPhase.TurnTaker.Name + " " + hasOrHave + " no more usable powers this turn. Skipping their power phase.";

                // If a card prevents using powers
                Card preventingCard = DoesAnyCardPreventAction<UsePowerAction>(FindTurnTakerController(nextPhase.TurnTaker));
                // With no preventing card, the generic "no more usable powers" reason is kept.
                if (preventingCard != null)
                {
                    reason = preventingCard.Title + " prevented " + nextPhase.TurnTaker.Name + " from using powers. Skipping their Use Power phase.";
                }

                IEnumerator messageRoutine = SendMessageAction(reason, Priority.High, null, null, false);
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(messageRoutine);
                }
                else
                {
                    ExhaustCoroutine(messageRoutine);
                    yield return null;
                }

                foundNext = false;
            }

            // The lists are appended to, not replaced, so callers must pass fresh lists to read
            // index 0 as this pass's result.
            if (storedResults != null)
            {
                storedResults.Add(nextPhase);
            }
            if (determinedResults != null)
            {
                determinedResults.Add(foundNext);
            }
        }


        // Currently used for finding the target
        // with the most or least hp
        private IEnumerable<Card> FindAllTargetsWithMostestHitPoints(bool highestIsMostest, int ranking, System.Func<Card, bool> additionalCriteria, CardSource cardSource, int numberOfTargets = 1)
        {
            // Results are all targets tied with the hit points found at position ranking-1 of the
            // ordered list, then further tie groups, until at least numberOfTargets are gathered.
            // Ties can make the result larger than numberOfTargets.
            List<Card> results = new List<Card>();
            IEnumerable<Card> orderedTargets;
            if (highestIsMostest)
            {
                orderedTargets = OrderTargetsByHighestHitPoints(additionalCriteria, cardSource);
            }
            else
            {
                orderedTargets = OrderTargetsByLowestHitPoints(additionalCriteria, cardSource);
            }

            if (orderedTargets.Count() > 0)
            {
                IEnumerable<int> hitpointValues = orderedTargets.Select((Card card) => card.HitPoints.Value);

                // A ranking past the number of targets yields an empty result, as does an empty
                // target list.
                if (ranking <= hitpointValues.Count())
                {
                    int index = Math.Min((ranking - 1), hitpointValues.Count() - 1);
                    // Worked example: ordered HP is 10, 8, 8, 5, with ranking 1 and
                    // numberOfTargets 2. Index 0 adds the 10, and index becomes 1. Index 1 adds
                    // both 8s, and index becomes 3. Three targets are returned. With ranking 3,
                    // index 2 still adds both 8s, because a rank counts positions, not distinct
                    // values.
                    while (results.Count < numberOfTargets && index < hitpointValues.Count())
                    {
                        IEnumerable<Card> foundTargets = orderedTargets.Where((Card card) => card.HitPoints.Value == hitpointValues.ElementAt(index));
                        results.AddRange(foundTargets);
                        // Skipping by the group size relies on the ordering placing equal hit
                        // points next to each other.
                        index += foundTargets.Count();
                    }
                }
            }
            return results;
        }
        /// <summary>
        /// Ranking 1 means the lowest hit points. Ties are all included.
        /// </summary>
        public IEnumerable<Card> FindAllTargetsWithLowestHitPoints(int ranking, Func<Card, bool> additionalCriteria, CardSource cardSource, int numberOfTargets = 1)
        {
            return FindAllTargetsWithMostestHitPoints(false, ranking, additionalCriteria, cardSource, numberOfTargets);
        }
        /// <summary>
        /// Ranking 1 means the highest hit points. Ties are all included.
        /// </summary>
        public IEnumerable<Card> FindAllTargetsWithHighestHitPoints(int ranking, Func<Card, bool> additionalCriteria, CardSource cardSource, int numberOfTargets = 1)
        {
            return FindAllTargetsWithMostestHitPoints(true, ranking, additionalCriteria, cardSource, numberOfTargets);
        }

        /// <summary>
        /// Each turn taker controller is asked in list order, and the first non-null controller
        /// wins. Null is returned when no controller knows the card.
        /// </summary>
        public CardController FindCardController(Card card)
        {
            for (int i = 0; i < _turnTakerControllers.Count(); i++)
            {
                CardController id = _turnTakerControllers[i].FindCardController(card);
                if (id != null)
                    return id;
            }
            return null;
        }

        public CardController FindCardController(string identifier)
        {
            // Card titles, Identifiers, and Promo Identifiers are unique
            // so only look for one
            Card cardFound = FindCardsWhere((Card card) => card.Identifier == identifier || (card.IsPromoCard && card.Definition.PromoIdentifier == identifier)).FirstOrDefault();
            // The card's identifier or its promo identifier can match. FindCardsWhere searches
            // only real cards here, because its default is used.
            return FindCardController(cardFound);
        }

        public Card FindCard(string identifier)
        {
            // Look for the CardController
            CardController cardController = FindCardController(identifier);

            // as long as the controller exists, get the underlying card
            if (cardController != null)
            {
                return cardController.Card;
            }

            // No matching CardController found
            return null;
        }

        /// <summary>
        /// The default here is realCardsOnly false, unlike FindCardsWhere, so this searches more
        /// cards unless the caller says otherwise.
        /// </summary>
        public IEnumerable<CardController> FindCardControllersWhere(Func<Card, bool> where, bool realCardsOnly = false)
        {
            return FindCardsWhere(where, realCardsOnly).Select((Card c) => FindCardController(c));
        }

        /// <summary>
        /// Matching cards are copied eagerly into a list, grouped by turn taker controller in list
        /// order, so later changes to the game do not alter the returned sequence.
        /// </summary>
        public IEnumerable<Card> FindCardsWhere(Func<Card, bool> where, bool realCardsOnly = true)
        {
            List<Card> list = new List<Card>();
            for (int i = 0; i < _turnTakerControllers.Count; i++)
            {
                list.AddRange(_turnTakerControllers[i].TurnTaker.GetAllCards(realCardsOnly).Where(where));
            }
            return list;
        }

        public IEnumerable<Card> FindCardsWhere(LinqCardCriteria cardCriteria, bool realCardsOnly = true)
        {
            // This overload unwraps the criteria's predicate and searches the same way as the
            // predicate overload.
            return FindCardsWhere(cardCriteria.Criteria, realCardsOnly);
        }

        // Return the environment turn taker controller
        public TurnTakerController FindEnvironmentTurnTakerController()
        {
            // The first controller whose turn taker is the environment is returned, or null if
            // none is.
            return FindTurnTakerController((TurnTakerController turnTakerController) => turnTakerController.TurnTaker.IsEnvironment);
        }

        // Get the hero turn taker controller
        public HeroTurnTakerController FindHeroTurnTakerController(HeroTurnTaker heroTurnTaker)
        {
            return TurnTakerControllers.Where((TurnTakerController controller) => controller.TurnTaker == heroTurnTaker).FirstOrDefault().ToHero();
        }

        // Get all of the hero turn taker controllers
        public IEnumerable<HeroTurnTakerController> FindHeroTurnTakerControllers()
        {
            // Each controller whose turn taker is a hero is converted with ToHero. The sequence is
            // lazy, so it reflects the controllers at the time it is enumerated.
            return TurnTakerControllers.Where((TurnTakerController controller) => controller.TurnTaker.IsHero).Select((TurnTakerController controller) => controller.ToHero());
        }

        /// <summary>
        /// Locations from every turn taker are gathered eagerly in controller order.
        /// </summary>
        public IEnumerable<Location> FindLocationsWhere(Func<Location, bool> where)
        {
            List<Location> list = new List<Location>();
            for (int i = 0; i < _turnTakerControllers.Count(); i++)
            {
                list.AddRange(_turnTakerControllers[i].TurnTaker.FindLocationsWhere(where));
            }
            return list;
        }

        // Find all currently-targetable Cards
        // The criteria function defaults to any targetable card in play
        public IEnumerable<Card> FindTargetsInPlay(System.Func<Card, bool> criteria = null)
        {
            if (criteria == null)
            {
                criteria = (Card c) => true;
            }
            // A null criteria is replaced by an always-true test above, so every targetable real
            // card is returned.
            return FindCardsWhere((Card card) => IsTargetable(card) && criteria(card), true);
        }

        /// <summary>
        /// A null additionalCriteria means every target qualifies. Targets are ordered from the
        /// highest hit points, and the choice of ranking and count is handed to
        /// DetermineTargetWithLowestOrHighestHitPoints, which fills storeHighest. Cards being
        /// destroyed are not filtered out here, unlike in FindTargetWithHighestHitPoints.
        /// </summary>
        public IEnumerator FindTargetsWithHighestHitPoints(int ranking, int numberOfTargets, Func<Card, bool> additionalCriteria, List<Card> storeHighest, GameAction gameAction, IEnumerable<DealDamageAction> dealDamageInfo = null, bool evenIfCannotDealDamage = false, bool optional = false, IEnumerator beforeDecisionAction = null, CardSource cardSource = null)
        {
            if (additionalCriteria == null)
            {
                additionalCriteria = (Card card) => true;
            }

            IEnumerable<Card> orderedTargets = OrderTargetsByHighestHitPoints(additionalCriteria, cardSource);
            IEnumerator findE = DetermineTargetWithLowestOrHighestHitPoints(true, orderedTargets, ranking, numberOfTargets, storeHighest, gameAction, dealDamageInfo, evenIfCannotDealDamage, optional, beforeDecisionAction, cardSource);
            if (UseUnityCoroutines)
            {
                yield return StartCoroutine(findE);
            }
            else
            {
                ExhaustCoroutine(findE);
                yield return null;
            }
        }

        /// <summary>
        /// This mirrors FindTargetsWithHighestHitPoints but orders from the lowest hit points.
        /// storeHighest receives the lowest targets despite its name.
        /// </summary>
        public IEnumerator FindTargetsWithLowestHitPoints(int ranking, int numberOfTargets, Func<Card, bool> additionalCriteria, List<Card> storeHighest, GameAction gameAction, IEnumerable<DealDamageAction> dealDamageInfo = null, bool evenIfCannotDealDamage = false, bool optional = false, IEnumerator beforeDecisionAction = null, CardSource cardSource = null)
        {
            if (additionalCriteria == null)
            {
                additionalCriteria = (Card card) => true;
            }

            IEnumerable<Card> orderedTargets = OrderTargetsByLowestHitPoints(additionalCriteria, cardSource);
            IEnumerator findE = DetermineTargetWithLowestOrHighestHitPoints(false, orderedTargets, ranking, numberOfTargets, storeHighest, gameAction, dealDamageInfo, evenIfCannotDealDamage, optional, beforeDecisionAction, cardSource);
            if (UseUnityCoroutines)
            {
                yield return StartCoroutine(findE);
            }
            else
            {
                ExhaustCoroutine(findE);
                yield return null;
            }
        }


        /// <summary>
        /// Exactly one target is chosen. Cards already being destroyed are removed before the
        /// ranking is applied, so such a card cannot be picked as the highest. additionalCriteria
        /// is passed through without a null default.
        /// </summary>
        public IEnumerator FindTargetWithHighestHitPoints(int ranking, Func<Card, bool> additionalCriteria, List<Card> storeHighest, GameAction gameAction = null, IEnumerable<DealDamageAction> dealDamageInfo = null, bool evenIfCannotDealDamage = false, bool optional = false, IEnumerator beforeDecisionAction = null, CardSource cardSource = null)
        {
            IEnumerable<Card> orderedTargets = OrderTargetsByHighestHitPoints(additionalCriteria, cardSource);
            orderedTargets = orderedTargets.Where((Card c) => !c.IsBeingDestroyed);
            IEnumerator highestE = DetermineTargetWithLowestOrHighestHitPoints(true, orderedTargets, ranking, 1, storeHighest, gameAction, dealDamageInfo, evenIfCannotDealDamage, optional, beforeDecisionAction, cardSource);

            if (UseUnityCoroutines)
            {
                yield return StartCoroutine(highestE);
            }
            else
            {
                ExhaustCoroutine(highestE);
                yield return null;
            }
        }

        /// <summary>
        /// This is the single-target lowest counterpart. Cards being destroyed are dropped first,
        /// and the choice is stored in lowestCard.
        /// </summary>
        public IEnumerator FindTargetWithLowestHitPoints(int ranking, Func<Card, bool> additionalCriteria, List<Card> lowestCard, GameAction gameAction = null, IEnumerable<DealDamageAction> dealDamageInfo = null, bool evenIfCannotDealDamage = false, bool optional = false, IEnumerator beforeDecisionAction = null, CardSource cardSource = null)
        {
            IEnumerable<Card> orderedTargets = OrderTargetsByLowestHitPoints(additionalCriteria, cardSource);
            orderedTargets = orderedTargets.Where((Card c) => !c.IsBeingDestroyed);
            IEnumerator lowestE = DetermineTargetWithLowestOrHighestHitPoints(false, orderedTargets, ranking, 1, lowestCard, gameAction, dealDamageInfo, evenIfCannotDealDamage, optional, beforeDecisionAction, cardSource);

            if (UseUnityCoroutines)
            {
                yield return StartCoroutine(lowestE);
            }
            else
            {
                ExhaustCoroutine(lowestE);
                yield return null;
            }
        }

        /// <summary>
        /// The match is by reference to the turn taker. Null is returned when no controller
        /// matches.
        /// </summary>
        public TurnTakerController FindTurnTakerController(TurnTaker turnTaker)
        {
            return TurnTakerControllers.Where((TurnTakerController controller) => controller.TurnTaker == turnTaker).FirstOrDefault();
        }

        public TurnTakerController FindTurnTakerController(string identifier)
        {
            // The match is by the deck definition's identifier, and the first controller found
            // wins.
            return TurnTakerControllers.Where((TurnTakerController controller) => controller.TurnTaker.DeckDefinition.Identifier == identifier).FirstOrDefault();
        }

        public TurnTakerController FindTurnTakerController(Func<TurnTakerController, bool> criteria)
        {
            return TurnTakerControllers.Where(criteria).FirstOrDefault();
        }

        public IEnumerable<TurnTaker> FindTurnTakersWhere(Func<TurnTaker, bool> turnTakerCriteria)
        {
            // This searches AllTurnTakers rather than the controller list that the other finders
            // use.
            return AllTurnTakers.Where(turnTakerCriteria);
        }

        public IEnumerable<TurnTakerController> FindTurnTakerControllersWhere(Func<TurnTakerController, bool> turnTakerCriteria)
        {
            return TurnTakerControllers.Where(turnTakerCriteria);
        }
#pragma warning disable 1591

        /// <summary>
        /// When activeOnly is set, villains that are incapacitated or out of the game are excluded.
        /// </summary>
        public IEnumerable<TurnTakerController> FindVillainTurnTakerControllers(bool activeOnly)
        {
            IEnumerable<TurnTakerController> controllers = FindTurnTakerControllersWhere((TurnTakerController ttc) => ttc.IsVillain);
            if (activeOnly)
            {
                controllers = controllers.Where((TurnTakerController ttc) => !ttc.IsIncapacitatedOrOutOfGame);
            }
            return controllers;
        }


#pragma warning restore 1591
        /// <summary>
        /// Villain status is decided by asking card controllers, not by the IsVillain flag. No
        /// villain throws an exception. A single villain is stored directly, with no decision and
        /// without applying additionalCriteria. When there are several villains, decisionMaker
        /// chooses among those that also meet additionalCriteria. If nothing is selected,
        /// storedResults is left unchanged.
        /// </summary>
        public IEnumerator FindVillainTurnTakerController(HeroTurnTakerController decisionMaker, SelectionType selectionType, List<TurnTakerController> storedResults, Func<TurnTaker, bool> additionalCriteria, CardSource cardSource)
        {

            IEnumerable<TurnTakerController> villains = FindTurnTakerControllersWhere((TurnTakerController ttc) => AskCardControllersIfIsVillain(ttc.TurnTaker, cardSource));

            if (villains.Count() == 0)
            {
                throw new Exception("No villain turn taker found!");
            }
            else if (villains.Count() == 1)
            {
                storedResults.Add(villains.First());
                yield return null;
            }
            else
            {
                List<SelectTurnTakerDecision> decisionResults = new List<SelectTurnTakerDecision>();
                Func<TurnTaker, bool> criteria = (TurnTaker tt) => AskCardControllersIfIsVillain(tt, cardSource);
                if (additionalCriteria != null)
                {
                    criteria = (TurnTaker tt) => AskCardControllersIfIsVillain(tt, cardSource) && additionalCriteria(tt);
                }
                IEnumerator selectTurnTakerE = SelectTurnTaker(decisionMaker, selectionType, false, false, decisionResults, criteria, cardSource: cardSource);
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(selectTurnTakerE);
                }
                else
                {
                    ExhaustCoroutine(selectTurnTakerE);
                    yield return null;
                }
                SelectTurnTakerDecision findDecision = decisionResults.FirstOrDefault();
                if (findDecision != null && findDecision.SelectedTurnTaker != null)
                {
                    storedResults.Add(FindTurnTakerController(findDecision.SelectedTurnTaker));
                    yield return null;
                }
            }
        }

        /// <summary>
        /// The action's source is cardSource when one is given, and the controller itself
        /// otherwise. The action is added to storedResults before it runs, so the caller can
        /// inspect its outcome once the coroutine finishes.
        /// </summary>
        public IEnumerator FlipCard(CardController cardToFlip, bool treatAsPlayed = false, bool treatAsPutIntoPlay = false, GameAction actionSource = null, List<FlipCardAction> storedResults = null, CardSource cardSource = null)
        {
            FlipCardAction gameAction = null;
            if (cardSource != null)
            {
                gameAction = new FlipCardAction(cardSource, cardToFlip, treatAsPlayed, treatAsPutIntoPlay, actionSource);
            }
            else
            {
                gameAction = new FlipCardAction(this, cardToFlip, treatAsPlayed, treatAsPutIntoPlay, actionSource);
            }
            if (storedResults != null)
            {
                storedResults.Add(gameAction);
            }
            IEnumerator flipE = DoAction(gameAction);
            if (UseUnityCoroutines)
            {
                yield return StartCoroutine(flipE);
            }
            else
            {
                ExhaustCoroutine(flipE);
                yield return null;
            }
        }

        public IEnumerator FlipCards(IEnumerable<CardController> cardsToFlip, CardSource cardSource = null)
        {
            // Cards are flipped one at a time, and each flip finishes before the next starts. The
            // default flags are used, so none is treated as played or put into play.
            foreach (CardController cc in cardsToFlip)
            {
                IEnumerator flipE = FlipCard(cc, cardSource: cardSource);
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(flipE);
                }
                else
                {
                    ExhaustCoroutine(flipE);
                    yield return null;
                }
            }
        }

        /// <summary>
        /// HP is gained only by a target whose controller is not being destroyed. Otherwise a
        /// warning is logged and no action is created. Both the fixed amount and dynamicAmount are
        /// handed to the action unchanged.
        /// </summary>
        public IEnumerator GainHP(Card hpGainer, int? amount, Func<int> dynamicAmount = null, CardSource cardSource = null)
        {
            if (hpGainer.IsTarget && !FindCardController(hpGainer).IsBeingDestroyed)
            {
                GainHPAction gameAction = null;
                if (cardSource != null)
                {
                    gameAction = new GainHPAction(cardSource, hpGainer, amount, dynamicAmount);
                }
                else
                {
                    gameAction = new GainHPAction(this, hpGainer, amount, dynamicAmount);
                }

                IEnumerator doActionE = DoAction(gameAction);
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(doActionE);
                }
                else
                {
                    ExhaustCoroutine(doActionE);
                    yield return null;
                }
            }
            else
            {
                Log.Warning(hpGainer.Title + " is either not a target or is being destroyed, so it cannot gain HP.");
            }
        }
    }
}
