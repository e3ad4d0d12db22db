/*
 * Coroutine routines that run powers, incapacitated abilities, activatable abilities, yes/no and
 * multi-player decisions, status effects and target removal by wrapping each in an action or
 * decision and handing it to DoAction or MakeDecisionAction. After a power or incapacitated
 * ability resolves, the routine counts it against the active turn phase's action allowance.
 * DetermineTargetWithLowestOrHighestHitPoints resolves "highest/lowest HP" picks, asking a player
 * only where tied cards straddle the cut-off. The private helpers build damage log text, advance
 * play to a given turn taker and list which turn takers cannot play cards, use powers or draw
 * cards. Every nested routine is run the same way: started as a Unity coroutine when
 * UseUnityCoroutines is set, otherwise drained at once with ExhaustCoroutine and followed by one
 * yielded null, so each step finishes before the next line runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller
{
    public partial class GameController
    {
        #region routines
        /// <summary>
        /// Performs the ability through a UseIncapacitatedAbilityAction, then counts one use toward
        /// an active UseIncapacitatedAbility phase of the ability's own turn taker, with no card
        /// source.
        /// </summary>
        public IEnumerator UseIncapacitatedAbility(IncapacitatedAbility abilityToUse)
        {
            var action = new UseIncapacitatedAbilityAction(this, abilityToUse);
            var usePowerE = DoAction(action);

            // Either branch fully finishes the action before the phase count is touched, so the
            // count is only raised after the ability resolved.
            if (UseUnityCoroutines)
            {
                yield return StartCoroutine(usePowerE);
            }
            else
            {
                ExhaustCoroutine(usePowerE);
                yield return null;
            }

            // Passing a null card source lets the count rise whenever the active phase is this
            // turn taker's UseIncapacitatedAbility phase and that phase has an action limit.
            IncreasePhaseActionUsedCountIfApplicable(null, Phase.UseIncapacitatedAbility, abilityToUse.HeroTurnTakerController.TurnTaker, false);
        }

        /// <summary>
        /// Routine to use an incapacitated hero's ability
        /// </summary>
        /// <param name="hero">The hero whose ability is to be used</param>
        /// <param name="abilityIndex">The index of the incapacitated ability to use</param>
        /// <returns></returns>
        public IEnumerator UseIncapacitatedAbility(HeroTurnTakerController hero, int abilityIndex)
        {
            // Wraps the index in an IncapacitatedAbility and delegates, so the phase count is
            // updated by the overload above.
            var abilityToUse = new IncapacitatedAbility(hero, abilityIndex);
            var usePowerE = UseIncapacitatedAbility(abilityToUse);

            if (UseUnityCoroutines)
            {
                yield return StartCoroutine(usePowerE);
            }
            else
            {
                ExhaustCoroutine(usePowerE);
                yield return null;
            }
        }

        /// <summary>
        /// Lets an incapacitated hero choose one of the abilities of their incapacitation card and uses
        /// it. The hero may decline.
        /// </summary>
        public IEnumerator SelectAndUseIncapacitatedAbility(HeroTurnTakerController hero)
        {
            // One choice per ability on the hero's incapacitation card, indexed from zero; a card
            // with three abilities yields choices 0, 1 and 2.
            var choices = Enumerable.Range(0, hero.IncapacitationCardController.Card.IncapacitatedAbilities.Count()).Select(i => new IncapacitatedAbility(hero, i)).ToList();
            var decision = new UseIncapacitatedAbilityDecision(this, hero, choices);
            var decisionE = MakeDecisionAction(decision);
            if (UseUnityCoroutines)
            {
                yield return StartCoroutine(decisionE);
            }
            else
            {
                ExhaustCoroutine(decisionE);
                yield return null;
            }

            // A null selection means the hero declined, and then no action runs and no phase use
            // is counted.
            if (decision.SelectedAbility != null)
            {
                var useE = UseIncapacitatedAbility(decision.SelectedAbility);
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(useE);
                }
                else
                {
                    ExhaustCoroutine(useE);
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Routine to use a power for a card in play from a card source. Cards in play which match the identifier are valid.
        /// </summary>
        /// <param name="cardIdentifier">Identifier of the card to use the power of</param>
        /// <param name="powerIndex">Zero-indexed power to use</param>
        /// <param name="cardSource">Optional source of the card to use its power.</param>
        /// <returns></returns>
        public IEnumerator UsePower(string cardIdentifier, int powerIndex, CardSource cardSource = null)
        {
            // Looks the controller up by identifier, so whichever in-play card the lookup returns
            // is the one whose power is used.
            var card = FindCardController(cardIdentifier);
            // powerIndex indexes into CurrentPowers, which is zero-based. An index out of range
            // throws. The power's own source is built from the found card itself; the cardSource
            // argument is passed on to the action.
            var powerToUse = new Power(card.HeroTurnTakerController, card, card.Card.CurrentPowers.ElementAt(powerIndex), card.UsePower(powerIndex), powerIndex, null, new CardSource(card));

            // The action is marked as cancellable here, and the caller's cardSource decides whose
            // action it is.
            var usePowerE = UsePower(powerToUse, true, cardSource);

            if (UseUnityCoroutines)
            {
                yield return StartCoroutine(usePowerE);
            }
            else
            {
                ExhaustCoroutine(usePowerE);
                yield return null;
            }
        }

        /// <summary>
        /// Routine to use a power for a card in play from a card source. Cards in play which match the identifier are valid.
        /// </summary>
        /// <param name="card">card to use the power of</param>
        /// <param name="powerIndex">Zero-indexed power to use</param>
        /// <param name="cardSource">Optional source of the card to use its power.</param>
        /// <returns></returns>
        public IEnumerator UsePower(Card card, int powerIndex, bool canBeCancelled = true, CardSource cardSource = null)
        {
            // Unlike the identifier overload, the index here selects from
            // GetAllPowersForCardController, and ElementAt throws when the index is past the last
            // power.
            var cardController = FindCardController(card);
            var powerAction = GetAllPowersForCardController(cardController).ElementAt(powerIndex);
            var usePowerE = UsePower(powerAction, canBeCancelled, cardSource);

            if (UseUnityCoroutines)
            {
                yield return StartCoroutine(usePowerE);
            }
            else
            {
                ExhaustCoroutine(usePowerE);
                yield return null;
            }
        }

        /// <summary>
        /// Routine to use a power action.
        /// </summary>
        /// <param name="powerToUse"></param>
        /// <returns></returns>
        public IEnumerator UsePower(Power powerToUse, bool canBeCancelled = true, CardSource cardSource = null)
        {
            // The action is built from the card source when one is given, otherwise from the
            // controller itself, so triggers see the correct originator.
            var action = default(UsePowerAction);

            //Only the action should be able to modify cardSource.
            if (cardSource != null)
            {
                action = new UsePowerAction(cardSource, powerToUse, canBeCancelled);
            }
            else
            {
                action = new UsePowerAction(this, powerToUse, canBeCancelled);
            }

            // The use is fully resolved, including any cancellation, before the phase count below
            // is considered.
            var usePowerE = DoAction(action);

            if (UseUnityCoroutines)
            {
                yield return StartCoroutine(usePowerE);
            }
            else
            {
                ExhaustCoroutine(usePowerE);
                yield return null;
            }

            // A power with no turn taker controller leaves tt null, and then it can only match an
            // active phase that also has no turn taker.
            TurnTaker tt = null;
            if (powerToUse.TurnTakerController != null)
            {
                tt = powerToUse.TurnTakerController.TurnTaker;
            }

            // With a non-null cardSource the count only rises if the active phase overrides its
            // base count with matching cards; powers granted by other cards otherwise do not use
            // up the phase.
            IncreasePhaseActionUsedCountIfApplicable(cardSource, Phase.UsePower, tt, false);
        }

        /// <summary>
        /// Lets the hero choose and use up to numberOfPowers powers, one decision each. Only powers usable
        /// this turn that match powerCriteria are offered; with eliminateUsedPowers, powers already used
        /// this turn are left out. Declining, or having nothing to choose, ends the choosing; in the latter
        /// case showMessage tells that no usable power is left.
        /// </summary>
        public IEnumerator SelectAndUsePower(HeroTurnTakerController hero, bool optional = true, Func<Power, bool> powerCriteria = null, int numberOfPowers = 1, bool eliminateUsedPowers = true, List<UsePowerDecision> storedResults = null, bool showMessage = false, bool allowAnyHeroPower = false, bool allowReplacements = true, bool canBeCancelled = true, CardSource cardSource = null)
        {
            for (int i = 0; i < numberOfPowers; i++)
            {
                // The usable powers are recomputed on each pass, so with eliminateUsedPowers a
                // power chosen on an earlier pass drops out of the next list.
                IEnumerable<Power> powers = GetUsablePowersThisTurn(hero, eliminateUsedPowers, allowAnyHeroPower, allowReplacements, canBeCancelled, cardSource);
                if (powerCriteria != null)
                {
                    // ToList fixes the filtered list so the count check and the decision see the
                    // same powers.
                    powers = powers.Where(powerCriteria).ToList();
                }
                // If nothing is left, all remaining passes are skipped, even when numberOfPowers
                // asked for more.
                if (powers.Count() == 0)
                {
                    if (showMessage)
                    {
                        var messageE = SendMessageAction(hero.Name + " has no usable powers.", Priority.High, cardSource);
                        if (UseUnityCoroutines)
                        {
                            yield return StartCoroutine(messageE);
                        }
                        else
                        {
                            ExhaustCoroutine(messageE);
                            yield return null;
                        }
                    }
                    // Ends the whole routine, not just this pass; a caller asking for two powers
                    // with only one usable gets one.
                    yield break;
                }

                var decision = new UsePowerDecision(this, hero, powers, optional, cardSource);
                // The decision is stored before it is made, so a declined decision also reaches
                // storedResults with a null SelectedPower.
                if (storedResults != null)
                {
                    storedResults.Add(decision);
                }
                var decisionE = MakeDecisionAction(decision, canBeCancelled);
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(decisionE);
                }
                else
                {
                    ExhaustCoroutine(decisionE);
                    yield return null;
                }
                // Declining stops the loop, so later passes are never offered once the hero says
                // no.
                if (decision.SelectedPower == null)
                {
                    yield break;
                }

                // The same canBeCancelled and cardSource go to the power use, so phase counting
                // follows the rules of the Power overload above.
                var usePowerE = UsePower(decision.SelectedPower, canBeCancelled, cardSource);
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(usePowerE);
                }
                else
                {
                    ExhaustCoroutine(usePowerE);
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Like UsePower, the action belongs to the card source when given, else to the controller;
        /// unlike UsePower, no phase use is counted afterwards.
        /// </summary>
        public IEnumerator ActivateAbility(ActivatableAbility abilityToUse, CardSource cardSource = null)
        {
            var action = default(ActivateAbilityAction);

            if (cardSource != null)
            {
                action = new ActivateAbilityAction(cardSource, abilityToUse);
            }
            else
            {
                action = new ActivateAbilityAction(this, abilityToUse);
            }

            var activateE = DoAction(action);
            if (UseUnityCoroutines)
            {
                yield return StartCoroutine(activateE);
            }
            else
            {
                ExhaustCoroutine(activateE);
                yield return null;
            }
        }

        /// <summary>
        /// Lets the hero choose one ability under abilityKey among the cards in play that match
        /// cardCriteria, and activates it. With no such ability nothing is asked or stored.
        /// </summary>
        public IEnumerator SelectAndActivateAbility(HeroTurnTakerController hero, string abilityKey, LinqCardCriteria cardCriteria = null, List<ActivateAbilityDecision> storedResults = null, bool optional = false, CardSource cardSource = null)
        {
            // A null cardCriteria admits every ability found under abilityKey; ToList fixes the
            // set so the count and the decision agree.
            IEnumerable<ActivatableAbility> choices = GetActivatableAbilitiesInPlay(hero, abilityKey).Where(a => cardCriteria == null || cardCriteria.Criteria(a.CardController.Card)).ToList();
            if (choices.Count() > 0)
            {
                var decision = new ActivateAbilityDecision(this, hero, abilityKey, choices, optional, cardSource);
                // Stored before the decision is made, so callers can read a declined decision as
                // well.
                if (storedResults != null)
                {
                    storedResults.Add(decision);
                }
                var decisionE = MakeDecisionAction(decision);
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(decisionE);
                }
                else
                {
                    ExhaustCoroutine(decisionE);
                    yield return null;
                }

                // A null selection is a decline, valid only when optional was true; nothing is
                // activated then.
                if (decision.SelectedAbility != null)
                {
                    var activateE = ActivateAbility(decision.SelectedAbility, cardSource);
                    if (UseUnityCoroutines)
                    {
                        yield return StartCoroutine(activateE);
                    }
                    else
                    {
                        ExhaustCoroutine(activateE);
                        yield return null;
                    }
                }
            }
        }

        /// <summary>
        /// Only builds, stores and asks the decision; the caller reads the answer from
        /// storedResults or the decision afterwards.
        /// </summary>
        public IEnumerator MakeYesNoCardDecision(HeroTurnTakerController hero, SelectionType type, Card card, GameAction action = null, List<YesNoCardDecision> storedResults = null, IEnumerable<Card> associatedCards = null, CardSource cardSource = null)
        {
            var decision = new YesNoCardDecision(this, hero, type, card, action, associatedCards, cardSource);

            // Added before asking, so the caller's list holds the decision even if it is cancelled
            // or left unanswered.
            if (storedResults != null)
            {
                storedResults.Add(decision);
            }

            var yesNoE = MakeDecisionAction(decision, true);
            if (UseUnityCoroutines)
            {
                yield return StartCoroutine(yesNoE);
            }
            else
            {
                ExhaustCoroutine(yesNoE);
                yield return null;
            }
        }

        /// <summary>
        /// Asks one yes/no question unless it can be answered automatically, then runs yesAction or
        /// noAction with the deciding hero and the decision.
        /// </summary>
        private IEnumerator MakeYesNoDecision(YesNoDecision decision, System.Func<HeroTurnTakerController, YesNoDecision, IEnumerator> yesAction, System.Func<HeroTurnTakerController, YesNoDecision, IEnumerator> noAction)
        {
            // Only draw questions have an automatic answer; every other selection type always goes
            // to MakeDecisionAction.
            if (decision.SelectionType == SelectionType.DrawCard)
            {
                int drawAmount = 1;
                // For an amount decision the draw count is its Amount, which must hold a value
                // because .Value throws on an empty nullable.
                if (decision is YesNoAmountDecision)
                    drawAmount = (decision as YesNoAmountDecision).Amount.Value;
                // The DrawCardAction is built only to name the hero turn taker whose deck is
                // checked; it is never performed here.
                var drawCardAction = decision.CardSource == null ?
                    new DrawCardAction(this, decision.HeroTurnTakerController.HeroTurnTaker) :
                    new DrawCardAction(decision.CardSource, decision.HeroTurnTakerController.HeroTurnTaker);
                // When auto-drawing applies, the answer is set to yes without asking the player.
                if (ShouldAutoDrawCards(drawCardAction.HeroTurnTaker, drawAmount, true, false))
                {
                    decision.Answer = true;
                }
            }
            // If setting the answer left the decision completed, no question is asked; otherwise
            // it is put to the player.
            if (!decision.Completed)
            {
                var yesNoE = MakeDecisionAction(decision, true);
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(yesNoE);
                }
                else
                {
                    ExhaustCoroutine(yesNoE);
                    yield return null;
                }
            }

            IEnumerator route = null;
            // An unanswered decision runs neither route, and a null yesAction or noAction means
            // that answer does nothing further.
            if (decision.Answer.HasValue)
            {
                if (decision.Answer.Value && yesAction != null)
                {
                    route = yesAction(decision.HeroTurnTakerController, decision);
                }
                else if (!decision.Answer.Value && noAction != null)
                {
                    route = noAction(decision.HeroTurnTakerController, decision);
                }
            }

            if (route != null)
            {
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(route);
                }
                else
                {
                    ExhaustCoroutine(route);
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Each hero that matches heroCriteria gets the decision makeDecision builds for it, and all of them
        /// are asked together. Then yesAction or noAction runs for each answered decision, in turn order.
        /// </summary>
        public IEnumerator YesNoDoAction_ManyPlayers(Func<HeroTurnTakerController, bool> heroCriteria, Func<HeroTurnTakerController, YesNoDecision> makeDecision, Func<HeroTurnTakerController, YesNoDecision, IEnumerator> yesAction = null, Func<HeroTurnTakerController, YesNoDecision, IEnumerator> noAction = null, List<YesNoDecision> storedResults = null, SelectionType? selectionType = null, CardSource cardSource = null)
        {
            // makeDecision is called once per matching hero, in the order AllHeroControllers gives
            // them.
            List<IDecision> decisions = AllHeroControllers.Where(heroCriteria).Select(hero => (IDecision)makeDecision(hero)).ToList();
            var makeDecisionsE = MakeDecisions(decisions, selectionType, cardSource);
            if (UseUnityCoroutines)
            {
                yield return StartCoroutine(makeDecisionsE);
            }
            else
            {
                ExhaustCoroutine(makeDecisionsE);
                yield return null;
            }

            // Iterates the list after MakeDecisions, so decisions its action removed are neither
            // stored nor acted on; each item is a YesNoDecision because makeDecision built it.
            foreach (YesNoDecision decision in decisions)
            {
                // Unlike MakeYesNoCardDecision, results are stored only after all decisions have
                // been asked.
                if (storedResults != null)
                {
                    storedResults.Add(decision);
                }
                IEnumerator route = null;
                // Comparing the nullable Answer to true or false means an unanswered decision runs
                // no route.
                if (decision.Answer == true && yesAction != null)
                {
                    route = yesAction(decision.HeroTurnTakerController, decision);
                }
                else if (decision.Answer == false && noAction != null)
                {
                    route = noAction(decision.HeroTurnTakerController, decision);
                }
                if (route != null)
                {
                    if (UseUnityCoroutines)
                    {
                        yield return StartCoroutine(route);
                    }
                    else
                    {
                        ExhaustCoroutine(route);
                        yield return null;
                    }
                }
            }
        }

        /// <summary>
        /// Asks all the decisions at once through one MakeDecisionsAction. Its triggers may remove some of
        /// them first, so afterwards the list holds only the decisions that were put to the players.
        /// </summary>
        private IEnumerator MakeDecisions(List<IDecision> decisions, SelectionType? selectionType, CardSource cardSource)
        {
            // An empty list starts no action, so no triggers fire for it.
            if (decisions.Count() > 0)
            {
                var action = cardSource != null ? new MakeDecisionsAction(cardSource, decisions, selectionType) : new MakeDecisionsAction(this, decisions, selectionType);
                var makeDecisionsE = DoAction(action);
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(makeDecisionsE);
                }
                else
                {
                    ExhaustCoroutine(makeDecisionsE);
                    yield return null;
                }
            }
        }

        #region DealDamage
        /// <summary>
        /// Lets the hero pick any targetable card in play and sends the pending damage to it.
        /// </summary>
        protected IEnumerator SelectTargetAndRedirectDamage(HeroTurnTakerController hero, DealDamageAction dealDamage, bool optional = false, CardSource cardSource = null)
        {
            var selectedTargets = new List<SelectCardDecision>();

            // The DealDamageAction is passed along so the selection can show which damage is being
            // redirected.
            var selectTargetEnumerator = SelectCardAndStoreResults(hero, SelectionType.RedirectDamage,
                new LinqCardCriteria(card => this.IsTargetable(card), "targets in play"), selectedTargets, optional, false, dealDamage, cardSource);
            if (UseUnityCoroutines)
            {
                yield return StartCoroutine(selectTargetEnumerator);
            }
            else
            {
                ExhaustCoroutine(selectTargetEnumerator);
                yield return null;
            }

            // Nothing is stored when there are no targets, and then the damage is left alone.
            if (selectedTargets.Count() > 0)
            {
                var redirectEnumerator = RedirectDamage(dealDamage, selectedTargets.FirstOrDefault().SelectedCard);

                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(redirectEnumerator);
                }
                else
                {
                    ExhaustCoroutine(redirectEnumerator);
                    yield return null;
                }
            }
        }

        #endregion

        /// <summary>
        /// The action is owned by the card source when one is given, otherwise by the controller,
        /// as with the other action wrappers here.
        /// </summary>
        public IEnumerator AddStatusEffect(StatusEffect effect, bool showMessage, CardSource cardSource)
        {
            var action = default(AddStatusEffectAction);

            if (cardSource != null)
            {
                action = new AddStatusEffectAction(cardSource, effect, showMessage);
            }
            else
            {
                action = new AddStatusEffectAction(this, effect, showMessage);
            }

            var addStatusE = DoAction(action);
            if (UseUnityCoroutines)
            {
                yield return StartCoroutine(addStatusE);
            }
            else
            {
                ExhaustCoroutine(addStatusE);
                yield return null;
            }
        }

        /// <summary>
        /// Writes the title of every card in play with game text to the debug log, one line each.
        /// </summary>
        private void DEBUG_PrintCardsInPlay()
        {
            this.FindCardsWhere((card) => card.IsInPlayAndHasGameText).ForEach((card) => Log.Debug(card.Title));
        }

        #region CleanupActions

        /// <summary>
        /// Runs the action's after-action routine, which is meant to follow its triggers, to
        /// completion before returning.
        /// </summary>
        private IEnumerator CleanupAction(GameAction action)
        {
            var cleanupEnumerator = action.RunAfterActionAndAfterTriggers();

            if (UseUnityCoroutines)
            {
                yield return StartCoroutine(cleanupEnumerator);
            }
            else
            {
                ExhaustCoroutine(cleanupEnumerator);
                yield return null;
            }
        }

        #endregion

        #region HP
        /// <summary>
        /// Adds to storedResults the numberOfCardsNeeded cards starting at the 1-based ranking in
        /// orderedCards, which must already be sorted so the wanted extreme comes first. Cards
        /// strictly past the cut-off are added directly; ties at the cut-off are settled
        /// automatically, by taking them all, or by a player's choice.
        /// </summary>
        private IEnumerator DetermineTargetWithLowestOrHighestHitPoints(bool highest, IEnumerable<Card> orderedCards, int ranking,
            int numberOfCardsNeeded, List<Card> storedResults, GameAction gameAction = null, IEnumerable<DealDamageAction> dealDamageInfo = null,
            bool evenIfCannotDealDamage = false, bool optional = false, IEnumerator beforeDecisionAction = null, CardSource cardSource = null)
        {
            // A negative need is treated as zero, which makes the routine add nothing.
            if (numberOfCardsNeeded < 0)
            {
                numberOfCardsNeeded = 0;
            }

            // Ranking 3 over two cards fails this test, so nothing is added and no decision is
            // asked.
            if (numberOfCardsNeeded > 0 && orderedCards.Count() > 0 && orderedCards.Count() >= ranking)
            {
                // The window is the cards the ranking covers: ranking 2 with two needed over HP
                // [10, 8, 8, 5] gives [8, 8].
                IEnumerable<Card> validCards = orderedCards.Skip(ranking - 1).Take(numberOfCardsNeeded);

                // The last card in the window marks the cut-off; ties with its HP may lie both
                // inside and outside the window.
                Card ambiguousCard = validCards.LastOrDefault();
                if (ambiguousCard != null)
                {
                    int ambiguousHitPoints = ambiguousCard.HitPoints.Value;

                    //Add all of the cards that definitely fit the named rank, ignoring ties.
                    for (int i = 0; i < validCards.Count() - 1; i++)
                    {
                        Card card = validCards.ElementAt(i);
                        int cardHitPoints = card.HitPoints.Value;
                        // Only cards strictly beyond the cut-off HP are certain picks; each raises
                        // ranking so later prompts show the next position.
                        if ((highest && cardHitPoints > ambiguousHitPoints) || (!highest && cardHitPoints < ambiguousHitPoints))
                        {
                            storedResults.Add(card);
                            ranking++;
                        }
                    }

                    // Gathers every card in the whole ordered list with the cut-off HP, not just
                    // those inside the window.
                    List<Card> ambiguousCards = new List<Card>(orderedCards.Where((card) => card.HitPoints.Value == ambiguousHitPoints));
                    // Example, highest: HP [10, 8, 8, 8, 5], ranking 1, need 2. The 10 is added,
                    // leaving one slot for three 8s, so this test fails and a choice follows.
                    if (ambiguousCards.Count() <= numberOfCardsNeeded - storedResults.Count())
                    {
                        //ambiguous cards is small enough; no decision required, just add them in
                        storedResults.AddRange(ambiguousCards);
                    }
                    else if (ambiguousCards.Count() > 1) //if there's more than one ambiguous card, and there's no action that requires default; offer up a choice on the ambiguous cards
                    {
                        // When the pick cannot change the outcome, tied cards are taken in the
                        // order given instead of asking.
                        if (ShouldAutoDecideHighestLowestHP(gameAction, dealDamageInfo, ambiguousCards, evenIfCannotDealDamage, cardSource))
                        {
                            // Bound by numberOfCardsNeeded and the number of tied cards.
                            for (int i = 0; i < numberOfCardsNeeded && i < ambiguousCards.Count(); i++)
                            {
                                storedResults.Add(ambiguousCards.ElementAt(i));
                            }
                        }
                        else
                        {
                            // Set when the player makes no selection, which ends the questions.
                            bool decidedNone = false;

                            // Asks one card at a time until one tie is left, the need is met or
                            // the player declines; in the example one pick fills the second slot.
                            while (ambiguousCards.Count() > 1 && storedResults.Count() < numberOfCardsNeeded && !decidedNone)
                            {
                                if (beforeDecisionAction != null)
                                {
                                    if (UseUnityCoroutines)
                                    {
                                        yield return StartCoroutine(beforeDecisionAction);
                                    }
                                    else
                                    {
                                        ExhaustCoroutine(beforeDecisionAction);
                                        yield return null;
                                    }
                                }

                                var selectCardDecision = new List<SelectCardDecision>();
                                SelectionType selectReason = highest ? SelectionType.HighestHP : SelectionType.LowestHP;
                                // No hero is named, and the current ranking is passed so each
                                // prompt states which position is being chosen.
                                var selectE = SelectCardAndStoreResults(null, selectReason, ambiguousCards, selectCardDecision, optional, false, null, gameAction, dealDamageInfo, null, ranking, false, cardSource);
                                if (UseUnityCoroutines)
                                {
                                    yield return StartCoroutine(selectE);
                                }
                                else
                                {
                                    ExhaustCoroutine(selectE);
                                    yield return null;
                                }

                                SelectCardDecision decision = selectCardDecision.FirstOrDefault();
                                // The chosen card is moved from the tie list to the results, so it
                                // is not offered again.
                                if (decision != null && decision.SelectedCard != null)
                                {
                                    storedResults.Add(selectCardDecision.FirstOrDefault().SelectedCard);
                                    ambiguousCards.Remove(selectCardDecision.FirstOrDefault().SelectedCard);
                                    ranking++;
                                }
                                else
                                {
                                    // Declining leaves the remaining slots empty rather than
                                    // filling them.
                                    decidedNone = true;
                                }
                            }

                            //if there's only one, add it to the results unless the results are already filled
                            if (ambiguousCards.Count() == 1 && storedResults.Count() < numberOfCardsNeeded)
                            {
                                storedResults.Add(ambiguousCards.First());
                            }
                        }
                    }
                }
            }

            // The final yield keeps this a coroutine even when nothing was added.
            yield return null;
        }

        /// <summary>
        /// Returns true when which tied card is picked makes no difference, so the caller may
        /// choose without asking. A non-null CanDealDamage result is treated as the damage not
        /// happening.
        /// </summary>
        public bool ShouldAutoDecideHighestLowestHP(GameAction gameAction, IEnumerable<DealDamageAction> dealDamageInfo, List<Card> ambiguousCards, bool evenIfCannotDealDamage, CardSource cardSource)
        {
            if (gameAction != null)
            {
                if (gameAction is DealDamageAction)
                {
                    DamageSource damageSource = (gameAction as DealDamageAction).DamageSource;
                    // evenIfCannotDealDamage switches off the damage shortcut, so the player is
                    // asked even when the damage would not be dealt.
                    if (!evenIfCannotDealDamage)
                    {
                        if (damageSource != null)
                        {
                            // One source blocked means no tied target takes damage, so the choice
                            // is moot.
                            if (CanDealDamage(damageSource, true, cardSource) != null)
                            {
                                return true;
                            }
                        }
                        else //If there's no one causing damage for that action
                        {
                            //If none of them can deal damage
                            if (ambiguousCards.All(c => CanDealDamage(c, true, cardSource) != null))
                            {
                                return true;
                            }
                        }
                    }
                }
                else if (gameAction is GainHPAction)
                {
                    // Healing cannot change a target already at maximum HP, so when every tied
                    // card is full, any pick has the same result.
                    if (ambiguousCards.All(c => c.HitPoints.HasValue && c.MaximumHitPoints.HasValue && c.HitPoints.Value == c.MaximumHitPoints.Value))
                    {
                        return true;
                    }
                }
            }
            else if (dealDamageInfo != null && dealDamageInfo.FirstOrDefault() != null)
            {
                // Without an action, the first follow-up damage describes the damage, and only its
                // source is checked.
                if (CanDealDamage(dealDamageInfo.FirstOrDefault().DamageSource, true, cardSource) != null)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Like the HP version but for tied turn takers, and only a DealDamageAction whose source
        /// cannot deal damage lets the pick be automatic.
        /// </summary>
        public bool ShouldAutoDecideTurnTakersWithMostFewest(GameAction gameAction, List<TurnTaker> ambiguousTurnTakers, bool evenIfCannotDealDamage, CardSource cardSource)
        {
            if (gameAction is DealDamageAction)
            {
                DamageSource damageSource = (gameAction as DealDamageAction).DamageSource;
                if (!evenIfCannotDealDamage && damageSource != null)
                {
                    if (CanDealDamage(damageSource, true, cardSource) != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Removes the card's target status through a RemoveTargetAction owned by the card source
        /// when given, otherwise by the controller.
        /// </summary>
        public IEnumerator RemoveTarget(Card card, CardSource cardSource = null)
        {
            var action = default(RemoveTargetAction);

            if (cardSource != null)
            {
                action = new RemoveTargetAction(cardSource, card);
            }
            else
            {
                action = new RemoveTargetAction(this, card);
            }

            var removeTargetE = DoAction(action);
            if (UseUnityCoroutines)
            {
                yield return StartCoroutine(removeTargetE);
            }
            else
            {
                ExhaustCoroutine(removeTargetE);
                yield return null;
            }
        }

        /// <summary>
        /// A routine that yields once and does nothing, usable wherever an IEnumerator is required
        /// but no work is needed.
        /// </summary>
        public IEnumerator DoNothing()
        {
            //do nothing
            yield return null;
        }

        #endregion

        /// <summary>
        /// The action's CardSource must not be null, since its CardController is read directly.
        /// </summary>
        private bool IsInhibited(GameAction gameAction)
        {
            return _inhibitors.Contains(gameAction.CardSource.CardController);
        }

        #region Private Methods
        /// <summary>
        /// Logs a one-line preview of upcoming damage, naming the card that causes it, the source,
        /// the amounts and types, and how many targets.
        /// </summary>
        private void LogPreDamageMessage(CardSource cardSource, DamageSource source, int? amount, DamageType? damageType,
            bool isIrreducible, int numberOfTargets, int? requiredTargets, bool optional, Func<Card, int?> dynamicAmount = null, IEnumerable<DealDamageAction> followUpDealDamageInformation = null, int? sequenceIndex = null)
        {
            string message = "";

            // Marks the first step of a sequence whose card has a stored multi-instance target
            // count in MultipleInstancesOfDamageOutput.
            bool isFirstOfMultipleInstances = sequenceIndex.HasValue && sequenceIndex.Value == 1 && MultipleInstancesOfDamageOutput.ContainsKey(cardSource.Card);

            if (cardSource != null)
            {
                message += "(" + cardSource.Card.Title + ") ";
            }
            List<string> damageInstanceStrings = new List<string>();

            if (source != null)
            {
                // "may" or "will" follows optional, so an optional effect reads "X may deal".
                message += source.TitleOrName + " " + (optional ? "may" : "will") + " deal ";
            }
            else
            {
                message += "someone " + (optional ? "may" : "will") + " deal ";
            }

            damageInstanceStrings.Add(DamageMessageAmountAndTypeOutput(amount, dynamicAmount, damageType, isIrreducible));

            if (followUpDealDamageInformation != null)
            {
                foreach (var followup in followUpDealDamageInformation)
                {
                    // Each follow-up adds its own amount and type, with "?" for a follow-up whose
                    // type is unknown.
                    damageInstanceStrings.Add(DamageMessageAmountAndTypeOutput(followup.Amount, followup.DynamicAmount, followup.UnknownDamageType ? (DamageType?)null : followup.DamageType, followup.IsIrreducible));
                }

                //If we're trying to run the method from within an action performer decline when it shouldn't run
                if (sequenceIndex.HasValue)
                {
                    // Inside a damage sequence only the first step logs, using the stored target
                    // count; later steps return without any message.
                    if (isFirstOfMultipleInstances)
                    {
                        numberOfTargets = MultipleInstancesOfDamageOutput[cardSource.Card];
                    }
                    else
                    {
                        return;
                    }
                }
            }

            message += damageInstanceStrings.ToCommaList(true, false) + " damage to";
            // The range wording is shown only for more than one target: 0 required gives "up to 3
            // targets", 1 required gives "between 1 and 3 targets".
            if (requiredTargets.HasValue && numberOfTargets > 1 && !isFirstOfMultipleInstances) //If it's unknown how many cards will run, don't output that information.
            {
                if (requiredTargets.Value == 0)
                {
                    message += " up to";
                }
                else
                {
                    message += " between " + requiredTargets.Value + " and";
                }
            }

            // Singular for exactly one target, plural otherwise, including zero.
            string targetString = numberOfTargets + " target" + (numberOfTargets == 1 ? "" : "s");

            message += " " + targetString + ".";

            Log.Debug(LogName.Damage, message);
        }


        /// <summary>
        /// Formats one damage instance, such as amount 2, irreducible, fire type giving "2
        /// irreducible" plus the type name.
        /// </summary>
        private string DamageMessageAmountAndTypeOutput(int? amount, Func<Card, int?> dynamicAmount, DamageType? damageType, bool isIrreducible)
        {
            string str = "" + (amount);

            if (dynamicAmount != null)
            {
                // The dynamic amount is evaluated with no card; a null result prints "X",
                // otherwise its number replaces the fixed amount.
                int? variableAmount = dynamicAmount(null);
                if (variableAmount == null)
                {
                    str = "X";
                }
                else
                {
                    str = "" + variableAmount.Value;
                }
            }

            if (isIrreducible)
            {
                str += " irreducible";
            }

            if (damageType != null)
            {
                str += " " + damageType.Value;
            }
            else
            {
                str += " ?";
            }

            return str;
        }

        /// <summary>
        /// Raises the active phase's used count by one when the action fits that phase: same phase
        /// kind, same turn taker, a counted limit, not forced, and allowed by its card source.
        /// </summary>
        private void IncreasePhaseActionUsedCountIfApplicable(CardSource cardSource, Phase phase, TurnTaker turnTaker, bool isForcedAction = false)
        {
            if (ActiveTurnPhase != null)
            {
                // By default only actions with no card source count, so powers or plays granted by
                // other cards do not use up the phase.
                bool allowedByCardSource = (cardSource == null);
                // A use-power phase whose count depends on matching cards counts card-sourced
                // powers too.
                if (phase == Phase.UsePower)
                    if (ActiveTurnPhase.OverrideBaseCountWithNumberOfMatchingCards != null)
                        allowedByCardSource = true;

                // A phase with no action count, where GetPhaseActionCount has no value, is never
                // incremented.
                if (ActiveTurnPhase.Phase == phase && ActiveTurnPhase.TurnTaker == turnTaker && ActiveTurnPhase.GetPhaseActionCount().HasValue && allowedByCardSource && !isForcedAction)
                {
                    ActiveTurnPhase.PhaseActionCountUsed = (ActiveTurnPhase.PhaseActionCountUsed + 1);
                }
            }
        }

        /// <summary>
        /// Returns the card stopping the phase's turn taker from doing that phase's action, or null
        /// if none does.
        /// </summary>
        protected Card DoesAnyCardPreventPhaseAction(TurnPhase phase)
        {
            TurnTakerController turnTakerController = FindTurnTakerController(phase.TurnTaker);

            // Play, power and draw phases map to their action types; any other phase has no
            // preventing card.
            if (phase.IsPlayCard)
            {
                return DoesAnyCardPreventAction<PlayCardAction>(turnTakerController);
            }
            else if (phase.IsUsePower)
            {
                return DoesAnyCardPreventAction<UsePowerAction>(turnTakerController);
            }
            else if (phase.IsDrawCard)
            {
                return DoesAnyCardPreventAction<DrawCardAction>(turnTakerController);
            }

            return null;
        }

        /// <summary>
        /// Advances turn by turn until the given turn taker is active, stopping early if the game
        /// ends.
        /// </summary>
        private IEnumerator SetActiveTurnTaker(TurnTaker turnTaker)
        {
            // A turn taker not in this game leaves play where it is.
            if (this.Game.HasTurnTaker(turnTaker))
            {
                // Each pass skips the rest of the current turn, then enters the next turn's first
                // phase.
                while (this.Game.ActiveTurnTaker != turnTaker && !this.IsGameOver)
                {
                    var nextTurnEnumerator = SkipToNextTurn();
                    if (UseUnityCoroutines)
                    {
                        yield return StartCoroutine(nextTurnEnumerator);
                    }
                    else
                    {
                        ExhaustCoroutine(nextTurnEnumerator);
                        yield return null;
                    }

                    var nextE = EnterNextTurnPhase();
                    if (UseUnityCoroutines)
                    {
                        yield return StartCoroutine(nextE);
                    }
                    else
                    {
                        ExhaustCoroutine(nextE);
                        yield return null;
                    }
                }
            }
        }

        /// <summary>
        /// Every turn taker gets an entry, possibly empty, listing the phases it cannot perform
        /// right now.
        /// </summary>
        public Dictionary<TurnTakerController, List<Phase>> GetListOfActionsThatTurnTakersCannotPerform()
        {
            Dictionary<TurnTakerController, List<Phase>> dictionary = new Dictionary<TurnTakerController, List<Phase>>();
            foreach (var turnTakerController in TurnTakerControllers)
            {
                dictionary.Add(turnTakerController, new List<Phase>());

                //Determine if a player cannot play cards
                if (!turnTakerController.CanPlayCards)
                {
                    dictionary[turnTakerController].Add(Phase.PlayCard);
                }

                // Only heroes are checked for powers and draws; villains and environments can only
                // be listed as unable to play cards.
                if (turnTakerController.IsHero)
                {
                    HeroTurnTakerController heroTurnTakerController = turnTakerController.ToHero();
                    //Determine if the player cannot use powers
                    if (!CanUsePowers(heroTurnTakerController, null, true))
                    {
                        dictionary[turnTakerController].Add(Phase.UsePower);
                    }

                    //Determine if the player cannot draw cards
                    if (!CanDrawCards(heroTurnTakerController, null))
                    {
                        dictionary[turnTakerController].Add(Phase.DrawCard);
                    }
                }
            }

            return dictionary;
        }

        public List<string> GetListOfActionsThatTurnTakersCannotPerformAsStrings()
        {
            List<string> result = new List<string>();

            var dictionary = GetListOfActionsThatTurnTakersCannotPerform();

            //Get all heroes
            var heroPairs = dictionary.Where((entry) => entry.Key.IsHero);

            // Walks every Phase value, but only play, power and draw phases have text; all others
            // are skipped.
            foreach (Phase phase in GenericEnumerationExtensions.GetEnumerable<Phase>())
            {
                string phaseStrings = null;

                if (phase == Phase.PlayCard)
                {
                    phaseStrings = "play cards";
                }
                else if (phase == Phase.UsePower)
                {
                    phaseStrings = "use powers";
                }
                else if (phase == Phase.DrawCard)
                {
                    phaseStrings = "draw cards";
                }

                if (phaseStrings != null)
                {
                    var areAllHeroesDoomed = false;
                    // When every hero is blocked, one "Heroes cannot ..." line replaces the
                    // per-hero lines; with no heroes at all, All is true and the line is still
                    // added.
                    if (heroPairs.All((KeyValuePair<TurnTakerController, List<Phase>> entry) => entry.Value.Contains(phase)))
                    {
                        areAllHeroesDoomed = true;
                        result.Add("Heroes cannot " + phaseStrings);
                    }

                    foreach (var turnTakerController in dictionary.Keys)
                    {

                        // Non-heroes are always listed on their own; heroes are listed only when
                        // not all of them share the block.
                        if ((turnTakerController.IsHero && !areAllHeroesDoomed) || !turnTakerController.IsHero)
                        {
                            if (dictionary[turnTakerController].Contains(phase))
                            {
                                result.Add(turnTakerController.Name + " cannot " + phaseStrings);
                            }
                        }
                    }
                }
            }

            return result;
        }
        #endregion Private Methods
    }
}
