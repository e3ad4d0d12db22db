using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller
{
    public partial class CardController
    {
        #region EventHandlers
        /// <summary>
        /// Builds the response for a phase-change trigger that deals damage. The target type picks
        /// the helper: highest HP, lowest HP, most cards in play, a player-selected target, or
        /// every target matching the criteria. The turnTaker argument is never read inside this
        /// method.
        /// </summary>
        private Func<PhaseChangeAction, IEnumerator> DealDamageOnPhaseChangeTrigger(TurnTaker turnTaker, Card damageSource, Func<Card, bool> targetCriteria, TargetType targetType, int amount, DamageType damageType, bool isIrreducible = false, bool optional = false, int highestLowestRanking = 1, int numberOfTargets = 1, List<DealDamageAction> storedResults = null, Func<Card, int?> dynamicAmount = null)
        {
            // The returned delegate ignores the phase change it receives. Each call builds a new
            // damage coroutine from the values captured here.
            return delegate(PhaseChangeAction phaseChange)
            {
                IEnumerator coroutine = null;

                if (targetType == TargetType.HighestHP)
                {
                    // If dynamicAmount is set, it supplies the damage per target and the fixed
                    // amount is never passed on.
                    if (dynamicAmount == null)
                    {
                        coroutine = DealDamageToHighestHP(damageSource, highestLowestRanking, targetCriteria, amount, damageType, isIrreducible, optional, storedResults, numberOfTargets);
                    }
                    else
                    {
                        // This overload takes the target count as a function. The lambda returns
                        // the captured numberOfTargets, so the count stays fixed for the whole
                        // trigger.
                        coroutine = DealDamageToHighestHP(damageSource, highestLowestRanking, targetCriteria, dynamicAmount, damageType, isIrreducible, optional, storedResults, () => { return numberOfTargets; });
                    }
                }
                else if (targetType == TargetType.LowestHP)
                {
                    if (dynamicAmount == null)
                    {
                        coroutine = DealDamageToLowestHP(damageSource, highestLowestRanking, targetCriteria, amount, damageType, isIrreducible, optional, storedResults, numberOfTargets);
                    }
                    else
                    {
                        coroutine = DealDamageToLowestHP(damageSource, highestLowestRanking, targetCriteria, dynamicAmount, damageType, isIrreducible, optional, storedResults, numberOfTargets);
                    }
                }
                else if (targetType == TargetType.MostCardsInPlay)
                {
                    // With no target criteria, a null LinqCardCriteria is passed on instead of one
                    // wrapping a null delegate.
                    LinqCardCriteria cardCriteria = null;
                    if (targetCriteria != null)
                    {
                        cardCriteria = new LinqCardCriteria(targetCriteria);
                    }
                    coroutine = DealDamageToMostCardsInPlay(damageSource, highestLowestRanking, cardCriteria, amount, damageType, isIrreducible, optional, storedResults, numberOfTargets);
                }
                else if (targetType == TargetType.SelectTarget)
                {
                    // A single target goes through the one-target selection call. Any other count,
                    // zero included, goes to the multi-target call below.
                    if (numberOfTargets == 1)
                    {
                        if (dynamicAmount == null)
                        {
                            coroutine = SelectTargetAndDealDamage(damageSource, amount, damageType, optional, isIrreducible, targetCriteria, null, storedResults);
                        }
                        else
                        {
                            coroutine = SelectTargetAndDealDamage(damageSource, dynamicAmount, damageType, optional, isIrreducible, targetCriteria, null, storedResults);
                        }
                    } else
                    {
                        // This counts the matching cards that are targets in play. When there are
                        // no more of them than numberOfTargets, the multi-target call is told to
                        // hit them all. For example, 2 valid targets with numberOfTargets 3 gives
                        // true.
                        int validTargetCount = FindCardsWhere(targetCriteria).Where(c => c.IsInPlay && c.IsTarget).Count();
                        // The multi-target call is given neither dynamicAmount nor storedResults,
                        // so callers get no stored results on this path.
                        coroutine = this.SelectTargetsAndDealDamage(damageSource, amount, damageType, numberOfTargets, optional, null, isIrreducible, validTargetCount <= numberOfTargets, false, targetCriteria);
                    }
                }
                else
                {
                    // Any target type not handled above damages every card matching
                    // targetCriteria.
                    coroutine = DealDamage(damageSource, targetCriteria, amount, damageType, isIrreducible, optional, storedResults);
                }


                // Under Unity the coroutine is handed back for the caller to run. Otherwise it is
                // run to completion here, and an empty coroutine is returned so the caller still
                // gets something it can enumerate.
                if (UseUnityCoroutines)
                {
                    return coroutine;
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                }
                return DoNothing();
            };
        }

        /// <summary>
        /// Overload for a single fixed target card. As with the overload above, turnTaker is not
        /// used.
        /// </summary>
        private Func<PhaseChangeAction, IEnumerator> DealDamageOnPhaseChangeTrigger(TurnTaker turnTaker, Card damageSource, Card target, int amount, DamageType damageType, bool isIrreducible = false, bool optional = false, List<DealDamageAction> storedResults = null)
        {
            return delegate(PhaseChangeAction phaseChange)
            {
                // The damage coroutine is built on each firing, so the state of the target at that
                // moment is used.
                IEnumerator coroutine = DealDamage(damageSource, target, amount, damageType, isIrreducible, optional, false, null, storedResults);

                if (UseUnityCoroutines)
                {
                    return coroutine;
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                }
                return DoNothing();
            };
        }

        /// <summary>
        /// Returns both registered triggers so the caller can track or remove them together.
        /// </summary>
        protected List<ITrigger> AddTargetEntersPlayTrigger(Func<Card, bool> criteria, Func<Card, IEnumerator> response, TriggerType triggerType, TriggerTiming triggerTiming, bool isConditional = false, bool outOfPlayTrigger = false)
        {
            List<ITrigger> triggers = new List<ITrigger>();

            // Add a target entering play trigger, which will fire when a card that is not yet a target in play becomes one.
            ITrigger targetEntersTrigger = AddTrigger<TargetEntersPlayAction>(tep => criteria(tep.TargetEnteringPlay),
                tep => response(tep.TargetEnteringPlay), triggerType, triggerTiming, ActionDescription.Unspecified, isConditional, outOfPlayTrigger: outOfPlayTrigger);

            // Add a record of it into the list of triggers
            triggers.Add(targetEntersTrigger);


            // Add a card entering play trigger, which will fire when a matching target card enters play
            ITrigger cardEntersTrigger = AddTrigger<CardEntersPlayAction>(cep => criteria(cep.CardEnteringPlay) && cep.CardEnteringPlay.IsTarget,
                cep => response(cep.CardEnteringPlay), triggerType, triggerTiming, ActionDescription.Unspecified, isConditional, outOfPlayTrigger: outOfPlayTrigger);

            // Add a record of it into the list too.
            triggers.Add(cardEntersTrigger);

            // Return the list of all such records made
            return triggers;
        }

        /// <summary>
        /// Same as the overload above, but takes several trigger types for both triggers.
        /// </summary>
        protected List<ITrigger> AddTargetEntersPlayTrigger(Func<Card, bool> criteria, Func<Card, IEnumerator> response, TriggerType[] triggerTypes, TriggerTiming triggerTiming, bool isConditional = false, bool outOfPlayTrigger = false)
        {
            List<ITrigger> triggers = new List<ITrigger>();

            // Add a target entering play trigger, which will fire when a card that is not yet a target in play becomes one.
            ITrigger targetEntersTrigger = AddTrigger<TargetEntersPlayAction>(tep => criteria(tep.TargetEnteringPlay),
                tep => response(tep.TargetEnteringPlay), triggerTypes, triggerTiming, isConditional: isConditional, outOfPlayTrigger: outOfPlayTrigger);

            // Add a record of it into the list of triggers
            triggers.Add(targetEntersTrigger);


            // Add a card entering play trigger, which will fire when a matching target card enters play
            ITrigger cardEntersTrigger = AddTrigger<CardEntersPlayAction>(cep => criteria(cep.CardEnteringPlay) && cep.CardEnteringPlay.IsTarget,
                cep => response(cep.CardEnteringPlay), triggerTypes, triggerTiming, isConditional: isConditional, outOfPlayTrigger: outOfPlayTrigger);

            // Add a record of it into the list too.
            triggers.Add(cardEntersTrigger);

            // Return the list of all such records made
            return triggers;
        }

        /// <summary>
        /// Registers triggers that destroy this card once the card it is next to stops being a
        /// valid host. This covers being moved out of play or under a card, a bulk move, being
        /// flipped face down, losing target status, and an isolated hero becoming hidden.
        /// doThisFirst runs before the destroy.
        /// </summary>
        protected void AddIfTheCardThatThisCardIsNextToLeavesPlayDestroyThisCardTrigger(IEnumerator doThisFirst = null)
        {
            // Triggers are only registered when this card sits in a location owned by a card. A
            // card not yet next to anything gets none of these triggers, even if it is placed next
            // to a card later.
            if (Card.Location.OwnerCard != null)
            {
                // If the card this card is next to is moved somewhere other than into play, destroy this card
                AddTrigger<MoveCardAction>(moveCard => IsThisCardNextToCard(moveCard.CardToMove) && !moveCard.Destination.IsInPlayAndNotUnderCard,
                    d => DestroyAfterNextToCardLeavesPlay(doThisFirst), TriggerType.DestroyCard, TriggerTiming.After);

                // Add a trigger for when a bunch of cards including the one this card is next to is moved
                AddTrigger<BulkMoveCardsAction>(bulkMove => bulkMove.CardsToMove.Where(c => IsThisCardNextToCard(c)).Count() > 0,
                    d => DestroyAfterNextToCardLeavesPlay(doThisFirst), TriggerType.DestroyCard, TriggerTiming.After);

                // If the card this card is next to is flipped face down, destroy this card
                AddTrigger<FlipCardAction>(flip => IsThisCardNextToCard(flip.CardToFlip.Card) && flip.CardToFlip.Card.IsFaceDownNonCharacter,
                    d => DestroyAfterNextToCardLeavesPlay(doThisFirst), TriggerType.DestroyCard, TriggerTiming.After);

                // If a card is removed from being a target, it's
                // as bad as leaving play for the card this card was next to,
                // and this card should be leaving play too since it is having nothing to be next to
                AddTrigger<RemoveTargetAction>(remove => IsThisCardNextToCard(remove.CardToRemoveTarget),
                    d => DestroyAfterNextToCardLeavesPlay(doThisFirst), TriggerType.DestroyCard, TriggerTiming.After);

                // If the card is removed from being a target, it's bad for the card this card was next to,
                // and this card should be leaving play too, since it is having nothing to be next to
                AddTrigger<BulkRemoveTargetsAction>(remove => GetCardThisCardIsNextTo() != null && remove.CardsToRemoveTargets.Contains(GetCardThisCardIsNextTo()),
                    d => DestroyAfterNextToCardLeavesPlay(doThisFirst), TriggerType.DestroyCard, TriggerTiming.After);

                // The isolated-hero check only applies when the host was a hero card at the time
                // the triggers were registered.
                if (Card.Location.OwnerCard.IsHero)
                {
                    // For cards next to heroes, if the card is isolated, and the hero character card is no longer visible,
                    // It's bad for the card this card was next to,
                    // and this card should be leaving play too since it is having nothing to be next to
                    AddTrigger<MoveCardAction>(move => GetCardThisCardIsNextTo() != null && move.CardToMove.Identifier == "IsolatedHero" && !GameController.IsCardVisibleToCardSource(GetCardThisCardIsNextTo(), GetCardSource()),
                        d => DestroyAfterNextToCardLeavesPlay(doThisFirst), TriggerType.DestroyCard, TriggerTiming.After);
                }
            }
        }

        /// <summary>
        /// Runs the optional preliminary step to completion before destroying this card. This keeps
        /// that step ordered ahead of the destruction in both coroutine modes.
        /// </summary>
        private IEnumerator DestroyAfterNextToCardLeavesPlay(IEnumerator doThisFirst)
        {
            if (doThisFirst != null)
            {
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(doThisFirst);
                }
                else
                {
                    GameController.ExhaustCoroutine(doThisFirst);
                    yield return null;
                }
            }
            // This card is always destroyed, even when doThisFirst is null.
            IEnumerator coroutine = DestroyCard(this.Card);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
        }

        /// <summary>
        /// Immunity is applied Before the damage resolves, so the response can act on the damage
        /// before it happens.
        /// </summary>
        protected ITrigger AddImmuneToDamageTrigger(Func<DealDamageAction, bool> dealDamageCriteria)
        {
            return AddTrigger<DealDamageAction>(dealDamageCriteria, ImmuneToDamageResponse, TriggerType.ImmuneToDamage, TriggerTiming.Before);
        }

        /// <summary>
        /// Convenience.
        /// Adds a trigger that increases damage dealt by the amountToIncrease, provided the given criteria is met.
        /// Or, alternatately, does nothing if nemesisCard is not null and there is an existing trigger with that
        /// nemesis card.
        /// </summary>
        /// <param name="criteria"></param>
        /// <param name="amountToIncrease"></param>
        /// <param name="nemesisCard"></param>
        protected ITrigger AddIncreaseDamageTrigger(Func<DealDamageAction, bool> criteria, int amountToIncrease, Card nemesisCard = null, TriggerPriority? priority = null)
        {
            // A nemesis increase is added only once. If any IncreaseDamageTrigger with the same
            // nemesis card already exists anywhere in the game, nothing is added and null is
            // returned, so callers must handle a null trigger.
            bool addTrigger = true;
            if (nemesisCard != null && GameController.FindTriggersWhere(t => t is IncreaseDamageTrigger && (t as IncreaseDamageTrigger).NemesisCard == nemesisCard).Count() > 0)
            {
                addTrigger = false;
            }

            if (addTrigger)
            {
                Func<DealDamageAction, IEnumerator> response = delegate (DealDamageAction dealDamage)
                {
                    // This flag only records whether a nemesis card was given. Both that and the
                    // amount are captured once when the trigger is created.
                    bool wasByNemesis = nemesisCard != null;

                    IEnumerator coroutine = IncreaseDamage(dealDamage, amountToIncrease, wasByNemesis);
                    if (UseUnityCoroutines)
                    {
                        return coroutine;
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(coroutine);
                    }
                    return DoNothing();
                };

                // A null priority is passed through as is. The nemesis card is stored on the
                // trigger so the duplicate check above can find it.
                IncreaseDamageTrigger trigger = new IncreaseDamageTrigger(this.GameController, criteria, response, nemesisCard, priority, GetCardSource());
                return AddTrigger(trigger);
            }

            return null;
        }

        /// <summary>
        /// Convenience.
        /// Adds a trigger that increases damage dealt by (based on the value of the expression)
        /// the amountToIncrease, provided the given criteria is met.
        /// </summary>
        /// <param name="criteria"></param>
        /// <param name="amountToIncrease"></param>
        protected ITrigger AddIncreaseDamageTrigger(Func<DealDamageAction, bool> criteria, Func<DealDamageAction, int> amountToIncrease)
        {
            // The amount is worked out from each damage action when it resolves, not when the
            // trigger is created.
            Func<DealDamageAction, IEnumerator> response = delegate (DealDamageAction dealDamage)
            {
                IEnumerator coroutine = IncreaseDamage(dealDamage, amountToIncrease);
                if (UseUnityCoroutines)
                {
                    return coroutine;
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                }
                return DoNothing();
            };

            // No nemesis card and no priority are set, so this overload is never blocked as a
            // duplicate.
            IncreaseDamageTrigger trigger = new IncreaseDamageTrigger(this.GameController, criteria, response, null, null, GetCardSource());
            return AddTrigger(trigger);
        }

        /// <summary>
        /// The hero gains additional actions this turn.
        /// </summary>
        /// <param name="turnTaker"></param>
        /// <param name="amount"></param>
        /// <param name="showMessage">A flag to turn of the message indicating these actions have been granted, useful when doing this sort of thing as an intermidiate action.</param>
        /// <returns></returns>
        protected IEnumerator AdditionalPhaseActionThisTurn(TurnTaker turnTaker, Phase phase, int amount, bool showMessage = true)
        {
            // An incapacitated or out-of-game hero gets nothing; the call only logs. A non-hero
            // turn taker always goes on to the grant below.
            if (turnTaker.IsHero && turnTaker.IsIncapacitatedOrOutOfGame)
            {
                Log.Debug("AdditionalPhaseActionThisTurn doing nothing since the hero is incapacitated or out of game.");
            }
            else
            {
                // We have to make a note of whether any intermidiate coroutines (a status effect or two) have effected this
                // By setting this array up
                List<bool> wasIncreased = new List<bool>();

                // We want to do this coroutine before seeing if we've already done a bunch of coroutines, so that the increase amount gets correctly added.
                IEnumerator increaseE = IncreasePhaseActionCountIfInPhase((TurnTaker tt) => tt == turnTaker, phase, amount, wasIncreased);
                // This must finish before wasIncreased is read, since the list is only filled by
                // this coroutine.
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(increaseE);
                }
                else
                {
                    GameController.ExhaustCoroutine(increaseE);
                    yield return null;
                }

                // Check if the phase action count was already increased. If not, either take the actions now
                // or add a status effect to do so. Only do one or the other.
                if (!wasIncreased.Any(b => b))
                {
                    TurnPhase currentTurnPhase = GameController.ActiveTurnPhase;
                    // If it is not this turn taker's turn, or the target phase has already passed,
                    // the extra actions are taken right away. Phase values are compared by their
                    // order, so for example a request for play card during the draw phase counts
                    // as passed.
                    if (currentTurnPhase.TurnTaker != turnTaker || currentTurnPhase.Phase > phase)
                    {
                        // This implies that this is something that happens 'now'
                        for (int i = 0; i < amount; i++)
                        {
                            // Do 'that' thing
                            IEnumerator doAction = null;

                            // Phases other than play card, use power and draw card leave doAction
                            // null. In that case the null is handed to the coroutine runner below
                            // without any check.
                            if (phase == Phase.PlayCard)
                            {
                                // Actions taken right away go through the controller of the
                                // turnTaker argument.
                                doAction = SelectAndPlayCardFromHand(GameController.FindHeroTurnTakerController(turnTaker.ToHero()), true, null, null, false, false, true);
                            }
                            else if (phase == Phase.UsePower)
                            {
                                doAction = SelectAndUsePower(GameController.FindHeroTurnTakerController(turnTaker.ToHero()), true, null, null, false, false, true);
                            }
                            else if (phase == Phase.DrawCard)
                            {
                                doAction = DrawCard(turnTaker.ToHero(), true, null, true);
                            }

                            if (UseUnityCoroutines)
                            {
                                yield return GameController.StartCoroutine(doAction);
                            }
                            else
                            {
                                GameController.ExhaustCoroutine(doAction);
                                yield return null;
                            }

                            doAction = null;
                        }
                    }
                    else
                    {
                        // The phase is still ahead this turn, so add a status effect that increases its action count then.
                        IncreasePhaseActionCountStatusEffect effect = new IncreasePhaseActionCountStatusEffect(amount);
                        // The effect is limited to the current round, so it cannot apply to the
                        // same phase in a later round.
                        effect.ToTurnPhaseCriteria.RoundNumber = Game.Round;
                        effect.ToTurnPhaseCriteria.Phase = phase;
                        effect.ToTurnPhaseCriteria.TurnTaker = turnTaker;

                        // Expires after that batch of phases
                        effect.ToTurnPhaseExpiryCriteria.NotTurnTaker = turnTaker;

                        // One use: it raises the phase's action count only once.
                        effect.NumberOfUses = 1;

                        IEnumerator effectE = AddStatusEffect(effect, showMessage);
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(effectE);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(effectE);
                            yield return null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets how many actions a phase allows from the number of cards matching criteriaAmount.
        /// On this card's own turn the count is changed directly, or through a status effect if the
        /// phase is still ahead. On another turn the actions are taken right away, less the ones
        /// already taken.
        /// </summary>
        protected IEnumerator SetPhaseActionCountThisTurn(TurnTaker tt, Phase phase, CardCriteria criteriaAmount)
        {
            if (tt.IsHero && tt.IsIncapacitatedOrOutOfGame)
            {
                Log.Debug("SetPhaseActionCountThisTurn doing nothing since the hero is incapacitated or out of game.");
            }
            // If the hero is the one taking actions right now, then changing the count is easy.
            else if (GameController.ActiveTurnPhase.TurnTaker == this.TurnTaker)
            {
                // The branch above compares the active turn taker with this card's TurnTaker, not
                // with tt. If the phase has already passed on this turn, nothing happens.
                if (GameController.ActiveTurnPhase.Phase == phase)
                {
                    // Do it now.
                    IEnumerator coroutine = SetPhaseActionCountBasedOnNumberOfMatchingCards(GameController.ActiveTurnPhase, criteriaAmount);

                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(coroutine);
                        yield return null;
                    }
                }
                // The phase is still ahead this turn, so set it up with a status effect.
                else if (GameController.ActiveTurnPhase.Phase < phase)
                {
                    SetPhaseActionCountBaseStatusEffect setPhaseEffect = new SetPhaseActionCountBaseStatusEffect();

                    // The status effect stays active from the start of the target phase until
                    // another turn taker's phase begins.
                    setPhaseEffect.ToTurnPhaseExpiryCriteria.NotTurnTaker = tt;

                    setPhaseEffect.FromTurnPhaseExpiryCriteria.TurnTaker = tt;
                    setPhaseEffect.FromTurnPhaseExpiryCriteria.Phase = phase;
                    setPhaseEffect.ToTurnPhaseCriteria.TurnTaker = tt;
                    setPhaseEffect.ToTurnPhaseCriteria.Phase = phase;

                    setPhaseEffect.AmountBasedOnNumberOfMatchingCardsCriteria = criteriaAmount;

                    IEnumerator coroutine = AddStatusEffect(setPhaseEffect);

                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(coroutine);
                        yield return null;
                    }
                }
            }
            // If we got this far, then its not the hero's turn, but we can set the difference.
            else
            {
                int actionsAlreadyTakenThisTurn = 0;
                string intro = null;


                if (phase == Phase.PlayCard)
                {
                    // Plays are credited through ResponsibleTurnTaker, while powers are matched
                    // against PowerUser.
                    actionsAlreadyTakenThisTurn = Journal.PlayCardEntriesThisTurn().Where(p => p.ResponsibleTurnTaker == TurnTaker).Count();
                    intro = "played " + actionsAlreadyTakenThisTurn + " " + actionsAlreadyTakenThisTurn.ToString_CardOrCards();
                }
                else if (phase == Phase.UsePower)
                {
                    actionsAlreadyTakenThisTurn = Journal.UsePowerEntriesThisTurn().Where(u => u.PowerUser == this.HeroTurnTaker).Count();
                    intro = "used " + actionsAlreadyTakenThisTurn + " " + actionsAlreadyTakenThisTurn.ToString_SingularOrPlural("power", "powers");
                }
                else if (phase == Phase.DrawCard)
                {
                    // The draw count includes only this hero's draws this turn.
                    actionsAlreadyTakenThisTurn = Journal.DrawCardEntriesThisTurn().Where(d => d.Hero == this.HeroTurnTaker).Count();
                    intro = "drawn " + actionsAlreadyTakenThisTurn + " " + actionsAlreadyTakenThisTurn.ToString_CardOrCards();
                }

                // Actions granted is the number of matching cards minus the actions already taken.
                // For example, 4 matching cards with 1 power already used leaves 3 more. If the
                // result is zero or negative, the loop below does not run.
                int numberOfActionsGranted = GameController.FindCardsWhere(criteriaAmount.GetExpression()).Count();
                numberOfActionsGranted -= actionsAlreadyTakenThisTurn;

                string fullMessage = null;

                // A message is sent only when some actions were already taken this turn.
                if (actionsAlreadyTakenThisTurn > 0)
                {
                    if (intro != null)
                    {
                        fullMessage = TurnTaker.Name + " has already " + intro + " this turn.";
                    }
                    else
                    {
                        fullMessage = TurnTaker.Name + " has already used " + actionsAlreadyTakenThisTurn + " this turn.";
                    }


                    if (numberOfActionsGranted > 0)
                    {
                        fullMessage += " " + numberOfActionsGranted + " " + numberOfActionsGranted.ToString_SingularOrPlural("action", "actions") + " " + numberOfActionsGranted.ToString_SingularOrPlural("remains", "remain") + ".";
                    }
                }

                if (fullMessage != null)
                {
                    IEnumerator message = SendMessage(fullMessage, Priority.High, null, true);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(message);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(message);
                        yield return null;
                    }
                }

                // From here, resolve a number of cards for the hero to get actions with equal to the number granted.
                for (int i = 0; i < numberOfActionsGranted; i++)
                {
                    IEnumerator doAction = null;

                    if (phase == Phase.PlayCard)
                    {
                        doAction = SelectAndPlayCardFromHand(HeroTurnTakerController, true, null, null, false, false, true);
                    }
                    else if (phase == Phase.UsePower)
                    {
                        doAction = this.SelectAndUsePower(HeroTurnTakerController, true, null, null, false, false, true);
                    }
                    else if (phase == Phase.DrawCard)
                    {
                        doAction = DrawCard(HeroTurnTakerController.HeroTurnTaker, true, null, true);
                    }

                    if (doAction != null)
                    {
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(doAction);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(doAction);
                            yield return null;
                        }
                    }

                    // Recompute the number of matching cards, since taking an action may have changed it.
                    numberOfActionsGranted = GameController.FindCardsWhere(criteriaAmount.GetExpression()).Count();
                    // The count is recalculated after each action. Actions taken inside this loop
                    // are not added to actionsAlreadyTakenThisTurn, so the limit only moves when
                    // the number of matching cards changes.
                    numberOfActionsGranted -= actionsAlreadyTakenThisTurn;

                    doAction = null;
                }
            }
        }

        /// <summary>
        /// Convenience.
        /// Adds a trigger that sets the phase action count to none when the given phase begins
        /// for a turn taker whose controller matches the given criteria.
        /// </summary>
        /// <param name="phaseType"></param>
        /// <param name="criteria"></param>
        protected void AddPreventPhaseActionTrigger(Phase phaseType, Func<TurnTakerController, bool> criteria)
        {
            // The trigger fires After the phase of a matching turn taker has begun, and sets that
            // phase's action count to none. The controller criteria are re-checked each time a
            // phase changes.
            AddTrigger<PhaseChangeAction>(phaseChange => phaseChange.ToPhase.Phase == phaseType
            && this.GameController.TurnTakerControllers.Where(criteria).Select(ttc => ttc.TurnTaker).Contains(phaseChange.ToPhase.TurnTaker),
                SetPhaseActionCountBaseToNull, TriggerType.SetPhaseActionCount, TriggerTiming.After);
        }
        #endregion
    }
}
