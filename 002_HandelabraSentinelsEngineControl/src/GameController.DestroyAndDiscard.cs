/*
 * Destroys and discards cards, ranks turn takers for most-or-fewest effects, checks whether the
 * highest or lowest hit points are unique, and builds damage previews. Each destroy or discard
 * becomes a game action run through DoAction. Each coroutine step follows one pattern: under Unity
 * coroutines the nested enumerator is yielded through StartCoroutine, and otherwise it is run to
 * completion with ExhaustCoroutine and then a single null is yielded. The bulk destroy and discard
 * methods build a SelectCardsDecision and call the single-card method once per selected card.
 * Damage previews run DealDamage inside a preview mode that collects results into a list shared
 * with the trigger manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public partial class GameController
    {
        /// <summary>
        /// True only for a non-null card that is a target and is in play with game text; the null
        /// check comes first, so the other properties are never read on null.
        /// </summary>
        private bool IsTargetable(Card target)
        {
            return target != null && target.IsTarget && target.IsInPlayAndHasGameText;
        }

        public IEnumerator DestroyCard(CardController cardToDestroy, List<DestroyCardAction> storedResults = null, string overrideOutput = null, bool? showOutput = null, GameAction actionSource = null, Card responsibleCard = null, Location overrideDestroyLocation = null, Func<IEnumerator> postDestroyAction = null, CardSource cardSource = null)
        {
            // The indestructibility checks, the message titles and the in-play test all use the
            // underlying card without replacements, not the controller's current card.
            Card card = cardToDestroy.CardWithoutReplacements;

            // There are two sources of indestructibility. A card controller is checked first, and
            // a status effect is used only when no controller applies.
            CardController indestructibleCard = DoesAnyCardControllerMakeAnotherCardIndestructible(card);
            Card villainEscapedCard = DoesAnyStatusEffectControllerMakeACardIndestructible(card);
            if (indestructibleCard != null)
            {
                // The wording depends on whether the card protects itself ("X is indestructible.")
                // or another card protects it ("Y made X indestructible.").
                string message = indestructibleCard == cardToDestroy ? card.Title + " is indestructible." : indestructibleCard.CardWithoutReplacements.Title + " made " + card.Title + " indestructible.";

                // In this branch no DestroyCardAction is created. So storedResults gets nothing
                // and the game-over checks below do not run.
                IEnumerator e = SendMessageAction(message, Priority.Medium, new CardSource(indestructibleCard), null, false);
                // Under Unity the nested coroutine is yielded. Otherwise it is run to completion
                // right here, and one null is yielded so the caller still sees a step.
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(e);
                }
                else
                {
                    ExhaustCoroutine(e);
                    yield return null;
                }
            }
            else if (villainEscapedCard != null)
            {
                // This check compares against the underlying card itself, because the
                // status-effect lookup returns a Card rather than a controller.
                string message = villainEscapedCard == card ? card.Title + " is indestructible." : villainEscapedCard.Title + " made " + card.Title + " indestructible.";

                IEnumerator e = SendMessageAction(message, Priority.Medium, new CardSource(FindCardController(villainEscapedCard)), null, false);
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(e);
                }
                else
                {
                    ExhaustCoroutine(e);
                    yield return null;
                }
            }
            else if (cardToDestroy != null && !cardToDestroy.IsBeingDestroyed && card.IsInPlay)
            {
                DestroyCardAction destroyAction;
                // The action is attributed to the given card source when there is one, and to the
                // controller itself otherwise.
                if (cardSource != null)
                {
                    destroyAction = new DestroyCardAction(cardSource, cardToDestroy, overrideOutput, actionSource, responsibleCard);
                }
                else
                {
                    destroyAction = new DestroyCardAction(this, cardToDestroy, overrideOutput, actionSource, responsibleCard);
                }
                destroyAction.ShowOutput = showOutput;

                if (overrideDestroyLocation != null)
                {
                    // When an override location is given, it replaces the usual post-destroy
                    // destination.
                    destroyAction.SetPostDestroyDestination(overrideDestroyLocation);
                }
                if (postDestroyAction != null)
                {
                    // The follow-up action is registered with the card source's controller as its
                    // owner, or with null when no card source was passed.
                    destroyAction.AddAfterDestroyedAction(postDestroyAction, cardSource != null ? cardSource.CardController : null);
                }

                IEnumerator actionEnumerator = DoAction(destroyAction);
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(actionEnumerator);
                }
                else
                {
                    ExhaustCoroutine(actionEnumerator);
                    yield return null;
                }

                // The action is appended only after DoAction has finished. Callers therefore see
                // it in its final state.
                if (storedResults != null)
                {
                    storedResults.Add(destroyAction);
                }

                // This runs after every destroy that reaches this point. If AllHeroes is empty,
                // All returns true and the heroes' defeat is declared.
                if (AllHeroes.All(hero => hero.IsIncapacitatedOrOutOfGame))
                {
                    string message = "All heroes have been defeated.";
                    IEnumerator gameOverE = GameOver(EndingResult.HeroesDestroyedDefeat, message);
                    if (UseUnityCoroutines)
                    {
                        yield return StartCoroutine(gameOverE);
                    }
                    else
                    {
                        ExhaustCoroutine(gameOverE);
                        yield return null;
                    }
                }
                // This check is independent of the heroes check above, so both game-over
                // coroutines can run after a single destroy.
                if (this.Game.IsVillainTeamMode && this.FindVillainTurnTakerControllers(true).Count() == 0)
                {
                    string message = "All villain team members have been defeated!";
                    IEnumerator gameOverE = GameOver(EndingResult.VillainDestroyedVictory, message);
                    if (UseUnityCoroutines)
                    {
                        yield return StartCoroutine(gameOverE);
                    }
                    else
                    {
                        ExhaustCoroutine(gameOverE);
                        yield return null;
                    }
                }
            }
            yield break;
        }
        /// <summary>
        /// This overload can ask the hero first. It forwards to the plain overload, where
        /// showOutput and actionSource stay at their defaults.
        /// </summary>
        public IEnumerator DestroyCard(HeroTurnTakerController hero, CardController cardToDestroy, bool optional = true, List<DestroyCardAction> storedResults = null, string overrideOutput = null, IEnumerable<Card> associatedCards = null, Card responsibleCard = null, Location overrideDestroyLocation = null, Func<IEnumerator> postDestroyAction = null, CardSource cardSource = null)
        {
            YesNoCardDecision yesNo = null;
            // The hero is asked yes or no about the specific card, with associatedCards shown as
            // context. The answer is read back from yesNo below.
            if (optional)
            {
                yesNo = new YesNoCardDecision(this, hero, SelectionType.DestroyCard, cardToDestroy.Card, associatedCards: associatedCards, cardSource: cardSource);
                IEnumerator askYesNo = MakeDecisionAction(yesNo, true);

                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(askYesNo);
                }
                else
                {
                    ExhaustCoroutine(askYesNo);
                    yield return null;
                }
            }

            // When optional is false, yesNo stays null and no question is asked. In that case the
            // short-circuit skips DidAnswerYes and the card is destroyed directly.
            if (!optional || DidAnswerYes(yesNo))
            {
                IEnumerator destroyE = DestroyCard(cardToDestroy, storedResults, overrideOutput, responsibleCard: responsibleCard, overrideDestroyLocation: overrideDestroyLocation, postDestroyAction: postDestroyAction, cardSource: cardSource);
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(destroyE);
                }
                else
                {
                    ExhaustCoroutine(destroyE);
                    yield return null;
                }
            }
            yield break;
        }
        public IEnumerator DestroyCards(HeroTurnTakerController decisionMaker, LinqCardCriteria cardCriteria, bool autoDecide = false, List<DestroyCardAction> storedResults = null, bool? showOutput = null, Func<bool> cancelDecisionsIfTrue = null, CardSource cardSource = null)
        {
            // The caller's criteria are narrowed to cards that are in play, are not one-shots, and
            // are neither indestructible nor already being destroyed. Only these cards can be
            // chosen.
            LinqCardCriteria destructibleCriteria = new LinqCardCriteria((Card c) => c.IsInPlay && !c.IsOneShot && !IsCardIndestructible(c) && !IsCardBeingDestroyed(c) && cardCriteria.Criteria(c));
            // When at least one card qualifies, the player chooses. Otherwise the code falls
            // through to an explanatory message.
            if (FindCardsWhere(destructibleCriteria.Criteria, true).Count() > 0)
            {
                SelectCardsDecision selectCardsDecision = new SelectCardsDecision(this, decisionMaker, destructibleCriteria.Criteria, SelectionType.DestroyCard, null, false, null, false, true, false, null, null, null, null, cardSource);
                if (autoDecide)
                {
                    // With autoDecide set, the selection is made without asking the player.
                    selectCardsDecision.AutoDecide();
                }

                List<SelectCardDecision> storedSelectCardDecisions = new List<SelectCardDecision>();
                // Each selected card goes through the single-card DestroyCard. Indestructibility
                // and the game-over checks are therefore evaluated again for every card, and each
                // resulting action is appended to storedResults.
                IEnumerator selectAndDestroyE = SelectCardsAndDoAction(selectCardsDecision, (SelectCardDecision d) => DestroyCard(FindCardController(d.SelectedCard), storedResults, showOutput: showOutput, cardSource: cardSource), storedSelectCardDecisions, cancelDecisionsIfTrue, cardSource);
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(selectAndDestroyE);
                }
                else
                {
                    ExhaustCoroutine(selectAndDestroyE);
                    yield return null;
                }
                // Leaving here keeps the "nothing to destroy" message below from also being sent.
                yield break;
            }
            // The message is sent only when the criteria carry a provided description. Otherwise
            // nothing is reported.
            if (cardCriteria.Description != null && cardCriteria.DescriptionProvided)
            {
                // When there is no card source, the message names "GameController" as the one
                // destroying.
                string sourceTitle = (cardSource != null) ? cardSource.Card.Title : "GameController";
                string description = cardCriteria.GetDescription(true, null, null);
                string messageFormat = "There are no {0} for {1} to destroy.";

                // This query looks for matching cards that are blocked only by indestructibility.
                // Unlike the query above, it does not exclude one-shots.
                LinqCardCriteria indestructibleCriteria = new LinqCardCriteria((Card c) => c.IsInPlay && IsCardIndestructible(c) && !IsCardBeingDestroyed(c) && cardCriteria.Criteria(c));
                if (FindCardsWhere(indestructibleCriteria.Criteria, true).Count() > 0)
                {
                    // In both formats, {0} is the criteria description and {1} is the source
                    // title.
                    messageFormat = "{1} cannot destroy any {0} because they are indestructible.";
                }

                string message = string.Format(messageFormat, description, sourceTitle);
                IEnumerator e = SendMessageAction(message, Priority.Medium, cardSource, null, true);
                if (UseUnityCoroutines)
                {
                    yield return StartCoroutine(e);
                }
                else
                {
                    ExhaustCoroutine(e);
                    yield return null;
                }
                yield break;
            }
            yield break;
        }
        /// <summary>
        /// Fills storedResults with up to numberOfTurnTakers turn takers that have the highest or
        /// lowest valueFunc among those passing ttCriteria. Clear winners are added first, and ties
        /// at the cut-off are settled by auto-decision or by repeated selection. The slot counts
        /// assume storedResults starts empty, and ranking is used only as a minimum count of
        /// candidates.
        /// </summary>
        public IEnumerator DetermineTurnTakersWithMostOrFewest(bool most, int ranking, int numberOfTurnTakers, Func<TurnTaker, bool> ttCriteria, Func<TurnTaker, int> valueFunc, SelectionType mostFewestSelectionType, List<TurnTaker> storedResults, bool evenIfCannotDealDamage = false, CardSource cardSource = null, bool optional = false, GameAction gameAction = null)
        {
            IEnumerable<TurnTaker> orderedTurnTakers = null;

            if (most)
            {
                // LINQ ordering is stable, so turn takers with equal values keep their
                // AllTurnTakers order. The automatic tie-break relies on that order.
                orderedTurnTakers = from turnTaker in AllTurnTakers
                                    where ttCriteria(turnTaker)
                                    orderby valueFunc(turnTaker) descending
                                    select turnTaker;
            }
            else
            {
                orderedTurnTakers = from hero in AllTurnTakers
                                    where ttCriteria(hero)
                                    orderby valueFunc(hero) ascending
                                    select hero;
            }
            if (orderedTurnTakers.Count() > 0 && orderedTurnTakers.Count() >= ranking)
            {
                // The candidates that fit in the requested slots are taken, and the value of the
                // last one becomes the boundary. For example, with most, values A=5, B=3, C=3, D=1
                // and two slots, the slots are A and B and the boundary is 3.
                IEnumerable<TurnTaker> sortedTurnTakers = orderedTurnTakers.Take(numberOfTurnTakers);
                int ambiguousNumber = valueFunc(sortedTurnTakers.ElementAt(sortedTurnTakers.Count() - 1));
                // Only values strictly beyond the boundary are certain winners. In the example, A
                // (5 > 3) is added here and B is left for the tie handling.
                for (int i = 0; i < sortedTurnTakers.Count() - 1; i++)
                {
                    TurnTaker maxTurnTaker = sortedTurnTakers.ElementAt(i);
                    int rank = valueFunc(maxTurnTaker);

                    if ((most && rank > ambiguousNumber) ||
                        (!most && rank < ambiguousNumber))
                    {
                        storedResults.Add(maxTurnTaker);
                    }
                }
                // This gathers every candidate at the boundary value, including those outside the
                // taken slots. In the example that is B and C.
                List<TurnTaker> ambiguousTurnTakers = orderedTurnTakers.Where(tt => valueFunc(tt) == ambiguousNumber).ToList();
                // When all the tied candidates fit into the remaining slots, the taken slots are
                // copied as they are. Except keeps the clear winners from being added twice. With
                // one slot, A alone forms the boundary and is added here.
                if (ambiguousTurnTakers.Count() <= numberOfTurnTakers - storedResults.Count())
                {
                    storedResults.AddRange(sortedTurnTakers.Except(storedResults));
                }
                else if (ambiguousTurnTakers.Count() > 1)
                {
                    // When the decision can be made automatically, the remaining slots are filled
                    // from the tied candidates in their stable order.
                    if (ShouldAutoDecideTurnTakersWithMostFewest(gameAction, ambiguousTurnTakers, evenIfCannotDealDamage, cardSource))
                    {
                        for (int i = 0; storedResults.Count() < numberOfTurnTakers && i < ambiguousTurnTakers.Count(); i++)
                        {
                            storedResults.Add(ambiguousTurnTakers.ElementAt(i));
                        }
                    }
                    else
                    {
                        // Otherwise a player picks among the tied candidates, one slot at a time.
                        // In the example, B and C compete for the single slot left.
                        int sequence = 1;
                        while (ambiguousTurnTakers.Count() > 1 && storedResults.Count() < numberOfTurnTakers)
                        {
                            SelectTurnTakerDecision selectTurnTakerDecision = new SelectTurnTakerDecision(this, null, ambiguousTurnTakers, mostFewestSelectionType, optional, false, sequence, gameAction, null, null, cardSource);
                            // The ordinal tells the decision which position in the results is
                            // being chosen, such as the second one.
                            selectTurnTakerDecision.SelectionTypeOrdinal = storedResults.Count + 1;
                            // Only the selection itself matters here, so the action does nothing
                            // and the choice is read from the decision afterwards.
                            IEnumerator selectE = SelectTurnTakerAndDoAction(selectTurnTakerDecision, (TurnTaker tt) => DoNothing());
                            if (UseUnityCoroutines)
                            {
                                yield return StartCoroutine(selectE);
                            }
                            else
                            {
                                ExhaustCoroutine(selectE);
                                yield return null;
                            }
                            storedResults.Add(selectTurnTakerDecision.SelectedTurnTaker);
                            // The chosen turn taker is removed, so later rounds offer only the
                            // ones still tied.
                            ambiguousTurnTakers.Remove(selectTurnTakerDecision.SelectedTurnTaker);
                            sequence++;
                        }
                        // When exactly one tied candidate is left and a slot is still open, it is
                        // added without asking.
                        if (ambiguousTurnTakers.Count() == 1 && storedResults.Count() < numberOfTurnTakers)
                        {
                            storedResults.Add(ambiguousTurnTakers.FirstOrDefault());
                        }
                    }
                }
            }
            yield return null;
        }
        /// <summary>
        /// Ranks the distinct hit-point values of matching targets in play from highest down and
        /// picks the value at the given ranking, or the lowest distinct value when the ranking runs
        /// past the end. It then checks that exactly one target has that value. For example, with
        /// HP 10, 10 and 7, ranking 1 is false, ranking 2 is true, and ranking 5 falls back to 7
        /// and is true.
        /// </summary>
        public bool IsHighestHitPointsUnique(Func<Card, bool> criteria, int ranking = 1)
        {
            if (FindTargetsInPlay().Any(card => criteria(card)))
            {
                IOrderedEnumerable<int> range = (from card in FindTargetsInPlay()
                                                 where criteria(card)
                                                 select card.HitPoints.Value).Distinct<int>().OrderByDescending((int hp) => hp);

                int rank = ranking - 1;
                int highest;
                if (rank < range.Count())
                {
                    highest = range.ElementAt<int>(rank);
                }
                else
                {
                    highest = range.LastOrDefault<int>();
                }

                return FindTargetsInPlay().Where(card => criteria(card) && card.HitPoints.Value == highest).Count() == 1;
            }
            // When no targets match, the result is reported as unique.
            return true;
        }
        public bool IsLowestHitPointsUnique(Func<Card, bool> criteria)
        {
            if (FindTargetsInPlay().Any(card => criteria(card)))
            {
                // Targets that are about to be destroyed are ignored. With HP 2, 2 and 5, the
                // result is false, but it becomes true if one of the 2s will be destroyed.
                IEnumerable<Card> targets = FindTargetsInPlay().Where(card => criteria(card) && !WillBeDestroyed(card));
                if (!targets.Any())
                {
                    // When every matching target is about to be destroyed, the result is reported
                    // as unique.
                    return true;
                }
                int lowestHP = targets.Select(card => card.HitPoints.Value).Min();
                return targets.Where(
                                     card =>
                                     card.HitPoints.Value ==
                                     lowestHP
                ).Count() == 1;

            }
            return true;
        }

        public IEnumerable<DamagePreviewResult> GetDamagePreviewResults(SelectTargetDecision decision, Card target)
        {
            DamageSource damageSource = null;
            // The decision's damage source is used only when it is null or a card, so a non-card
            // source becomes null. For self-damage selections without a source, the target is made
            // its own source.
            if (decision.DamageSource == null || decision.DamageSource.IsCard)
            {
                damageSource = decision.DamageSource;
                if(damageSource == null && decision.SelectionType == SelectionType.DealDamageSelf)
                {
                    damageSource = new DamageSource(this, target);
                }
            }
            // The decision must have an Amount and a DamageType, because both are read with Value.
            return GetDamagePreviewResults(damageSource, target, decision.Amount.Value, null, decision.DamageType.Value, decision.IsIrreducible, decision.CardSource);
        }
        public IEnumerable<DamagePreviewResult> GetDamagePreviewResults(DamageSource damageSource, Card target, Func<Card, int?> amount, DamageType? type, bool isIrreducible = false, CardSource cardSource = null)
        {
            // Only a dynamic amount is supplied, so the fixed amount is passed as 0.
            return GetDamagePreviewResults(damageSource, target, 0, amount, type, isIrreducible, cardSource);
        }
        public IEnumerable<DamagePreviewResult> GetDamagePreviewResults(DealDamageAction dealDamage, Card target)
        {
            return GetDamagePreviewResults(dealDamage.DamageSource, target, dealDamage.Amount, dealDamage.DynamicAmount, dealDamage.DamageType, dealDamage.IsIrreducible, dealDamage.CardSource);
        }
        /// <summary>
        /// Damage is simulated rather than dealt. A fresh results list is handed to the trigger
        /// manager, so any trigger fired during the run records into it, and preview mode with
        /// forced fast coroutines is on for the whole simulation. PushFastCoroutines must be paired
        /// with the PopFastCoroutines further down.
        /// </summary>
        public IEnumerable<DamagePreviewResult> GetDamagePreviewResults(DamageSource damageSource, Card target, int amount, Func<Card, int?> dynamicAmount, DamageType? type, bool isIrreducible = false, CardSource cardSource = null)
        {
            _damagePreviewResults = new List<DamagePreviewResult>();

            AddActionsToPreview = true;
            PreviewMode = true;
            Log.Debug(LogName.Custom, "Now in preview mode, turning on ForceFastCoroutines.");
            PushFastCoroutines(true);

            _triggerManager.DamagePreviewResultList = _damagePreviewResults;
            // When no card source is given and the damage source is a card, a card source is built
            // from that card's controller.
            if(cardSource == null)
            {
                if(damageSource.IsCard)
                {
                    cardSource = new CardSource(FindCardController(damageSource.Card));
                }
            }
            if (type != null)
            {
                IEnumerator e = null;
                // A dynamic amount takes precedence over the fixed amount.
                if (dynamicAmount != null)
                {
                    e = DealDamage(damageSource, target, dynamicAmount, type.Value, isIrreducible, false, cardSource: cardSource);
                }
                else
                {
                    e = DealDamage(damageSource, target, amount, type.Value, isIrreducible, false, cardSource: cardSource);
                }
                if (e != null)
                {
                    // The simulation is always run synchronously, whatever UseUnityCoroutines is
                    // set to, so the results are complete before the method returns.
                    ExhaustCoroutine(e);
                }
            }
            else if (_damagePreviewResults.Count() > 0)
            {
                // With no damage type, the first collected result is marked as not knowable. It
                // receives a damage action flagged with an unknown damage type, and that action is
                // built with Cold.
                DamagePreviewResult result = _damagePreviewResults.First();
                result.IsResultKnowable = false;

                DealDamageAction damageAction;
                if (dynamicAmount != null)
                {
                    damageAction = new DealDamageAction(this, damageSource, target, dynamicAmount, DamageType.Cold, isIrreducible);
                }
                else
                {
                    damageAction = new DealDamageAction(this, damageSource, target, amount, DamageType.Cold, isIrreducible);
                }

                damageAction.UnknownDamageType = true;
                result.AddAction(damageAction);
            }

            // Preview mode is turned off and the fast-coroutine push is undone. The returned list
            // is the same instance the trigger manager still references.
            PreviewMode = false;
            Log.Debug(LogName.Custom, "Done previewing, turning off ForceFastCoroutines.");
            PopFastCoroutines();

            return _damagePreviewResults;
        }

        public IEnumerator DiscardCard(HeroTurnTakerController player, Card cardToDiscard, IEnumerable<IDecision> decisionSources, TurnTaker responsibleTurnTaker = null, List<DiscardCardAction> storedResults = null, CardSource cardSource = null)
        {
            // When no turn taker is named as responsible, the card's owner is used.
            if (responsibleTurnTaker == null)
            {
                responsibleTurnTaker = cardToDiscard.Owner;
            }

            DiscardCardAction discardAction = null;
            // The discard is attributed to the card source when one is given, and to the
            // controller otherwise.
            if (cardSource != null)
            {
                discardAction = new DiscardCardAction(cardSource, player, cardToDiscard, responsibleTurnTaker, decisionSources);
            }
            else
            {
                discardAction = new DiscardCardAction(this, player, cardToDiscard, responsibleTurnTaker, decisionSources);
            }

            // Unlike DestroyCard, this method records the action before DoAction runs it.
            if(storedResults != null)
            {
                storedResults.Add(discardAction);
            }

            IEnumerator discardCardE = DoAction(discardAction);
            if (UseUnityCoroutines)
            {
                yield return StartCoroutine(discardCardE);
            }
            else
            {
                ExhaustCoroutine(discardCardE);
                yield return null;
            }
        }
        /// <summary>
        /// The decision maker selects cards that match the criteria. Each selection discards that
        /// card, with the selection decision passed on as the decision source.
        /// </summary>
        public IEnumerator DiscardCards(HeroTurnTakerController decisionMaker, LinqCardCriteria cardCriteria, List<DiscardCardAction> storedResults = null, bool allowAutoDecide = true, CardSource cardSource = null)
        {
            SelectCardsDecision selectCardsDecision = new SelectCardsDecision(this, decisionMaker, cardCriteria.Criteria, SelectionType.DiscardCard, null, false, null, false, allowAutoDecide, false, cardSource: cardSource);
            IEnumerator selectAndDiscardE = SelectCardsAndDoAction(selectCardsDecision, (SelectCardDecision d) => DiscardCard(decisionMaker, d.SelectedCard, d.ToEnumerable<IDecision>(), storedResults: storedResults, cardSource: cardSource), cardSource: cardSource);
            if (UseUnityCoroutines)
            {
                yield return StartCoroutine(selectAndDiscardE);
            }
            else
            {
                ExhaustCoroutine(selectAndDiscardE);
                yield return null;
            }
        }
        /// <summary>
        /// The given cards are matched with Contains on every criteria check. A lazily evaluated
        /// sequence is therefore enumerated again each time a card is tested.
        /// </summary>
        public IEnumerator DiscardCards(HeroTurnTakerController decisionMaker, IEnumerable<Card> cards, List<DiscardCardAction> storedResults = null, bool allowAutoDecide = true, CardSource cardSource = null)
        {
            SelectCardsDecision selectCardsDecision = new SelectCardsDecision(this, decisionMaker, (Card c) => cards.Contains(c), SelectionType.DiscardCard, null, false, null, true, allowAutoDecide, false, cardSource: cardSource);
            // Each discard records into the shared storedResults, so the list ends up holding one
            // action per selected card.
            IEnumerator selectAndDiscardE = SelectCardsAndDoAction(selectCardsDecision, (SelectCardDecision d) => DiscardCard(decisionMaker, d.SelectedCard, d.ToEnumerable<IDecision>(), storedResults: storedResults, cardSource: cardSource), cardSource: cardSource);
            if (UseUnityCoroutines)
            {
                yield return StartCoroutine(selectAndDiscardE);
            }
            else
            {
                ExhaustCoroutine(selectAndDiscardE);
                yield return null;
            }
        }
    }
}
