/*
 * Wraps game operations in action objects, runs them through DoAction, and provides query helpers
 * over cards, powers, abilities, inhibitors and decisions. Most coroutine methods build one
 * action, using the given CardSource as its source or the controller itself when none is given.
 * They then drive the resulting enumerator in one of two ways: it is started as a Unity coroutine,
 * or it is run to completion with ExhaustCoroutine and followed by a single null yield. Power
 * queries chain together: GetUsablePowersThisTurn gathers controllers,
 * GetAllPowersForCardController lists printed and contributed powers, and HasPowerBeenUsedThisTurn
 * checks each one against this turn's journal.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels;
using System.Diagnostics;
using Stopwatch = System.Diagnostics.Stopwatch;

namespace Handelabra.Sentinels.Engine.Controller
{
    public partial class GameController
    {
        /// <summary>
        /// Lets the hero choose targets that match the criteria, then gives each chosen card the
        /// same fixed amount of HP. The selection and the healing both happen inside
        /// SelectCardsAndDoAction, one GainHP call per selected card.
        /// </summary>
        public IEnumerator GainHP(HeroTurnTakerController hero, Func<Card, bool> criteria, int amount, int? numberOfCardsToHeal = null, bool optional = false, int? requiredHpGainers = null, List<SelectCardDecision> storedResults = null, CardSource cardSource = null)
        {
            // IsTargetable is tested first, so the caller's criteria only ever sees targetable
            // cards because && stops at the first false.
            Func<Card, bool> combinedCriteria = (Card card) => IsTargetable(card) && criteria(card);
            SelectCardsDecision decision = new SelectCardsDecision(this, hero, combinedCriteria, SelectionType.GainHP, numberOfCardsToHeal, optional, requiredHpGainers, true, true, false, null, null, null, null, cardSource);

            // ShouldAutoGainHP receives the fixed amount here; when it returns true, AutoDecide is
            // called on the decision before SelectCardsAndDoAction runs it.
            if (this.ShouldAutoGainHP(combinedCriteria, amount, null, cardSource))
            {
                decision.AutoDecide();
            }

            // Each SelectCardDecision that SelectCardsAndDoAction produces becomes one single-card
            // GainHP with the same amount and cardSource; storedResults receives those decisions.
            IEnumerator selectAndHealE = this.SelectCardsAndDoAction(decision, (SelectCardDecision d) => this.GainHP(d.SelectedCard, amount, null, cardSource), storedResults, null, cardSource);
            // Under Unity the nested enumerator is started and awaited as a coroutine; otherwise
            // ExhaustCoroutine runs it fully and one null is yielded, so callers see the same
            // iterator shape either way.
            if (this.UseUnityCoroutines)
                yield return this.StartCoroutine(selectAndHealE);
            else
            {
                this.ExhaustCoroutine(selectAndHealE);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Works like the fixed-amount overload, except that the HP amount is computed per chosen
        /// card and the number of cards comes from a function rather than a fixed count.
        /// </summary>
        public IEnumerator GainHP(HeroTurnTakerController hero, Func<Card, bool> criteria, Func<Card, int> amountBasedOnTarget, Func<int> numberOfCardsToHeal = null, bool optional = false, int? requiredHpGainers = null, List<SelectCardDecision> storedResults = null, CardSource cardSource = null)
        {
            Func<Card, bool> combinedCriteria = (Card card) => IsTargetable(card) && criteria(card);
            // The fixed count slot is passed null and the Func count goes into a later constructor
            // slot, so the decision reads the number of cards from the function instead.
            SelectCardsDecision decision = new SelectCardsDecision(this, hero, combinedCriteria, SelectionType.GainHP, null, optional, requiredHpGainers, true, true, false, numberOfCardsToHeal, null, null, null, cardSource);

            // No single amount exists in this overload, so ShouldAutoGainHP is given null for the
            // amount.
            if (this.ShouldAutoGainHP(combinedCriteria, null, null, cardSource))
            {
                decision.AutoDecide();
            }

            // amountBasedOnTarget is called once per selected card, when that card's GainHP is
            // created. For example, a function returning 3 for one card and 1 for another heals
            // them by 3 and 1.
            IEnumerator selectAndHealE = this.SelectCardsAndDoAction(decision, (SelectCardDecision d) => this.GainHP(d.SelectedCard, amountBasedOnTarget(d.SelectedCard), null, cardSource), storedResults, null, cardSource);
            if (this.UseUnityCoroutines)
                yield return this.StartCoroutine(selectAndHealE);
            else
            {
                this.ExhaustCoroutine(selectAndHealE);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Ends the game at most once: when IsGameOver is already true, nothing is sent or
        /// performed.
        /// </summary>
        public IEnumerator GameOver(EndingResult victoryOrDefeat, string ending, bool showEndingTextAsMessage = false, GameAction actionSource = null, CardSource cardSource = null)            
        {
            if (!IsGameOver)
            {
                // The ending text is sent as a critical message before the GameOverAction runs, so
                // the message comes first.
                if (showEndingTextAsMessage)
                {
                    IEnumerator e = SendMessageAction(ending, Priority.Critical, cardSource, null, true);
                    if (UseUnityCoroutines)
                        yield return StartCoroutine(e);
                    else
                    {
                        ExhaustCoroutine(e);
                        yield return null;
                    }
                }

                // The action's source is the card when cardSource is given and the controller
                // otherwise; actionSource is passed along in both cases.
                GameOverAction tempAction = null;
                if (cardSource != null)
                    tempAction = new GameOverAction(cardSource, victoryOrDefeat, ending, actionSource);
                else
                    tempAction = new GameOverAction(this, victoryOrDefeat, ending, actionSource);

                IEnumerator gameOverE = DoAction(tempAction);
                if (UseUnityCoroutines)
                    yield return StartCoroutine(gameOverE);
                else
                {
                    ExhaustCoroutine(gameOverE);
                    yield return null;
                }
            }

            yield break;
        }

        public IEnumerable<CardController> GetAllCardControllers()
        {
            // The predicate always returns true, so every controller that FindCardControllersWhere
            // covers under its false flag is returned.
            return this.FindCardControllersWhere((Card cc) => true, false);
        }

        public IEnumerable<Card> GetAllCards(bool realCardsOnly = true)
        {
            // realCardsOnly is passed straight through to FindCardsWhere, which decides what
            // counts as a real card.
            return this.FindCardsWhere((Card card) => true, realCardsOnly);
        }

        public IEnumerable<Card> GetAllCardsInHand(HeroTurnTakerController heroController)
        {
            // Returns the hand's card collection as it is, with no filtering.
            return heroController.HeroTurnTaker.Hand.Cards;
        }

        /// <summary>
        /// Counts matching real cards by Identifier. Each entry is keyed by the first card found
        /// with that identifier, so copies that share an identifier add to one count. For example,
        /// three cards with identifier A and one with B give {firstA: 3, B: 1}.
        /// </summary>
        public Dictionary<Card, int> GetCardCount(Func<Card, bool> criteria)
        {
            Dictionary<Card, int> cardCount = new Dictionary<Card, int>();
            foreach (Card card in this.FindCardsWhere(criteria, true))
            {
                // Keys are compared by Identifier rather than by reference; the existing keys are
                // scanned once for every card.
                IEnumerable<Card> dictCards = cardCount.Keys.Where((Card aCard) => aCard.Identifier == card.Identifier);
                // An identifier that has not been seen yet starts at 1 under the current card,
                // which becomes its representative key.
                if (dictCards.Count() == 0)
                {
                    cardCount.Add(card, 1);
                }
                else
                {
                    cardCount[dictCards.First()] += 1;
                }
            }

            return cardCount;
        }

        /// <summary>
        /// Turns the per-identifier counts from GetCardCount into whole percentages of all matching
        /// real cards.
        /// </summary>
        public Dictionary<Card, int> GetCardPercentages(Func<Card, bool> criteria)
        {
            Dictionary<Card, int> cardCount = this.GetCardCount(criteria);
            // total counts every matching card, including duplicates. When it is zero, cardCount
            // has no keys, so the division below never runs.
            int total = this.FindCardsWhere(criteria, true).Count();
            Dictionary<Card, int> cardPercentages = new Dictionary<Card, int>();
            foreach (Card card in cardCount.Keys)
            {
                // The float result is truncated by the int cast. For example, counts 3 and 1 of 4
                // give 75 and 25, while three single copies of 3 give 33 each, for a sum of 99.
                float percent = ((float)cardCount[card] / (float)total) * 100f;
                cardPercentages.Add(card, (int)percent);
            }

            return cardPercentages;
        }

        public IEnumerable<Card> GetLimitedCardsInPlay(HeroTurnTakerController heroController)
        {
            return heroController.HeroTurnTaker.Hand.Cards.Where((Card card) => this.IsLimitedAndInPlay(card));
        }

        public IEnumerable<Card> GetPlayableCardsInHand(HeroTurnTakerController heroController, bool isPutIntoPlay, TurnPhase turnPhase = null, bool canBeCancelled = true)
        {
            // Keeps only the hand cards for which CanPlayCard returns exactly CanPlay.
            // isPutIntoPlay, turnPhase and canBeCancelled are forwarded, and the fourth argument
            // is fixed at false.
            return heroController.HeroTurnTaker.Hand.Cards.Where((Card card) => this.CanPlayCard(this.FindCardController(card), isPutIntoPlay, turnPhase, false, canBeCancelled) == CanPlayCardResult.CanPlay);
        }

        public IEnumerable<ITrigger> FindTriggersWhere(Func<ITrigger, bool> criteria)
        {
            // Delegates to the trigger manager, which does all of the filtering.
            return this._triggerManager.FindTriggersWhere(criteria);
        }

        /// <summary>
        /// Returns an empty list when the hero may not perform a UsePowerAction at all. Otherwise
        /// it gathers candidate card controllers, expands each one into its powers, and drops
        /// powers whose card or contributing source is being destroyed. When eliminateUsedPowers is
        /// true, it also drops powers already used this turn.
        /// </summary>
        public IEnumerable<Power> GetUsablePowersThisTurn(HeroTurnTakerController heroController, bool eliminateUsedPowers = true, bool allowAnyHeroPower = false, bool allowReplacements = true, bool canBeCancelled = true, CardSource cardSource = null)
        {
            List<Power> usablePowers = new List<Power>();
            if (this.CanPerformAction<UsePowerAction>(heroController as TurnTakerController, cardSource, canBeCancelled))
            {
                List<CardController> usableCardControllers = new List<CardController>();
                if (allowAnyHeroPower)
                {
                    // Pull power from any Hero or hero character card
                    usableCardControllers.AddRange(this.FindCardControllersWhere((Card c) => c.IsInPlayAndHasGameText && (c.Location.OwnerTurnTaker.IsHero || c.IsHeroCharacterCard) && this.IsCardVisibleToCardSource(c, cardSource), false));
                }
                else
                {
                    // allowReplacements only decides whether a character card's owner is judged by
                    // DecisionMakerWithoutReplacements or by DecisionMaker.
                    if (!allowReplacements)
                    {
                        // Pull basic power from non-replaced hero character cards, and advanced powers from any non-character hero cards
                        usableCardControllers.AddRange(this.FindCardControllersWhere((Card c) => c.IsInPlayAndHasGameText && c.IsCharacter && this.FindCardController(c).DecisionMakerWithoutReplacements == heroController, false));
                    }
                    else
                    {
                        // Pull basic power from unreplaced and replaced hero character cards, and advanced powers from any non-character hero cards
                        usableCardControllers.AddRange(this.FindCardControllersWhere((Card c) => c.IsInPlayAndHasGameText && c.IsCharacter && this.FindCardController(c).DecisionMaker == heroController, false));
                    }

                    // Non-character cards are always matched by DecisionMaker, whatever
                    // allowReplacements is set to.
                    usableCardControllers.AddRange(this.FindCardControllersWhere((Card c) => c.IsInPlayAndHasGameText && !c.IsCharacter && this.FindCardController(c).DecisionMaker == heroController, false));
                }

                foreach (CardController cardController in usableCardControllers)
                {
                    // heroController is passed along so every power built for a card without its
                    // own hero controller is still attributed to this hero.
                    foreach (Power cardPower in this.GetAllPowersForCardController(cardController, heroController))
                    {
                        // Do not include the power if its CardController is being destroyed
                        if (!cardController.IsBeingDestroyed)
                        {
                            // Do not include the powers that are contributions if their CardSources are being destroyed.
                            // This prevents the situation where a power being destroyed is blocked by its own contribution.
                            if (!cardPower.IsContributionFromCardSource || !cardPower.CardSource.CardController.IsBeingDestroyed)
                            {
                                // When eliminateUsedPowers is false, every surviving power is
                                // included whether or not it was used this turn.
                                if (!eliminateUsedPowers || !this.HasPowerBeenUsedThisTurn(cardPower))
                                {
                                    usablePowers.Add(cardPower);
                                }
                            }
                        }
                    }
                }
            }

            return usablePowers;
        }

        /// <summary>
        /// Builds one ActivatableAbility per ability index under abilityKey on each in-play card
        /// with game text. For example, a card with two abilities under the key gives entries with
        /// indices 0 and 1. All entries carry the given turn taker controller and a CardSource for
        /// their own card.
        /// </summary>
        public IEnumerable<ActivatableAbility> GetActivatableAbilitiesInPlay(TurnTakerController ttc, string abilityKey)
        {
            IEnumerable<Card> cards = this.FindCardsWhere((Card c) => c.IsInPlayAndHasGameText && c.GetNumberOfActivatableAbilities(abilityKey) > 0, true);
            List<ActivatableAbility> activatableAbilities = new List<ActivatableAbility>();
            foreach (Card card in cards)
            {
                CardController cardController = this.FindCardController(card);
                for (int i = 0; i < card.GetNumberOfActivatableAbilities(abilityKey); i++)
                {
                    // ActivateAbility is called once per index with the same key; the index i is
                    // stored separately on each entry.
                    activatableAbilities.Add(new ActivatableAbility(ttc, cardController, abilityKey, cardController.ActivateAbility(abilityKey), i, new CardSource(cardController)));
                }
            }
            return activatableAbilities;
        }

        /// <summary>
        /// Collects the card's printed powers first, then any powers that in-play contributor cards
        /// add to it. Contributed powers are flagged by setting IsContributionFromCardSource on the
        /// Power objects the contributors return.
        /// </summary>
        public IEnumerable<Power> GetAllPowersForCardController(CardController cc, HeroTurnTakerController httc = null)
        {
            // All powers
            List<Power> powers = new List<Power>();
            // The presence check reads cc.Card, but the count and the power text come from
            // CardWithoutReplacements.
            if (cc.Card.HasPowers)
            {
                for (int i = 0; i < cc.CardWithoutReplacements.NumberOfPowers; i++)
                {
                    // The controller is resolved in order: the httc argument, then the card
                    // controller's own hero controller, then the hero that owns the card's
                    // location. When none of these applies, it can remain null.
                    HeroTurnTakerController controller = httc;
                    if (controller == null)
                        controller = cc.HeroTurnTakerController;

                    if (controller == null && cc.Card.Location.OwnerTurnTaker.IsHero)
                        controller = FindHeroTurnTakerController(cc.Card.Location.OwnerTurnTaker.ToHero());
                    powers.Add(new Power(controller, cc, cc.CardWithoutReplacements.CurrentPowers.ElementAt(i), cc.UsePower(i), i, null, new CardSource(cc)));
                }
            }

            // Contributed powers
            foreach (CardController addsPowerController in this.GetCardControllersInListAndInPlay(CardControllerListType.AddsPowers, false))
            {
                // A contributor only adds powers when this card is visible to it; a null answer
                // from AskIfContributesPowersToCardController adds nothing.
                if (this.IsCardVisibleToCardSource(cc.Card, new CardSource(addsPowerController)))
                {
                    IEnumerable<Power> contributedPowers = addsPowerController.AskIfContributesPowersToCardController(cc);
                    if (contributedPowers != null)
                    {
                        using (IEnumerator<Power> power = contributedPowers.GetEnumerator())
                        {
                            while (power.MoveNext())
                            {
                                Power thePower = power.Current;
                                // The flag is set on each returned Power object itself; later use
                                // checks in GetUsablePowersThisTurn and HasPowerBeenUsedThisTurn
                                // rely on it.
                                thePower.IsContributionFromCardSource = true;
                                powers.Add(thePower);
                            }
                        }
                    }
                }
            }

            return powers;
        }


        /// <summary>
        /// Filters a registered controller list down to the cards that are currently active.
        /// Flipped cards are dropped unless they are characters, and the rest must be in play with
        /// game text. When includeInhibitorExeceptions is true, controllers that have inhibitor
        /// exceptions also pass. The result is lazy, so it reflects the state at enumeration time.
        /// </summary>
        private IEnumerable<CardController> GetCardControllersInListAndInPlay(CardControllerListType type, bool includeInhibitorExeceptions)
        {
            IEnumerable<CardController> list = this._cardControllerLists[type].Where((CardController CC) => !CC.CardWithoutReplacements.IsFlipped || CC.CardWithoutReplacements.IsCharacter);
            if (includeInhibitorExeceptions)
                list = list.Where((CardController CC) => CC.CardWithoutReplacements.IsInPlayAndHasGameText || _inhibitorExceptions.Keys.Contains(CC));
            else
                list = list.Where((CardController CC) => CC.CardWithoutReplacements.IsInPlayAndHasGameText);

            return list;
        }

        private IEnumerable<StatusEffectController> GetStatusEffectControllersInList(CardControllerListType type)
        {
            // Delegates to the status effect manager, which owns these lists.
            return this._statusEffectManager.GetStatusEffectControllersInList(type);
        }


        /// <summary>
        /// Counts this turn's use-power journal entries that refer to the same power, then asks the
        /// status effect manager whether that many uses still allow reuse. The power counts as used
        /// only when it has matching entries and reuse is refused.
        /// </summary>
        private bool HasPowerBeenUsedThisTurn(Power power)
        {
            List<UsePowerJournalEntry> journalEntries = Game.Journal.UsePowerEntriesThisTurn().ToList();
            Func<UsePowerJournalEntry, bool> query = delegate (UsePowerJournalEntry p)
            {
                // Matching starts with the same underlying card; each later check runs only while
                // every earlier check has passed.
                bool matchesPower = power.CardController.CardWithoutReplacements == p.CardWithPower;
                // For contributed powers from cards with a SharedIdentifier, an entry from another
                // card with the same SharedIdentifier also matches.
                if (!matchesPower && power.CardController.CardWithoutReplacements.SharedIdentifier != null && power.IsContributionFromCardSource)
                {
                    // This is a trick which allows powers to be grouped together and not reused even if a different iteration of the card is providing them.
                    // This has the added bonus of matching up powers that have been redirected.
                    matchesPower = power.CardController.CardWithoutReplacements.SharedIdentifier == p.CardWithPower.SharedIdentifier;
                }
                if (matchesPower)
                {
                    // Only journal entries whose NumberOfUses is zero are counted as prior uses.
                    matchesPower = p.NumberOfUses == 0;
                }
                if (matchesPower)
                {
                    matchesPower = power.Index == p.PowerIndex;
                }
                if (matchesPower)
                {
                    matchesPower = power.IsContributionFromCardSource == p.IsContributionFromCardSource;
                }
                if (matchesPower)
                {
                    // The entry must also record the same hero as the one this power would be
                    // attributed to.
                    matchesPower = power.TurnTakerController.ToHero().HeroTurnTaker == p.PowerUser;
                }
                if (matchesPower)
                {
                    if (!power.IsContributionFromCardSource)
                    {
                        // Play indices are compared only when both the card and the entry have
                        // one; if either is missing, the earlier matches stand.
                        if (matchesPower && power.CardController.CardWithoutReplacements.PlayIndex.HasValue && p.CardWithPowerPlayIndex.HasValue)
                        {
                            matchesPower = power.CardController.CardWithoutReplacements.PlayIndex.Value == p.CardWithPowerPlayIndex.Value;
                        }
                    }
                    else
                    {
                        // For a contributed power, the entry must name the same contributing card.
                        // Its play index is also compared when both sides have one.
                        matchesPower = p.CardSource == power.CardSource.Card;
                        if (power.CardSource != null && power.CardSource.Card.PlayIndex.HasValue && p.CardSourcePlayIndex.HasValue)
                        {
                            matchesPower &= power.CardSource.Card.PlayIndex.Value == p.CardSourcePlayIndex.Value;
                        }
                    }
                }
                return matchesPower;
            };
            var powerUsages = journalEntries.Where(query).Count();
            if (powerUsages > 0)
            {
                // For example, a power with one matching entry counts as unused if a status effect
                // answers that it can be reused after one use.
                return !this._statusEffectManager.AskIfPowerCanBeReused(power, powerUsages);
            }
            return false;
        }

        public IEnumerator ImmediatelyEndTurn(TurnTakerController ttc, CardSource cardSource = null)
        {
            // Nothing happens unless this turn taker is the active one and the turn is not already
            // in its End phase.
            if (ttc.TurnTaker.IsActiveTurnTaker)
            {
                if (this.ActiveTurnPhase.Phase != Phase.End)
                {
                    ImmediatelyEndTurnAction a = null;
                    if (cardSource != null)
                        a = new ImmediatelyEndTurnAction(cardSource);
                    else
                        a = new ImmediatelyEndTurnAction(this);

                    IEnumerator doActionE = this.DoAction(a);
                    if (this.UseUnityCoroutines)
                        yield return this.StartCoroutine(doActionE);
                    else
                    {
                        this.ExhaustCoroutine(doActionE);
                        yield return null;
                    }
                }
            }
            yield break;
        }

        public IEnumerator ImmuneToDamage(DealDamageAction action, CardSource cardSource)
        {
            // The immunity action is created only for damage that can still be dealt; otherwise
            // the method just yields null.
            if (action.CanDealDamage)
            {
                ImmuneToDamageAction a = null;
                if (cardSource != null)
                    a = new ImmuneToDamageAction(cardSource, action);
                else
                    a = new ImmuneToDamageAction(this, action);

                IEnumerator immuneE = DoAction(a);
                if (UseUnityCoroutines)
                    yield return StartCoroutine(immuneE);
                else
                {
                    ExhaustCoroutine(immuneE);
                    yield return null;
                }
            }
            yield return null;
        }

        /// <summary>
        /// Wraps the increase in an IncreaseDamageAction so that it runs through DoAction like any
        /// other action; isNemesisEffect is stored on the action.
        /// </summary>
        public IEnumerator IncreaseDamage(DealDamageAction dealDamage, int amountToIncrease, bool isNemesisEffect = false, CardSource cardSource = null)
        {
            IncreaseDamageAction a = null;
            if (cardSource != null)
                a = new IncreaseDamageAction(cardSource, dealDamage, amountToIncrease, isNemesisEffect);
            else
                a = new IncreaseDamageAction(this, dealDamage, amountToIncrease, isNemesisEffect);

            IEnumerator increaseDamageEnumerator = DoAction(a);
            if (UseUnityCoroutines)
                yield return StartCoroutine(increaseDamageEnumerator);
            else
            {
                ExhaustCoroutine(increaseDamageEnumerator);
                yield return null;
            }
        }

        public IEnumerator IncreaseDamage(DealDamageAction dealDamage, Func<DealDamageAction, int> dynamicAmountToIncrease, CardSource cardSource = null)
        {
            // The dynamic amount is computed once, from the damage action's state when this
            // coroutine runs. For example, a function that returns 2 behaves like
            // IncreaseDamage(dealDamage, 2). isNemesisEffect is always false in this overload.
            IEnumerator e = IncreaseDamage(dealDamage, dynamicAmountToIncrease.Invoke(dealDamage), false, cardSource);
            if (UseUnityCoroutines)
                yield return StartCoroutine(e);
            else
            {
                ExhaustCoroutine(e);
                yield return null;
            }
        }

        /// <summary>
        /// Builds an IncreaseHPGainAction for the given heal and amount, then runs it through
        /// DoAction.
        /// </summary>
        public IEnumerator IncreaseHPGain(GainHPAction gainHP, int amountToIncrease, CardSource cardSource = null)
        {
            IncreaseHPGainAction a = null;
            if (cardSource != null)
                a = new IncreaseHPGainAction(cardSource, gainHP, amountToIncrease);
            else
                a = new IncreaseHPGainAction(this, gainHP, amountToIncrease);

            IEnumerator e = DoAction(a);
            if (UseUnityCoroutines)
                yield return StartCoroutine(e);
            else
            {
                ExhaustCoroutine(e);
                yield return null;
            }
        }

        /// <summary>
        /// Builds a ReduceHPGainAction for the given heal and amount, then runs it through
        /// DoAction.
        /// </summary>
        public IEnumerator ReduceHPGain(GainHPAction gainHP, int amountToReduce, CardSource cardSource = null)
        {
            ReduceHPGainAction a = null;
            if (cardSource != null)
                a = new ReduceHPGainAction(cardSource, gainHP, amountToReduce);
            else
                a = new ReduceHPGainAction(this, gainHP, amountToReduce);

            IEnumerator e = DoAction(a);
            if (UseUnityCoroutines)
                yield return StartCoroutine(e);
            else
            {
                ExhaustCoroutine(e);
                yield return null;
            }
        }

        /// <summary>
        /// Builds an IncreasePhaseActionCountAction for the given phase and amount, then runs it
        /// through DoAction.
        /// </summary>
        public IEnumerator IncreasePhaseActionCount(TurnPhase phase, int amount, CardSource cardSource)
        {
            IncreasePhaseActionCountAction a = null;
            if (cardSource != null)
                a = new IncreasePhaseActionCountAction(cardSource, phase, amount);
            else
                a = new IncreasePhaseActionCountAction(this, phase, amount);

            IEnumerator doActionE = DoAction(a);
            if (UseUnityCoroutines)
                yield return StartCoroutine(doActionE);
            else
            {
                ExhaustCoroutine(doActionE);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Builds an IncreasePowerNumberOfUsesAction for the given power and amount, then runs it
        /// through DoAction.
        /// </summary>
        public IEnumerator IncreasePowerNumberOfUses(Power power, int amount, CardSource cardSource)
        {
            IncreasePowerNumberOfUsesAction a = null;
            if (cardSource != null)
                a = new IncreasePowerNumberOfUsesAction(cardSource, power, amount);
            else
                a = new IncreasePowerNumberOfUsesAction(this, power, amount);

            IEnumerator doActionE = DoAction(a);
            if (UseUnityCoroutines)
                yield return StartCoroutine(doActionE);
            else
            {
                ExhaustCoroutine(doActionE);
                yield return null;
            }
            yield break;
        }

        public bool IsCardInPlayAndNotUnderCard(string identifier)
        {
            // True when at least one real card with this identifier is in play and has game text;
            // Count() walks every match rather than stopping at the first.
            return this.FindCardsWhere((Card card) => (card.Identifier == identifier) && card.IsInPlayAndHasGameText, true).Count() > 0;
        }

        public bool IsInhibited(CardController cardController, GameAction action = null)
        {
            // The result is the conjunction of three conditions: AllowInhibitors is false, the
            // controller is in _inhibitors, and no exception predicate for it returns true.
            bool inhibited = !this.AllowInhibitors;
            inhibited &= _inhibitors.Contains(cardController);
            if (_inhibitorExceptions.ContainsKey(cardController))
            {
                foreach (Func<GameAction, bool> inhibitorException in _inhibitorExceptions[cardController])
                {
                    // action may be null here; it is handed to each exception predicate as is, and
                    // any predicate returning true clears the result.
                    inhibited &= !inhibitorException(action);
                }
            }
            return inhibited;
        }

        /// <summary>
        /// Builds a MakeDamageIrreducibleAction for the given damage, then runs it through
        /// DoAction.
        /// </summary>
        public IEnumerator MakeDamageIrreducible(DealDamageAction action, CardSource cardSource)
        {
            MakeDamageIrreducibleAction a = null;
            if (cardSource != null)
                a = new MakeDamageIrreducibleAction(cardSource, action);
            else
                a = new MakeDamageIrreducibleAction(this, action);

            IEnumerator e = DoAction(a);
            if (UseUnityCoroutines)
                yield return StartCoroutine(e);
            else
            {
                ExhaustCoroutine(e);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Builds a MakeDamageUnincreasableAction for the given damage, then runs it through
        /// DoAction.
        /// </summary>
        public IEnumerator MakeDamageUnincreasable(DealDamageAction action, CardSource cardSource)
        {
            MakeDamageUnincreasableAction a = null;
            if (cardSource != null)
                a = new MakeDamageUnincreasableAction(cardSource, action);
            else
                a = new MakeDamageUnincreasableAction(this, action);

            IEnumerator e = DoAction(a);
            if (UseUnityCoroutines)
                yield return StartCoroutine(e);
            else
            {
                ExhaustCoroutine(e);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Builds a MakeDamageNotRedirectableAction for the given damage, then runs it through
        /// DoAction.
        /// </summary>
        public IEnumerator MakeDamageNotRedirectable(DealDamageAction dd, CardSource cardSource)
        {
            MakeDamageNotRedirectableAction a = null;
            if (cardSource != null)
                a = new MakeDamageNotRedirectableAction(cardSource, dd);
            else
                a = new MakeDamageNotRedirectableAction(this, dd);

            IEnumerator e = DoAction(a);
            if (UseUnityCoroutines)
                yield return StartCoroutine(e);
            else
            {
                ExhaustCoroutine(e);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Runs a decision as a MakeDecisionAction, in one of three ways. It is marked cancelled
        /// when the action is not allowed, handled as a preview in PreviewMode, and otherwise
        /// performed for real with fast coroutines turned off.
        /// </summary>
        public IEnumerator MakeDecisionAction(IDecision decision, bool canBeCancelled = true)
        {
            // When the trigger manager still holds a most recently selected damage type, that type
            // is copied into the decision and no action is created.
            if (decision is SelectDamageTypeDecision && this._triggerManager.MostRecentlySelectedDamageType.HasValue)
            {
                (decision as SelectDamageTypeDecision).SelectedDamageType = this._triggerManager.MostRecentlySelectedDamageType;
                yield break;
            }

            MakeDecisionAction decisionAction;
            if (decision.CardSource != null)
                decisionAction = new MakeDecisionAction(decision.CardSource, decision, canBeCancelled);
            else
                decisionAction = new MakeDecisionAction(this, decision, canBeCancelled);

            if (!this.CanPerformAction(decisionAction))
                decisionAction.Decision.WasCancelled = true;
            else if (this.PreviewMode)
            {
                // In pretend mode, the action is only recorded into the current damage preview,
                // and only while that preview's result is still knowable.
                if (this._triggerManager.CurrentDamagePreviewResult.IsResultKnowable && this.PretendMode)
                    this._triggerManager.CurrentDamagePreviewResult.AddAction(decisionAction);
                if (!PretendMode)
                {
                    // Outside pretend mode, the preview runs the decision through DoPretendAction
                    // instead of DoAction.
                    IEnumerator doActionE = DoPretendAction(decisionAction);
                    if (UseUnityCoroutines)
                        yield return StartCoroutine(doActionE);
                    else
                    {
                        ExhaustCoroutine(doActionE);
                        yield return null;
                    }
                }

                // A successful decision marks the preview's result as unknowable, because the
                // outcome then depends on a choice.
                if (decisionAction.IsSuccessful)
                    this._triggerManager.CurrentDamagePreviewResult.IsResultKnowable = false;
            }
            else
            {
                Log.Debug(LogName.ControllerDebug, "Making sure ForceFastCoroutines is off for a decision.");
                // The push and the pop after the action must stay paired, so that the
                // fast-coroutine setting is restored to its earlier value once the decision
                // finishes.
                PushFastCoroutines(false);
                IEnumerator doActionE = DoAction(decisionAction);
                if (UseUnityCoroutines)
                    yield return StartCoroutine(doActionE);
                else
                {
                    ExhaustCoroutine(doActionE);
                    yield return null;
                }
                Log.Debug(LogName.ControllerDebug, "Setting ForceFastCoroutines back to " + PeekFastCoroutines() + " after the decision.");
                PopFastCoroutines();
            }
            yield break;

        }

        public IEnumerator MakeDecisionEvent(IDecision decision)
        {
            // When no invoker is set, the method ends without yielding.
            if (this.OnMakeDecisionsInvoker != null)
            {
                IEnumerator e = this.OnMakeDecisionsInvoker(decision);
                if (UseUnityCoroutines)
                    yield return this.StartCoroutine(e);
                else
                {
                    this.ExhaustCoroutine(e);
                    yield return null;
                }
            }
            yield break;
        }

    }
}
