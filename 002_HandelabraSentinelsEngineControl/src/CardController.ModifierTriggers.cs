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
        /// Adds a trigger that redirects a DealDamageAction whose target matches the input criteria.
        /// </summary>
        protected ITrigger AddRedirectDamageTrigger(Func<DealDamageAction, bool> criteria, Func<Card> newTarget, bool optional = false)
        {
            // Each call runs RedirectDamage either as a coroutine handed back to the engine or,
            // when Unity coroutines are off, fully inline, returning DoNothing so the trigger
            // still gets an enumerator.
            Func<DealDamageAction, IEnumerator> actionResponse = delegate(DealDamageAction dealDamage) {
                // newTarget is evaluated again here, after the criteria check, so the card it
                // yields can differ from the one compared in the criteria if game state changed
                // between the two calls.
                IEnumerator redirectDamage = RedirectDamage(dealDamage, newTarget(), optional);
                if (this.UseUnityCoroutines)
                {
                    return redirectDamage;
                }
                this.GameController.ExhaustCoroutine(redirectDamage);
                return this.DoNothing();
            };


            // Excluding damage already aimed at the new target keeps the trigger from redirecting
            // damage onto the card it is already hitting, which would otherwise fire the response
            // for a no-op redirect.
            Func<DealDamageAction, bool> additionalCriteria = (DealDamageAction dd) => criteria(dd) && dd.Target != newTarget();


            // Registered as a Before trigger so the target is swapped before the damage resolves;
            // the optional flag is passed through both to the response and to the trigger itself.
            return AddTrigger<DealDamageAction>(additionalCriteria, actionResponse, TriggerType.RedirectDamage, TriggerTiming.Before, ActionDescription.Unspecified, false, true, optional);
        }

        /// <summary>
        /// Adds a trigger that redirects a DealDamageAction whose target matches the input criteria.
        /// </summary>
        protected ITrigger AddRedirectDamageTrigger(Func<DealDamageAction, bool> criteria, Func<DealDamageAction, Card> newTarget, bool optional = false)
        {
            // This overload lets the new target depend on the damage being dealt, for example
            // redirecting to a card chosen from the action's source.
            Func<DealDamageAction, IEnumerator> actionResponse = delegate(DealDamageAction dealDamage) {
                IEnumerator redirectDamage = RedirectDamage(dealDamage, newTarget(dealDamage), optional);
                if (this.UseUnityCoroutines)
                {
                    return redirectDamage;
                }
                this.GameController.ExhaustCoroutine(redirectDamage);
                return this.DoNothing();
            };


            // Unlike the fixed-target overload, no guard against redirecting to the current target
            // is added here, so the caller's criteria must exclude that case if it matters.
            return AddTrigger<DealDamageAction>(criteria, actionResponse, TriggerType.RedirectDamage, TriggerTiming.Before, ActionDescription.Unspecified, false, true, optional);
        }

        /// <summary>
        /// Adds a trigger that reduces a DealDamageAction that matches the input criteria.
        /// </summary>
        protected ITrigger AddReduceDamageTrigger(Func<DealDamageAction, bool> criteria, Func<DealDamageAction, IEnumerator> customResponse, Func<Card, bool> targetCriteria, bool oncePerTurn)
        {
            // The trigger is built with oncePerTurn as given and a fixed false for its other flag;
            // targetCriteria may be null and is passed on unchanged.
            ReduceDamageTrigger trigger = new ReduceDamageTrigger(GameController, criteria, targetCriteria, customResponse, oncePerTurn, false, GetCardSource());
            return AddTrigger(trigger);
        }

        /// <summary>
        /// Exactly one of amountToReduce and dynamicAmount is used: a non-null amountToReduce
        /// always wins, and dynamicAmount is consulted only when amountToReduce is null.
        /// </summary>
        protected ITrigger AddReduceDamageTrigger(Func<DealDamageAction, bool> criteria, int? amountToReduce, Func<DealDamageAction, int> dynamicAmount, Func<Card, bool> targetCriteria = null)
        {
            // Declared before the response so the closure can capture it; it is assigned once the
            // trigger exists and before any damage can reach the response, so ReduceDamage
            // receives the live trigger.
            ITrigger thisTrigger = null;

            Func<DealDamageAction, IEnumerator> customResponse = delegate(DealDamageAction dealDamage)
            {
                IEnumerator reduceDamageE = null;
                if (amountToReduce != null)
                {
                    // A fixed amount, such as 1, reduces every matching hit by that same value, so
                    // 3 damage becomes 2.
                    reduceDamageE = ReduceDamage(dealDamage, (int)amountToReduce, thisTrigger);
                }
                else
                {
                    // If both amountToReduce and dynamicAmount are null, this branch still passes
                    // the null delegate to ReduceDamage.
                    reduceDamageE = ReduceDamage(dealDamage, dynamicAmount, thisTrigger);
                }

                if (this.UseUnityCoroutines)
                {
                    return reduceDamageE;
                }
                this.GameController.ExhaustCoroutine(reduceDamageE);
                return this.DoNothing();
            };

            // Reduction triggers built here are never once per turn; use the overload taking
            // oncePerTurn for that.
            thisTrigger = AddReduceDamageTrigger(criteria, customResponse, targetCriteria, false);

            return thisTrigger;
        }

        protected ITrigger AddReduceDamageTrigger(Func<DealDamageAction, bool> criteria, Func<DealDamageAction, int> dynamicDamageAmount)
        {
            // Captured by the response closure and filled in below, so the reduction can name the
            // trigger that caused it.
            ITrigger thisTrigger = null;

            Func<DealDamageAction, IEnumerator> customResponse = delegate(DealDamageAction dealDamage)
            {
                IEnumerator reduceDamageE = ReduceDamage(dealDamage, dynamicDamageAmount, thisTrigger);

                if (this.UseUnityCoroutines)
                {
                    return reduceDamageE;
                }
                this.GameController.ExhaustCoroutine(reduceDamageE);
                return this.DoNothing();
            };

            // With a null targetCriteria the reduction applies based on criteria alone.
            thisTrigger = AddReduceDamageTrigger(criteria, customResponse, null, false);

            return thisTrigger;
        }

        protected ITrigger AddReduceDamageTrigger(Func<DealDamageAction, bool> criteria, Func<DealDamageAction, int> dynamicDamageAmount, Func<Card, bool> targetCriteria)
        {
            // Same self-reference pattern as the other overloads: the closure reads thisTrigger
            // only when damage is dealt, after assignment.
            ITrigger thisTrigger = null;

            Func<DealDamageAction, IEnumerator> customResponse = delegate(DealDamageAction dealDamage)
            {
                IEnumerator reduceDamageE = ReduceDamage(dealDamage, dynamicDamageAmount, thisTrigger);

                if (this.UseUnityCoroutines)
                {
                    return reduceDamageE;
                }
                this.GameController.ExhaustCoroutine(reduceDamageE);
                return this.DoNothing();
            };

            thisTrigger = AddReduceDamageTrigger(criteria, customResponse, targetCriteria, false);

            return thisTrigger;
        }

        protected ITrigger AddReduceDamageTrigger(Func<Card, bool> targetCriteria, int amount)
        {
            // Every damage action passes the action criteria here, so only targetCriteria decides
            // which hits are reduced, each by the fixed amount.
            return AddReduceDamageTrigger(dd => true, amount, null, targetCriteria);
        }

        protected ITrigger AddReduceDamageTrigger(Func<DealDamageAction, bool> criteria, int amount)
        {
            // Here the action criteria alone decide which hits are reduced, whatever the target.
            return AddReduceDamageTrigger(criteria, amount, null, null);
        }

        #region Coroutines

        /// <summary>
        /// This cancels the action and destroys the current card.
        /// </summary>
        protected IEnumerator PreventActionAndDestroyThisCardResponse(GameAction ga)
        {
            // Both enumerators are created up front, but nothing runs until they are started or
            // exhausted below; cancelling is kept ahead of destroying so the prevented action does
            // not resolve first.
            IEnumerator cancelResult = CancelAction(ga);
            IEnumerator destroyResult = DestroyCard(Card, false);
            if (this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(cancelResult);
                yield return this.GameController.StartCoroutine(destroyResult);
            }
            else
            {
                this.GameController.ExhaustCoroutine(cancelResult);
                this.GameController.ExhaustCoroutine(destroyResult);
                // Yields once so callers iterating this coroutine still see a step when the work
                // was done synchronously.
                yield return null;
            }
            yield break;
        }



        /// <summary>
        /// Adds a trigger that makes a DealDamageAction irreducible if it matches the input criteria.
        /// </summary>
        protected ITrigger AddMakeDamageIrreducibleTrigger(Func<DealDamageAction, bool> criteria)
        {
            Func<DealDamageAction, IEnumerator> actionResponse = delegate(DealDamageAction dealDamage)
            {
                IEnumerator makeIrreducible = MakeDamageIrreducible(dealDamage);
                if (this.UseUnityCoroutines)
                {
                    return makeIrreducible;
                }
                this.GameController.ExhaustCoroutine(makeIrreducible);
                return this.DoNothing();
            };

            // Runs before the damage resolves so later reductions see the action already marked
            // irreducible.
            return AddTrigger<DealDamageAction>(criteria, actionResponse, TriggerType.MakeDamageIrreducible, TriggerTiming.Before, ActionDescription.Unspecified, false, true, null, false);
        }

        /// <summary>
        /// Makes matching DealDamageActions non-redirectable
        /// </summary>
        protected ITrigger AddMakeDamageNotRedirectableTrigger(Func<DealDamageAction, bool> criteria)
        {
            Func<DealDamageAction, IEnumerator> actionResponse = delegate(DealDamageAction dd)
            {
                IEnumerator result = MakeDamageNotRedirectable(dd);
                if (this.UseUnityCoroutines)
                {
                    return result;
                }
                this.GameController.ExhaustCoroutine(result);
                return this.DoNothing();
            };
            // A Before trigger, so the flag is set ahead of any redirect triggers that respond to
            // the same damage.
            return AddTrigger<DealDamageAction>(criteria, actionResponse, TriggerType.MakeDamageNotRedirectable, TriggerTiming.Before, ActionDescription.Unspecified, false, true);
        }

        /// <summary>
        /// Adds a pair of triggers to cancel all redirect damage and redirect damage decision.
        /// Will prevent redirect damage from cards matching the input criteria.
        /// </summary>
        protected void AddCannotRedirectDamageTrigger(Func<Card, bool> cardCriteria)
        {
            // Two triggers are needed: one cancels redirects that are already actions, the other
            // cancels redirect choices before a player is asked to make them.
            AddTrigger<RedirectDamageAction>((RedirectDamageAction rd) => {
                // Redirects with no CardSource are never cancelled, because the criteria cannot be
                // applied without a card.
                return rd.CardSource != null && cardCriteria(rd.CardSource.Card);
            }, (RedirectDamageAction rd) => CancelAction(rd), TriggerType.CancelAction, TriggerTiming.Before, ActionDescription.Unspecified);
            AddTrigger<MakeDecisionAction>((MakeDecisionAction md) => {
                // Each link is null-checked because a decision may lack a card source or a card,
                // and cardCriteria is only called with a real card.
                return md.Decision != null && md.Decision.IsRedirectDecision && md.CardSource != null && md.CardSource.Card != null && cardCriteria(md.CardSource.Card);
            }, (MakeDecisionAction md) => CancelAction(md), TriggerType.CancelAction, TriggerTiming.Before, ActionDescription.Unspecified);

        }

        /// <summary>
        /// Adds a trigger to remove any decisions of the input SelectionType from
        /// the list of decisions to be made that have a HeroTurnTakerController that matches the input criteria. 
        /// </summary>
        protected void AddRemoveDecisionFromMakeDecisionsTrigger(SelectionType selectionType, Func<TurnTakerController, bool> criteria)
        {
            Func<MakeDecisionsAction, IEnumerator> remove = delegate(MakeDecisionsAction makeDecisions)
            {
                // Only decisions tied to a hero turn taker are removed; decisions with no
                // HeroTurnTakerController always stay.
                makeDecisions.RemoveDecisions((IDecision decision) => decision.SelectionType == selectionType && decision.HeroTurnTakerController != null && criteria(decision.HeroTurnTakerController));
                return DoNothing();
            };

            // The same predicate as the removal is used so the trigger fires only when at least
            // one decision would actually be removed.
            AddTrigger<MakeDecisionsAction>((MakeDecisionsAction makeDecisions) => makeDecisions.Decisions.Where((IDecision decision) => decision.SelectionType == selectionType && decision.HeroTurnTakerController != null && criteria(decision.HeroTurnTakerController)).Count() > 0, remove, TriggerType.RemoveDecision, TriggerTiming.Before);
        }

        /// <summary>
        /// Adds a trigger that removes a TurnTaker from a SelectTurnTakerDecision if the TurnTakerController
        /// of that TurnTaker matches the input criteria and the SelectionType of the decision matches the input selection type.
        /// </summary>
        protected void AddRemoveTurnTakerFromSelectTurnTakerDecisionTrigger(SelectionType selectionType, Func<TurnTakerController, bool> criteria)
        {
            Func<MakeDecisionAction, IEnumerator> removeTurnTaker = delegate(MakeDecisionAction makeDecision)
            {
                // The cast is guarded by the trigger criteria, which only passes actions whose
                // decision is a SelectTurnTakerDecision.
                SelectTurnTakerDecision selectTT = (SelectTurnTakerDecision)makeDecision.Decision;
                // Iterating from the end keeps indices valid while RemoveChoice shrinks the choice
                // list.
                for (int i = selectTT.Choices.Count() - 1; i >= 0; i--)
                {
                    TurnTaker tt = selectTT.Choices.ElementAt(i);
                    // criteria receives whatever controller the lookup returns for each choice, so
                    // it should cope with any turn taker in the list.
                    TurnTakerController ttController = this.GameController.FindTurnTakerController(tt);
                    if (criteria(ttController))
                    {
                        selectTT.RemoveChoice(tt);
                    }
                }

                // With every choice removed there is nothing left to pick, so the decision action
                // is cancelled rather than offered empty.
                if (selectTT.Choices.Count() == 0)
                {
                    IEnumerator cancelResult = CancelAction(makeDecision);
                    if (this.UseUnityCoroutines)
                    {
                        return cancelResult;
                    }
                    this.GameController.ExhaustCoroutine(cancelResult);
                    return this.DoNothing();
                }
                return this.DoNothing();
            };

            // Both trigger types are declared because the response may remove choices and, when
            // none remain, cancel the action.
            AddTrigger<MakeDecisionAction>((MakeDecisionAction makeDecision) => makeDecision.Decision is SelectTurnTakerDecision && makeDecision.Decision.SelectionType == selectionType, removeTurnTaker, new TriggerType[]
            {
                TriggerType.RemoveDecision,
                TriggerType.CancelAction
            }, TriggerTiming.Before);
        }

        /// <summary>
        /// Adds an after PhaseChangeAction trigger that checks that the enum at the start of the phase action is Phase.Start
        /// and that the action was changing to the phase of turnTakerCriteria.
        /// </summary>
        protected ITrigger AddStartOfTurnTrigger(Func<TurnTaker, bool> turnTakerCriteria, Func<PhaseChangeAction, IEnumerator> response, TriggerType triggerType)
        {
            return AddStartOfTurnTrigger(turnTakerCriteria, response, new TriggerType[] { triggerType });
        }

        protected ITrigger AddStartOfTurnTrigger(Func<TurnTaker, bool> turnTakerCriteria, Func<PhaseChangeAction, IEnumerator> response, TriggerType triggerType, Func<PhaseChangeAction, bool> additionalCriteria = null)
        {
            return AddStartOfTurnTrigger(turnTakerCriteria, response, new TriggerType[] { triggerType }, additionalCriteria);
        }

        protected ITrigger AddStartOfTurnTrigger(Func<TurnTaker, bool> turnTakerCriteria, Func<PhaseChangeAction, IEnumerator> response, IEnumerable<TriggerType> triggerTypes, Func<PhaseChangeAction, bool> additionalCriteria = null)
        {
            if (additionalCriteria == null)
            {
                // A missing extra condition becomes an always-true check, so only the turn taker
                // and phase decide.
                additionalCriteria = (PhaseChangeAction p) => true;
            }
            // Runs after the change into the Start phase, so effects happen once the new turn's
            // start phase is entered.
            return AddPhaseChangeTrigger(turnTakerCriteria, (Phase p) => p == Phase.Start, additionalCriteria, response, triggerTypes, TriggerTiming.After);
        }

        /// <summary>
        /// Moves each Card in the input cards to the destination Location.
        /// If you pass in a list for storedResults, the input IEnumerable of cards will be stored in it as a List of Cards.
        /// If you pass in true for useGameControllerAsSource, the CardSource on communications from within this method
        /// will have no CardController.
        /// </summary>
        protected IEnumerator BulkMoveCards(IEnumerable<Card> cardsToMove, Location destination, bool toBottom = false, List<Card> storedResults = null, bool useGameControllerAsSource = false, bool performBeforeDestroyActions = true, TurnTaker responsibleTurnTaker = null, bool isDiscard = false)
        {
            CardSource cardSource = GetCardSource();
            if (useGameControllerAsSource)
            {
                // A null CardSource makes the move appear to come from the game itself rather than
                // from this card.
                cardSource = null;
            }
            if (storedResults != null)
            {
                // The cards are recorded before the move runs, so storedResults lists what was
                // asked to move even if the move later fails or skips some. cardsToMove is also
                // enumerated again by the move, so a lazy sequence should give the same cards each
                // time.
                storedResults.AddRange(cardsToMove);
            }
            IEnumerator move = GameController.BulkMoveCards(TurnTakerController, cardsToMove, destination, toBottom, performBeforeDestroyActions, responsibleTurnTaker: responsibleTurnTaker, isDiscard: isDiscard, cardSource: cardSource);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(move);
            }
            else
            {
                GameController.ExhaustCoroutine(move);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Cancels next attempt to draw a card by any TurnTaker whose TurnTakerController
        /// matches the input criteria.
        /// </summary>
        protected void CannotDrawCards(Func<TurnTakerController, bool> criteria)
        {
            CannotPerformAction<DrawCardAction>(criteria, Phase.DrawCard, SelectionType.DrawCard);
        }

        /// <summary>
        /// Cancels next attempt to play a card by any TurnTaker whose TurnTakerController
        /// matches the input criteria.
        /// Can furthermore remove cards from being played if they match the input criteria
        /// as well using the CannotBePlayed method. If you wish to do this, you may pass a
        /// criteria function for cards (the funciton can take a Card and return a bool that
        /// indicates if the card matches the critera).
        /// </summary>
        protected void CannotPlayCards(Func<TurnTakerController, bool> criteria, Func<Card, bool> cardCriteria = null)
        {
            CannotPerformAction<PlayCardAction>(criteria, Phase.PlayCard, SelectionType.PlayCard);
            // cardCriteria defaults to null and is passed to CannotBePlayed unchanged.
            CannotBePlayed(cardCriteria);
        }

        /// <summary>
        /// Cancels the next attempt to use a power by any TurnTaker whose TurnTakerController
        /// matches the input criteria.
        /// </summary>
        protected void CannotUsePowers(Func<TurnTakerController, bool> criteria)
        {
            CannotPerformAction<UsePowerAction>(criteria, Phase.UsePower, SelectionType.UsePower);
        }

        /// <summary>
        /// Changes the ActionResponders of the given GameAction.
        /// </summary>
        protected IEnumerator ChangeActionResponders(GameAction action, Func<ITrigger, bool> responders)
        {
            IEnumerator changeResponderE = GameController.ChangeActionResponders(action, responders, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(changeResponderE);
            }
            else
            {
                GameController.ExhaustCoroutine(changeResponderE);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Changes the DamageType of a DealDamageAction to the input DamageType.
        /// </summary>
        protected IEnumerator ChangeDamageType(DealDamageAction dealDamage, DamageType newType)
        {
            IEnumerator changeTypeE = GameController.ChangeDamageType(dealDamage, newType, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(changeTypeE);
            }
            else
            {
                GameController.ExhaustCoroutine(changeTypeE);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Changes the maximum HP of the given Card.
        /// </summary>
        protected IEnumerator ChangeMaximumHP(Card card, int amount, bool alsoSetHP)
        {
            IEnumerator e = GameController.ChangeMaximumHP(card, amount, alsoSetHP, GetCardSource());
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
        /// Deals damage of the input DamageType based on the HeroTurnTakerController of this CardController.
        /// The damage will originate from the input card and go to targets that match the criteria. It will
        /// be a damage amount specified by the amount input. The damage can be made irreducible
        /// if the input specifies, and can be made optional (creating an optional select target decision)
        /// if the input specifies. You may pass in a List to store the results of the sending of this action.
        /// </summary>
        protected IEnumerator DealDamage(Card source, Func<Card, bool> targetCriteria, int amount, DamageType type, bool isIrreducible = false, bool optional = false, List<DealDamageAction> storedResults = null, IEnumerable<DealDamageAction> followUpDamageInformation = null, Func<DealDamageAction, IEnumerator> addStatusEffect = null, bool selectTargetsEvenIfCannotPerformAction = false, TargetInfo exceptFor = null, TargetInfo damageSourceInfo = null, bool evenIfCannotDealDamage = false)
        {
            // Hero cards make decisions through their own hero controller; other cards fall back
            // to DecisionMaker.
            HeroTurnTakerController decisionSource = (this.HeroTurnTakerController != null) ? this.HeroTurnTakerController : this.DecisionMaker;
            IEnumerator dealDamageE = GameController.DealDamage(decisionSource, source, targetCriteria, amount, type, isIrreducible, optional, storedResults, followUpDamageInformation, addStatusEffect, selectTargetsEvenIfCannotPerformAction, exceptFor, damageSourceInfo, evenIfCannotDealDamage, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(dealDamageE);
            }
            else
            {
                GameController.ExhaustCoroutine(dealDamageE);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Deals damage of the input DamageType based on the HeroTurnTakerController of this CardController.
        /// The damage will originate from the input card and go to targets that match the criteria. The damage will
        /// be a damage amount specified by the amount delegate input, which takes in the Card that is about to
        /// be damaged and takes out a nullable integer specifying how much damage to target that card. The damage can be made irreducible
        /// if the input specifies, and can be made optional (creating an optional select target decision)
        /// if the input specifies. You may pass in a List to store the results of the sending of this action.
        /// </summary>
        protected IEnumerator DealDamage(Card source, Func<Card, bool> targetCriteria, Func<Card, int?> amount, DamageType type, bool isIrreducible = false, bool optional = false, List<DealDamageAction> storedResults = null, Func<Card, IEnumerable<DealDamageAction>> dynamicFollowUpDamageInformation = null, Func<DealDamageAction, IEnumerator> addStatusEffect = null, bool selectTargetsEvenIfCannotDealDamage = false, Func<int> dynamicNumberOfTargets = null, TargetInfo damageSourceInfo = null)
        {
            HeroTurnTakerController decisionSource = (this.HeroTurnTakerController != null) ? this.HeroTurnTakerController : this.DecisionMaker;
            IEnumerator dealDamageE = GameController.DealDamage(decisionSource, source, targetCriteria, amount, type, isIrreducible, optional, storedResults, dynamicFollowUpDamageInformation, addStatusEffect, selectTargetsEvenIfCannotDealDamage, dynamicNumberOfTargets, damageSourceInfo, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(dealDamageE);
            }
            else
            {
                GameController.ExhaustCoroutine(dealDamageE);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Deals damage of the input DamageType based on the DamageSource. Damage will come from the
        /// input sources that match the criteria and target cards that match the target criteria specified.
        /// The damage will
        /// be a damage amount specified by the amount delegate input, which takes in the Card that is about to
        /// be damaged and takes out a nullable integer specifying how much damage to target that card. The damage can be made irreducible
        /// if the input specifies, and can be made optional (creating an optional select target decision)
        /// if the input specifies. You may pass in a List to store the results of the sending of this action.
        /// </summary>
        protected IEnumerator DealDamage(Func<Card, bool> sources, Func<Card, bool> targetCriteria, Func<Card, int?> amount, DamageType type, bool isIrreducible = false, bool optional = false, List<DealDamageAction> storedResults = null, Func<Card, IEnumerable<DealDamageAction>> dynamicFollowUpDamageInformation = null, Func<DealDamageAction, IEnumerator> addStatusEffect = null, bool selectTargetsEvenIfCannotDealDamage = false, Func<int> dynamicNumberOfTargets = null, TargetInfo damageSourceInfo = null)
        {
            // This overload always uses DecisionMaker, even when this card belongs to a hero.
            IEnumerator dealDamageE = GameController.DealDamage(this.DecisionMaker, sources, targetCriteria, amount, type, isIrreducible, optional, storedResults, dynamicFollowUpDamageInformation, addStatusEffect, selectTargetsEvenIfCannotDealDamage, dynamicNumberOfTargets, damageSourceInfo, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(dealDamageE);
            }
            else
            {
                GameController.ExhaustCoroutine(dealDamageE);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Deals damage from the input TurnTaker of the given DamageType an amount of damage specified by the input amount.
        /// </summary>
        protected IEnumerator DealDamage(TurnTaker source, Card target, int amount, DamageType type)
        {
            // The damage source is the turn taker itself rather than one of its cards; it is never
            // irreducible or optional.
            IEnumerator dealDamageE = GameController.DealDamage(new DamageSource(GameController, source), target, amount, type, false, false, null, null, null, null, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(dealDamageE);
            }
            else
            {
                GameController.ExhaustCoroutine(dealDamageE);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// This method stores results, just like the other DealDamage, but it has no criteria or decision based on the HeroTurnTakerController.
        /// </summary>
        protected IEnumerator DealDamage(Card source, Card target, int amount, DamageType type, bool isIrreducible = false, bool optional = false, bool isCounterDamage = false, Func<DealDamageAction, IEnumerator> addStatusEffect = null, List<DealDamageAction> storedResults = null, TargetInfo damageSourceInfo = null)
        {
            // Counter damage first posts a "reacts!" message for this card, then deals the damage.
            if (isCounterDamage)
            {
                IEnumerator messageE = GameController.SendMessageAction(Card.Title + " reacts!", Priority.Medium, GetCardSource(), new Card[] { Card }, false);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(messageE);
                }
                else
                {
                    GameController.ExhaustCoroutine(messageE);
                    yield return null;
                }
            }
            // No target selection happens here; the single target is hit directly and the results
            // go into storedResults when one is given.
            IEnumerator dealE = GameController.DealDamage(new DamageSource(GameController, source), target, amount, type, isIrreducible, optional, storedResults, addStatusEffect, damageSourceInfo, null, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(dealE);
            }
            else
            {
                GameController.ExhaustCoroutine(dealE);
                yield return null;
            }
            yield break;

        }

        /// <summary>
        /// Deals damage from one Card to another Card of the input type, an amount specified by the
        /// input delegate applied to the target.
        /// </summary>
        public IEnumerator DealDamage(Card source, Card target, Func<Card, int?> dynamicAmount, DamageType type, bool isIrreducible = false, bool optional = false, List<DealDamageAction> storedResults = null, Func<DealDamageAction, IEnumerator> addStatusEffect = null, TargetInfo damageSourceInfo = null)
        {
            IEnumerator dealE = GameController.DealDamage(new DamageSource(GameController, source), target, dynamicAmount, type, isIrreducible, optional, storedResults, addStatusEffect, damageSourceInfo, null, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(dealE);
            }
            else
            {
                GameController.ExhaustCoroutine(dealE);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// This method allows you to deal damage to the target with the highest hit points.
        /// </summary>
        protected IEnumerator DealDamageToHighestHP(Card source, int ranking, Func<Card, bool> targetCriteria, int amount, DamageType type, bool isIrreducible = false, bool optional = false, List<DealDamageAction> storedResults = null, int numberOfTargets = 1, Func<DealDamageAction, IEnumerator> addStatusEffect = null, TargetInfo damageSourceInfo = null, bool selectTargetEvenIfCannotDealDamage = false)
        {
            // The fixed amount and target count are wrapped as delegates so the dynamic overload
            // does the work; for example amount 2 gives every selected target 2.
            IEnumerator dealE = DealDamageToHighestHP(source, ranking, targetCriteria, (Card card) => amount, type, isIrreducible, optional, storedResults, () => numberOfTargets, addStatusEffect, damageSourceInfo, selectTargetEvenIfCannotDealDamage);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(dealE);
            }
            else
            {
                GameController.ExhaustCoroutine(dealE);
                yield return null;
            }
            yield break;
        }

        #endregion
    }
}
