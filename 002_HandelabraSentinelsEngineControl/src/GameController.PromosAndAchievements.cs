/*
 * Collects on-screen descriptive strings, unlocks promo cards and achievements, stores persistent
 * flags through view callbacks, and performs several card-manipulation and query helpers for the
 * game controller. Most operations build a GameAction and hand it to DoAction. The resulting
 * coroutine is either nested with StartCoroutine when UseUnityCoroutines is set, or run to
 * completion with ExhaustCoroutine followed by a single yield of null. Persistent progress (promo
 * unlocks, villain defeats, hero outcomes) lives outside the engine and is reached only through
 * the OnSetPersistentValueInViewInvoker and OnGetPersistentValueFromViewInvoker delegates, keyed
 * by identifiers joined to fixed suffix strings. Yes/no questions to cards go through the AskAll
 * helpers, which stop at the first controller that overrides the default answer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller.Achievements;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
	public partial class GameController
	{
        #region Descriptive String Methods

        /// <summary>
        /// Builds the effects-list strings in two passes: first from card controllers that have
        /// special strings and allow them in the list, then from every turn taker controller.
        /// Duplicates are judged by the generated text, so two different SpecialString objects that
        /// render the same sentence appear once, and the first one found is the one kept. Each
        /// check regenerates the text of every string already collected.
        /// </summary>
        public IEnumerable<SpecialString> GetSpecialStringsForEffectsList()
        {
            List<SpecialString> specialStrings = new List<SpecialString>();
            foreach (CardController cc in GetAllCardControllers().Where(cc => cc.HasSpecialStrings && cc.AllowSpecialStringsInEffectsList))
            {
                foreach (SpecialString specialString in cc.GetSpecialStrings(true, false))
                {
                    if (!specialStrings.Select(ss => ss.GeneratedString()).Contains(specialString.GeneratedString()))
                    {
                        specialStrings.Add(specialString);
                    }
                }
            }
            foreach (TurnTakerController ttc in _turnTakerControllers)
            {
                // A turn taker controller may return null here, which is treated the same as
                // having no strings.
                IEnumerable<SpecialString> turnTakerSpecialStrings = ttc.GetSpecialStringsForEffectsList();
                if (turnTakerSpecialStrings != null)
                {
                    foreach (SpecialString specialString in turnTakerSpecialStrings)
                    {
                        if (!specialStrings.Select(ss => ss.GeneratedString()).Contains(specialString.GeneratedString()))
                        {
                            specialStrings.Add(specialString);
                        }
                    }
                }
            }
            return specialStrings;
        }

        /// <summary>
        /// Gathers the card's own strings plus strings that in-play cards with game text attach to
        /// it. The card's own strings are added without a duplicate check; only strings contributed
        /// by other cards are compared, by generated text, against those already in the list.
        /// </summary>
        public IEnumerable<SpecialString> GetSpecialStringsForCard(Card card)
        {
            List<SpecialString> specialStrings = new List<SpecialString>();
            specialStrings.AddRange(FindCardController(card).GetSpecialStrings(false, true));
            foreach (Card cardInPlay in FindCardsWhere(c => c.IsInPlayAndHasGameText, true))
            {
                foreach (SpecialString specialString in FindCardController(cardInPlay).GetSpecialStringsForOtherCard(card))
                {
                    if (!specialStrings.Select(ss => ss.GeneratedString()).Contains(specialString.GeneratedString()))
                    {
                        specialStrings.Add(specialString);
                    }
                }
            }
            return specialStrings;
        }

        #endregion Descriptive String Methods

        #region Promo Card Methods

        public bool IsPromoCardUnlocked(string identifier)
        {
            return _promoCardManager.IsPromoCardUnlocked(identifier);
        }

        public bool IsPromoCardUnlockableThisGame(string identifier)
        {
            return _promoCardManager.IsPromoCardUnlockableThisGame(identifier);
        }

        /// <summary>
        /// Wraps the unlock in an UnlockPromoCardAction so it passes through DoAction like any
        /// other game action, rather than changing unlock state directly.
        /// </summary>
        public IEnumerator UnlockPromoCard(PromoCardUnlockController unlockController)
        {
            var action = new UnlockPromoCardAction(this, unlockController);
            IEnumerator sendUnlock = DoAction(action);
            // Under Unity the action runs as a nested coroutine; otherwise it is drained
            // synchronously and a single null is yielded, so callers always see at least one step
            // either way.
            if (UseUnityCoroutines)
            {
                yield return StartCoroutine(sendUnlock);
            }
            else
            {
                ExhaustCoroutine(sendUnlock);
                yield return null;
            }
        }

        /// <summary>
        /// Finds cards that are either flagged to be destroyed and not indestructible (see
        /// WillBeDestroyed) or whose controller reports ShouldBeDestroyedNow, announces them, and
        /// then destroys them. Nothing is sent or destroyed when no card matches.
        /// </summary>
        public IEnumerator DestroyAnyCardsThatShouldBeDestroyed(CardSource cardSource)
        {
            LinqCardCriteria linqCardCriteria = new LinqCardCriteria(c => WillBeDestroyed(c) || FindCardController(c).ShouldBeDestroyedNow());
            IEnumerable<Card> cardsToDestroy = FindCardsWhere(linqCardCriteria);
            if (cardsToDestroy.Count() > 0)
            {
                // The message is built from the card titles found now and is sent before any
                // destruction starts.
                IEnumerator cr = SendMessageAction(cardsToDestroy.Select(c => c.Title).ToCommaList() + " " + cardsToDestroy.Count().ToString_IsOrAre() + " no longer indestructible, and will be destroyed!", Priority.Medium, cardSource);
                // DestroyCards receives the criteria rather than the list found above, so the set
                // of cards is judged again when the destruction runs.
                IEnumerator coroutine = DestroyCards(null, linqCardCriteria, cardSource: cardSource);
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(cr);
                    yield return StartCoroutine(coroutine);
                }
                else
                {
                    ExhaustCoroutine(cr);
                    ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
        }
        #endregion Promo Card Methods

        /// <summary>
        /// Matches on the turn taker's Identifier only; true when at least one controller in play
        /// has that identifier.
        /// </summary>
        public bool IsTurnTakerInGame(string id)
        {
            return TurnTakerControllers.Any(ttc => ttc.TurnTaker.Identifier == id);

        }

        /// <summary>
        /// Calls every subscriber in the invocation list, in order, with the same key and value.
        /// With no subscribers the value is silently dropped.
        /// </summary>
        public void SetPersistentValueInView(string key, object value)
        {
            if (OnSetPersistentValueInViewInvoker != null)
            {
                foreach (var @delegate in OnSetPersistentValueInViewInvoker.GetInvocationList())
                {
                    SetPersistentValueInView func = (SetPersistentValueInView)@delegate;
                    func(key, value);
                }
            }
        }

        /// <summary>
        /// Only the first subscriber in the invocation list is asked, because the loop returns on
        /// its first pass. Null is returned when nothing is subscribed.
        /// </summary>
        public object GetPersistentValueFromView(string key, Type type)
        {
            if (OnGetPersistentValueFromViewInvoker != null)
            {
                foreach (var @delegate in OnGetPersistentValueFromViewInvoker.GetInvocationList())
                {
                    GetPersistentValueFromView func = (GetPersistentValueFromView)@delegate;
                    return func(key, type);
                }
            }
            return null;
        }

        /// <summary>
        /// Returns default(T) whenever the stored object is missing, null, or of another type. For
        /// example, with no view attached, GetPersistentValueFromView&lt;bool&gt;(key) yields
        /// false.
        /// </summary>
        public T GetPersistentValueFromView<T>(string key)
        {
            var result = GetPersistentValueFromView(key, typeof(T));
            if (result is T)
            {
                return (T)result;
            }
            return default(T);
        }

        /// <summary>
        /// Stores true under the villain's defeat key; HasVillainEverBeenDefeated reads the same
        /// key back.
        /// </summary>
        public void SetVillainAsDefeated(string identifier)
        {
            SetPersistentValueInView(VillainHasBeenDefeatedKey(identifier), true);
        }

        /// <summary>
        /// False both when the villain was never marked defeated and when no view is available to
        /// answer.
        /// </summary>
        public bool HasVillainEverBeenDefeated(string identifier)
        {
            return GetPersistentValueFromView<bool>(VillainHasBeenDefeatedKey(identifier));
        }

        /// <summary>
        /// Reads the same persistent store as the villain flags; the key suffix keeps promo entries
        /// separate from villain entries.
        /// </summary>
        public bool HasPromoCardAlreadyBeenUnlocked(string identifier)
        {
            return GetPersistentValueFromView<bool>(PromoCardHasBeenUnlockedKey(identifier));
        }

        /// <summary>
        /// Keys are plain concatenation, identifier first, then the suffix constant, so distinct
        /// identifiers produce distinct keys only as long as no identifier ends in a way that
        /// collides with another identifier plus suffix.
        /// </summary>
        public static string PromoCardHasBeenUnlockedKey(string promoIdentifier)
        {
            return promoIdentifier + HasPromoCardBeenUnlockedString;
        }

        public static string VillainHasBeenDefeatedKey(string villainCharacterCardIdentifier)
        {
            return villainCharacterCardIdentifier + HasVillainBeenDefeatedString;
        }

        public static string WasLastHeroStandingKey(string heroCharacterCardIdentifier)
        {
            return heroCharacterCardIdentifier + WasLastHeroStanding;
        }
        
        /// <summary>
        /// The hero identifier comes first and the villain identifier last, with the
        /// HasLostToVillain text between them, so each hero and villain pair gets its own key.
        /// </summary>
        public static string HasLostToVillainKey(string heroCharacterCardIdentifier, string villainCharacterCardIdentifier)
        {
            return heroCharacterCardIdentifier + HasLostToVillain + villainCharacterCardIdentifier;
        }

        public void PrintTriggers(bool includingRemoved = true)
        {
            _triggerManager.DEBUG_PrintTriggers(includingRemoved);
        }

        /// <summary>
        /// Asks the promo card manager which unlocks the given action satisfies and performs each
        /// one in turn, waiting for one unlock to finish before starting the next.
        /// </summary>
        public IEnumerator CheckForPromoCardUnlock(GameAction action)
        {
            IEnumerable<PromoCardUnlockController> promoCardUnlockControllers = _promoCardManager.CheckForUnlocks(action);
            foreach (var promoCardUnlockController in promoCardUnlockControllers)
            {
                IEnumerator sendUnlock = UnlockPromoCard(promoCardUnlockController);
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(sendUnlock);
                }
                else
                {
                    ExhaustCoroutine(sendUnlock);
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Runs one-off achievement unlocks first, then incremental progress updates, both derived
        /// from the same action. Each is performed as its own game action and completed before the
        /// next begins.
        /// </summary>
        public IEnumerator CheckForAchievements(GameAction action)
        {
            IEnumerable<AchievementController> achievementControllers = _achievementManager.CheckForAchievements(action);
            foreach (var achievementController in achievementControllers)
            {
                IEnumerator sendUnlock = UnlockAchievement(achievementController);
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(sendUnlock);
                }
                else
                {
                    ExhaustCoroutine(sendUnlock);
                    yield return null;
                }
            }

            // Each entry pairs an incremental achievement with a double that is passed on as
            // totalProgress, so the value is treated as the new total and not as an amount to add.
            Dictionary<IncrementalAchievementController, double> achievementAdds = _achievementManager.CheckForIncrementedAchievements(action);
            foreach (var achievementAdd in achievementAdds)
            {
                IEnumerator sendUnlock = IncrementAchievement(achievementAdd.Key, achievementAdd.Value);
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(sendUnlock);
                }
                else
                {
                    ExhaustCoroutine(sendUnlock);
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Goes through DoAction so the unlock is handled like other game actions instead of being
        /// recorded directly.
        /// </summary>
        public IEnumerator UnlockAchievement(AchievementController achievement)
        {
            var action = new UnlockAchievementAction(this, achievement);
            IEnumerator unlock = DoAction(action);
            if (UseUnityCoroutines)
            {
                yield return StartCoroutine(unlock);
            }
            else
            {
                ExhaustCoroutine(unlock);
                yield return null;
            }
        }

        /// <summary>
        /// totalProgress is handed to the IncrementAchievementAction unchanged; this method does no
        /// arithmetic on it.
        /// </summary>
        public IEnumerator IncrementAchievement(IncrementalAchievementController achievement, double totalProgress)
        {
            var action = new IncrementAchievementAction(this, achievement, totalProgress);
            IEnumerator increment = DoAction(action);
            if (UseUnityCoroutines)
            {
                yield return StartCoroutine(increment);
            }
            else
            {
                ExhaustCoroutine(increment);
                yield return null;
            }
        }

        #region CardController Lists

        /// <summary>
        /// Creates the list for a type the first time it is used and ignores a controller already
        /// in that list, so each controller appears at most once per type.
        /// </summary>
        public void AddCardControllerToList(CardControllerListType type, CardController cc)
        {
            if (!_cardControllerLists.ContainsKey(type))
            {
                _cardControllerLists.Add(type, new List<CardController>());
            }
            if (!_cardControllerLists[type].Contains(cc))
            {
                _cardControllerLists[type].Add(cc);
            }
        }

        /// <summary>
        /// A no-op when the type has no list yet or the controller is not in it.
        /// </summary>
        public void RemoveCardControllerFromList(CardControllerListType type, CardController cc)
        {
            if (_cardControllerLists.ContainsKey(type) && _cardControllerLists[type].Contains(cc))
            {
                _cardControllerLists[type].Remove(cc);
            }
        }

        #endregion CardController Lists

        #region Card Manipulation

        /// <summary>
        /// When targets are not made automatically, the decider first picks cards that match
        /// cardCriteria and are in play with game text, and each chosen card becomes a target at
        /// maxHP with current HP equal to maxHP. Afterwards, every card still matching cardCriteria
        /// is passed to one BulkMakeTargetsAction with the maxHP function.
        /// </summary>
        public IEnumerator MakeTargettable(HeroTurnTakerController decider, Func<Card, bool> cardCriteria, Func<Card, int> maxHP, CardSource cardSource)
        {
            if (!ShouldAutoMakeTargets())
            {
                var selectTargettable = new SelectCardsDecision(this, decider, (Card c) => cardCriteria(c) && c.IsInPlayAndHasGameText, SelectionType.MakeTarget, cardSource: cardSource);
                // maxHP is evaluated twice for the selected card, once for maximum HP and once for
                // current HP, so a chosen card with maxHP 5 starts at 5 of 5.
                IEnumerator selectTargettableCr = SelectCardsAndDoAction(selectTargettable, (SelectCardDecision d) => MakeTargettable(d.SelectedCard, maxHP(d.SelectedCard), maxHP(d.SelectedCard), cardSource), cardSource: cardSource);
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(selectTargettableCr);
                }
                else
                {
                    ExhaustCoroutine(selectTargettableCr);
                    yield return null;
                }
            }

            // This search uses cardCriteria alone, without the in-play requirement used for the
            // selection above.
            var cardsToMakeTargettable = FindCardsWhere(cardCriteria).ToList();
            if (cardsToMakeTargettable.Count() > 0)
            {
                BulkMakeTargetsAction bmta = null;
                // When a card source is given, the action is attributed to it; otherwise the
                // controller itself is the source. The same choice is made by the other action
                // builders below.
                if (cardSource != null)
                {
                    bmta = new BulkMakeTargetsAction(cardSource, cardsToMakeTargettable, maxHP);
                }
                else
                {
                    bmta = new BulkMakeTargetsAction(this, cardsToMakeTargettable, maxHP);
                }
                IEnumerator bulkMakeTargetCr = DoAction(bmta);
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(bulkMakeTargetCr);
                }
                else
                {
                    ExhaustCoroutine(bulkMakeTargetCr);
                    yield return null;
                }
            }
        }

        /// <summary>
        /// currentHP is passed separately from maxHP, so a card can become a target already
        /// damaged, such as 3 of 5.
        /// </summary>
        public IEnumerator MakeTargettable(Card card, int maxHP, int currentHP, CardSource cardSource)
        {
            MakeTargetAction makeTarget = null;
            if (cardSource != null)
            {
                makeTarget = new MakeTargetAction(cardSource, card, maxHP, currentHP);
            }
            else
            {
                makeTarget = new MakeTargetAction(this, card, maxHP, currentHP);
            }
            IEnumerator cr = DoAction(makeTarget);
            if (UseUnityCoroutines)
            {
                yield return StartCoroutine(cr);
            }
            else
            {
                ExhaustCoroutine(cr);
                yield return null;
            }
        }

        /// <summary>
        /// Unlike MakeTargettable, the bulk action is built and performed even when no card
        /// matches.
        /// </summary>
        public IEnumerator RemoveTargets(Func<Card, bool> cardCriteria, CardSource cardSource)
        {
            IEnumerable<Card> cardsToRemoveTargets = FindCardsWhere(cardCriteria);
            BulkRemoveTargetsAction remove = null;
            if (cardSource != null)
            {
                remove = new BulkRemoveTargetsAction(cardSource, cardsToRemoveTargets);
            }
            else
            {
                remove = new BulkRemoveTargetsAction(this, cardsToRemoveTargets);
            }
            IEnumerator cr = DoAction(remove);
            if (UseUnityCoroutines)
            {
                yield return StartCoroutine(cr);
            }
            else
            {
                ExhaustCoroutine(cr);
                yield return null;
            }
        }

        /// <summary>
        /// Swaps the full contents of two locations through the turn taker's OutOfGame zone. Both
        /// card lists are captured before anything moves, so later moves use these snapshots and
        /// not whatever the locations hold in between.
        /// </summary>
        public IEnumerator SwitchCardsAtLocations(TurnTakerController tt, Location source, Location destination, bool shuffleSourceAfterwards = false, bool shuffleDestinationAfterwards = false, bool reverseCardOrder = false, CardSource cardSource = null)
        {
            List<Card> sourceCards = source.Cards.ToList();
            List<Card> destinationCards = destination.Cards.ToList();

            // Move source into OutOfGame.
            IEnumerator moveSourceCardsCr = BulkMoveCards(tt, sourceCards, tt.TurnTaker.OutOfGame, cardSource: cardSource);
            // Both batches are parked in OutOfGame first, so when the source cards arrive at the
            // destination, the destination's original cards are no longer there to mix with them.
            IEnumerator moveDestinationCardsCr = BulkMoveCards(tt, destinationCards, tt.TurnTaker.OutOfGame, cardSource: cardSource);
            if (UseUnityCoroutines)
            {
                yield return StartCoroutine(moveSourceCardsCr);
                yield return StartCoroutine(moveDestinationCardsCr);
            }
            else
            {
                ExhaustCoroutine(moveSourceCardsCr);
                ExhaustCoroutine(moveDestinationCardsCr);
                yield return null;
            }

            // Reversing the snapshot lists changes the order in which each batch is handed to
            // BulkMoveCards for the final moves.
            if (reverseCardOrder)
            {
                sourceCards.Reverse();
                destinationCards.Reverse();
            }

            // Move both sets of cards to their new homes.
            moveSourceCardsCr = BulkMoveCards(tt, sourceCards, destination, cardSource: cardSource);
            // The source batch goes first.
            moveDestinationCardsCr = BulkMoveCards(tt, destinationCards, source, cardSource: cardSource);
            if (UseUnityCoroutines)
            {
                yield return StartCoroutine(moveSourceCardsCr);
                yield return StartCoroutine(moveDestinationCardsCr);
            }
            else
            {
                ExhaustCoroutine(moveSourceCardsCr);
                ExhaustCoroutine(moveDestinationCardsCr);
                yield return null;
            }

            // Shuffles run only after both batches have landed, source first and then destination.
            if (shuffleSourceAfterwards)
            {
                IEnumerator shuffleSourceCr = ShuffleCards(source);
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(shuffleSourceCr);
                }
                else
                {
                    ExhaustCoroutine(shuffleSourceCr);
                    yield return null;
                }
            }

            if (shuffleDestinationAfterwards)
            {
                IEnumerator shuffleDestinationCr = ShuffleCards(destination);
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(shuffleDestinationCr);
                }
                else
                {
                    ExhaustCoroutine(shuffleDestinationCr);
                    yield return null;
                }
            }
        }

        // bool optional // whether the decider has the option not to flip
        public IEnumerator SelectAndFlipCards(HeroTurnTakerController decisionMaker, LinqCardCriteria cardCriteria, int? numberOfCardsToFlip = 1, bool toFaceDown = true, bool optional = false, int? requiredDecisions = null, List<FlipCardAction> storedResults = null, bool treatAsPutIntoPlay = false, Func<Card, object> choiceOrdering = null, CardSource cardSource = null)
        {
            // Cards in play and not under another card are always required; any supplied criteria
            // are added on top of that.
            Func<Card, bool> additionalCriteria = c => c.IsInPlayAndNotUnderCard;
            if (cardCriteria != null)
            {
                additionalCriteria = c => c.IsInPlayAndNotUnderCard && cardCriteria.Criteria(c);
            }

            IEnumerable<Card> cardsToChooseFrom = FindCardsWhere(additionalCriteria);
            if (cardsToChooseFrom.Count() > 0)
            {
                SelectionType cardSelection = ((toFaceDown) ? SelectionType.FlipCardFaceDown : SelectionType.FlipCardFaceUp);
                // noOptional is true when every available card would be flipped anyway. For
                // example, with 3 eligible cards, a request for 1 gives false, while a request for
                // 5 or no limit gives true.
                bool noOptional = numberOfCardsToFlip == null || numberOfCardsToFlip >= cardsToChooseFrom.Count();
                var selectCardsToFlip = new SelectCardsDecision(this, decisionMaker, additionalCriteria, cardSelection, numberOfCardsToFlip, optional, requiredDecisions, true, noOptional, choiceOrdering: choiceOrdering, cardSource: cardSource);

                // Each selected card is flipped as soon as it is chosen, and any FlipCardAction
                // results are collected into storedResults when a list is supplied.
                Func<SelectCardDecision, IEnumerator> actionOnSelected = delegate (SelectCardDecision d)
                {
                    return FlipCard(FindCardController(d.SelectedCard), false, treatAsPutIntoPlay, storedResults: storedResults, cardSource: cardSource);
                };
                IEnumerator selectCr = SelectCardsAndDoAction(selectCardsToFlip, actionOnSelected, cardSource: cardSource);
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(selectCr);
                }
                else
                {
                    ExhaustCoroutine(selectCr);
                    yield return null;
                }
            }
            else
            {
                // The message names the card source's title, or the text "GameController" when
                // there is no card source.
                string description = (cardSource != null) ? cardSource.Card.Title : "GameController";
                // With a null cardCriteria there is nothing to describe, so a generic wording is
                // used.
                IEnumerator sendMessage = SendMessageAction("There are no " + (cardCriteria != null ? cardCriteria.GetDescription() : "cards in play") + " for " + description + " to flip.", Priority.Medium, cardSource, showCardSource: true);
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(sendMessage);
                }
                else
                {
                    ExhaustCoroutine(sendMessage);
                    yield return null;
                }
            }
        }


        // This one is for playing cards - it puts them into PlayArea zones.
        public IEnumerator MoveIntoPlay(TurnTakerController mover, Card card, TurnTaker whosePlayArea, CardSource cardSource = null)
        {
            // The card is moved into the play area of whosePlayArea, which may belong to a turn
            // taker other than the mover.
            IEnumerator moveIntoPlay = MoveCard(mover, card, whosePlayArea.PlayArea, cardSource: cardSource);
            if (UseUnityCoroutines)
            {
                yield return StartCoroutine(moveIntoPlay);
            }
            else
            {
                ExhaustCoroutine(moveIntoPlay);
                yield return null;
            }

            // Add new triggers now this object is in play.
            FindCardController(card).AddAllTriggers();
        }

        #endregion Card Manipulation

        /// <summary>
        /// Loading is done entirely by the achievement manager; this method only forwards the
        /// achievements.
        /// </summary>
        public IEnumerable<AchievementControllerBase> LoadAchievementControllers(IEnumerable<Achievement> achievements)
        {
            return _achievementManager.LoadAchievementControllers(achievements, true);
        }

        #region AskCards

        /// <summary>
        /// Asks each in-play controller with game text and returns the first one whose answer
        /// differs from the assumption. A null answer means the controller has no opinion and is
        /// skipped. Null is returned when every controller agrees with the assumption or abstains.
        /// </summary>
        private CardController AskAllCardControllersInPlay(Func<CardController, bool?> questionToAsk, bool assumption = true)
        {
            IEnumerable<CardController> ccs = FindCardControllersWhere(c => c.IsInPlayAndHasGameText, false);
            foreach (var cc in ccs)
            {
                var answer = questionToAsk(cc);
                if (answer != null)
                {
                    if (answer != assumption)
                    {
                        return cc;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first non-null answer from controllers in the given list that are in play,
        /// otherwise default(T). The comment on the next line asks for a nullable T; with a
        /// non-nullable T, every answer counts as given, so the first controller always decides.
        /// </summary>
        private T AskAllCardControllersInList<T>(CardControllerListType list, Func<CardController, T> questionToAsk, bool includeInhibitorExceptions = false)
        { // T must be nullable
            foreach (var cc in GetCardControllersInListAndInPlay(list, includeInhibitorExceptions))
            {
                var answer = questionToAsk(cc);
                if (answer != null)
                {
                    return answer;
                }
            }
            return default(T);
        }

        /// <summary>
        /// Returns the first answer that differs from the assumption, but falls back to default(T),
        /// not the assumption, when every controller agrees. For a bool with assumption true and
        /// all answers true, the result is false.
        /// </summary>
        private T AskAllStatusEffectControllersInList<T>(CardControllerListType list, Func<StatusEffectController, T> questionToAsk, T assumption)
        {
            foreach (var seController in GetStatusEffectControllersInList(list))
            {
                var answer = questionToAsk(seController);
                if (!answer.Equals(assumption))
                {
                    return answer;
                }

            }
            return default(T);
        }

        /// <summary>
        /// Same pattern as AskAllCardControllersInPlay, applied to status effect controllers in the
        /// list: the first non-null answer that contradicts the assumption identifies the
        /// controller to return.
        /// </summary>
        private StatusEffectController AskAllStatusEffectControllersInList(CardControllerListType list, Func<StatusEffectController, bool?> questionToAsk, bool assumption)
        {
            foreach (var seController in GetStatusEffectControllersInList(list))
            {
                var answer = questionToAsk(seController);
                if (answer != null)
                {
                    if (answer != assumption)
                    {
                        return seController;
                    }
                }
            }
            return null;
        }

        public void RemoveAllStatusEffectControllers()
        {
            this.StatusEffectManager.RemoveAllStatusEffectControllers();
        }

        /// <summary>
        /// Visible unless some in-play controller answers false; a controller answering null or
        /// true leaves visibility unchanged.
        /// </summary>
        public bool IsTurnTakerVisibleToCardSource(TurnTaker tt, CardSource cardSource)
        {
            CardController visibilityLimiter = AskAllCardControllersInPlay(cc => cc.AskIfTurnTakerIsVisibleToCardSource(tt, cardSource), true);
            return visibilityLimiter == null;
        }

        public bool IsCardVisibleToCardSource(Card card, CardSource cardSource)
        {
            // Without a card source no controller is asked and the card counts as visible.
            CardController visibilityLimiter = cardSource != null ? AskAllCardControllersInPlay(cc => cc.AskIfCardIsVisibleToCardSource(card, cardSource), true) : null;
            return cardSource == null || visibilityLimiter == null; // Because then it isn't limited.
        }


        #endregion AskCards

        /// <summary>
        /// Every villain turn taker controller must report the game as winnable; a single false
        /// makes the whole game unwinnable. With no villains the result is true.
        /// </summary>
        public bool IsGameWinnable()
        {
            foreach (var tt in FindVillainTurnTakerControllers(false))
            {
                if (!tt.IsGameWinnable())
                {
                    return false;
                }
            }
            return true;
        }

        // Returns true if the specified hero is the one remaining non-incapacitated (and non-out-of-game)
        public bool IsOnlyNonIncapacitatedHero(string identifier, string characterIdentifier)
        {
            // Exactly one hero must match both the turn taker identifier and a character card
            // identifier while still active. All other heroes must then be incapacitated or out of
            // the game. Two active matches, or none, give false.
            IEnumerable<HeroTurnTaker> allHeroes = AllHeroes;
            IEnumerable<HeroTurnTaker> heroes = allHeroes.Where(tt => tt.Identifier == identifier && tt.CharacterCards.Select(c => c.Identifier).Contains(characterIdentifier) && !tt.IsIncapacitatedOrOutOfGame);
            if (heroes.Count() == 1)
            {
                return allHeroes.Except(heroes).All(tt => tt.IsIncapacitatedOrOutOfGame);
            }
            return false;
        }

        public bool IsOnlyIncapacitatedHero(string ttIdentifier, string characterIdentifier)
        {
            // Requires exactly one incapacitated or out-of-game hero, and checks that hero's
            // single CharacterCard identifier instead of searching all its character cards.
            IEnumerable<HeroTurnTaker> heroes = AllHeroes.Where(tt => tt.IsIncapacitatedOrOutOfGame);
            return heroes.Count() == 1 && heroes.FirstOrDefault().Identifier == ttIdentifier && heroes.FirstOrDefault().CharacterCard.Identifier == characterIdentifier;
        }

        #region Minor Convenience Functions

        /// <summary>
        /// A null decision or one with no answer counts as neither yes nor no: DidAnswerYes and
        /// DidAnswerNo both return false for it.
        /// </summary>
        public bool DidAnswerYes(YesNoDecision decision)
        {
            if (decision != null && decision.Answer.HasValue)
            {
                return decision.Answer.Value;
            }
            return false;
        }

        public bool DidAnswerNo(YesNoDecision decision)
        {
            if (decision != null && decision.Answer.HasValue)
            {
                return decision.Answer.Value == false;
            }
            return false;
        }

        // Tries to protect against certain cards (Ward) that stop things from being destroyed at the last moment
        public bool WillBeDestroyed(Card card)
        {
            // A card flagged to be destroyed is still reported as surviving when
            // IsCardIndestructible holds at the moment of the check.
            return card.WillBeDestroyed && !IsCardIndestructible(card);
        }

        /// <summary>
        /// Takes the first completed decision's turn taker, or null when the list holds no
        /// completed decision.
        /// </summary>
        public TurnTaker GetSelectedTurnTaker(List<SelectTurnTakerDecision> list)
        {
            return list.Where(d => d.Completed).Select(d => d.SelectedTurnTaker).FirstOrDefault();
        }
        public TurnPhase GetSelectedPhase(List<SelectTurnPhaseDecision> list)
        {
            // Returns the first completed decision's phase, or the TurnPhase default when none is
            // completed.
            return list.Where(d => d.Completed).Select(d => d.SelectedPhase).FirstOrDefault();
        }

        #endregion Minor Convenience Functions

        public bool IsLeavingPlay(Card card, Location destination)
        {
            // Requires a card that can enter play, is in play now, is moving to a location not in
            // play, and is not a one-shot. For example, a one-shot moving from play to a trash
            // pile is not counted as leaving play.
            return FindCardController(card).CanEnterPlay && card.IsInPlay && !destination.IsInPlay && !card.IsOneShot;
        }

        public bool IsPlayAreaVisibleToActiveTurnTaker(TurnTaker tt)
        {
            // A hero's play area is visible only while that hero is the active turn taker; every
            // non-hero play area is always visible.
            if (tt.IsHero && ActiveTurnTaker != tt)
            {
                return false;
            }
            return true;
        }

        public IEnumerator SwitchCards(Card cardA, Card cardB, bool playCardIfMovingToPlayArea = false, CardSource cardSource = null)
        {
            // Switching a card with itself does nothing: no action is created and nothing is
            // yielded.
            if (cardA != cardB)
            {
                SwitchCardsAction switchCardsAction = null;
                if (cardSource != null)
                {
                    switchCardsAction = new SwitchCardsAction(cardSource, cardA, cardB, playCardIfMovingToPlayArea);
                }
                else
                {
                    switchCardsAction = new SwitchCardsAction(this, cardA, cardB, playCardIfMovingToPlayArea);
                }
                IEnumerator cr = DoAction(switchCardsAction);
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(cr);
                }
                else
                {
                    ExhaustCoroutine(cr);
                    yield return null;
                }
            }
        }

        /// <summary>
        /// numberOfTokens is passed to the action as given; this method does not check its sign or
        /// size.
        /// </summary>
        public IEnumerator AddTokensToPool(TokenPool pool, int numberOfTokens, CardSource cardSource)
        {
            AddTokensToPoolAction addTokens = null;
            if (cardSource != null)
            {
                addTokens = new AddTokensToPoolAction(cardSource, pool, numberOfTokens);
            }
            else
            {
                addTokens = new AddTokensToPoolAction(this, pool, numberOfTokens);
            }
            IEnumerator cr = DoAction(addTokens);
            if (UseUnityCoroutines)
            {
                yield return StartCoroutine(cr);
            }
            else
            {
                ExhaustCoroutine(cr);
                yield return null;
            }
        }
    }
}
