/*
 * Turns the game's ongoing status effects into triggers. AddStatusEffect checks whether an
 * incoming effect can apply, merges it into a matching effect from the same card or appends it to
 * Game.StatusEffects, and then builds its triggers through GenerateStatusEffectTrigger or runs it
 * at once through GenerateImmediateStatusEffect. Each applied effect gets a StatusEffectController
 * that holds its registered triggers, including expiry triggers whose response expires the effect.
 * Each response spends one use, and when the uses reach zero the effect's triggers, record and
 * controller are removed. Each nested coroutine is either started as a Unity coroutine or
 * exhausted in place, depending on GameController.UseUnityCoroutines.
 */
using System.Linq;
using System.Collections;
using Handelabra.Sentinels.Engine.Model;
using System.Collections.Generic;
using System;

namespace Handelabra.Sentinels.Engine.Controller
{
    /// <summary>
    /// The flat controller list and the keyed lists must stay in step. AddStatusEffectController
    /// and RemoveStatusEffectController change them one controller at a time, and
    /// RemoveAllStatusEffectControllers clears both together.
    /// </summary>
    public class StatusEffectManager
    {
        /// <summary>
        /// Supplies the game state (Game.StatusEffects and the journal) and trigger registration.
        /// The triggers built here are passed to its AddTrigger.
        /// </summary>
        private GameController GameController { get; set; }

        public IEnumerable<StatusEffectController> StatusEffectControllers { get { return _statusEffectControllers; } }
        /// <summary>
        /// Holds the live controllers in creation order. FindStatusEffectController returns the
        /// first controller whose StatusEffect is the same reference. The redundancy test in
        /// AddStatusEffect runs against the effects held here, not against Game.StatusEffects.
        /// </summary>
        private List<StatusEffectController> _statusEffectControllers = new List<StatusEffectController>();
        /// <summary>
        /// Holds subsets of the controllers keyed by list type. In this class only ActivatesEffects
        /// is filled, by AddStatusEffectController for ActivateEffectStatusEffect. The field is
        /// public, so other code can read or change these lists directly.
        /// </summary>
        public Dictionary<CardControllerListType, List<StatusEffectController>> _statusEffectControllerList = new Dictionary<CardControllerListType, List<StatusEffectController>>();

        public StatusEffectManager(GameController gameController)
        {
            GameController = gameController;
            _statusEffectControllers = new List<StatusEffectController>();

            // Pre-creating a list for every enum value means the indexers in
            // AddStatusEffectController and RemoveStatusEffectController cannot throw
            // KeyNotFoundException. RemoveAllStatusEffectControllers empties these lists but keeps
            // their keys.
            foreach (var listType in Enum.GetValues(typeof(CardControllerListType)))
            {
                _statusEffectControllerList.Add((CardControllerListType)listType, new List<StatusEffectController>());
            }
        }

        /// <summary>
        /// Coroutine that applies one effect. Every rejection check runs first: source card out of
        /// play, all leave-play targets gone, or the effect is redundant. Any one failing check
        /// skips everything except the CardSource assignment. An accepted effect is then either
        /// merged into an existing one or appended to Game.StatusEffects, and it gets its
        /// controller and triggers.
        /// </summary>
        public IEnumerator AddStatusEffect(StatusEffect effect, bool showMessage, CardSource cardSource)
        {
            var canApplyEffect = true;
            // Runs before every expiry-criteria read in this method and before
            // AddStatusEffectExpiry reads them later.
            effect.CreateImplicitExpiryConditions();

            if (effect.CardDestroyedExpiryCriteria != null && effect.CardDestroyedExpiryCriteria.Card != null
                && !effect.CardDestroyedExpiryCriteria.Card.IsInPlayAndHasGameText)
            {
				// If effect card isn't currently in play, ongoing effect has no teeth
				canApplyEffect = false;
            }

            if (effect.CardMovedExpiryCriteria != null && effect.CardMovedExpiryCriteria.FromInPlay
                && effect.CardMovedExpiryCriteria.ToOutOfPlay
                && !effect.CardMovedExpiryCriteria.Card.IsInPlayAndHasGameText)
            {
                // If effect card isn't currently in play, ongoing effect has no teeth
                canApplyEffect = false;
            }

            // An empty IsOneOfTheseCards list also rejects the effect, because Any returns false
            // on an empty sequence. A null list skips this check entirely.
            if (effect.TargetLeavesPlayExpiryCriteria != null
                && effect.TargetLeavesPlayExpiryCriteria.IsOneOfTheseCards != null)
            {
                var expireOnTargetLeaving = effect.TargetLeavesPlayExpiryCriteria.IsOneOfTheseCards;
                if (!expireOnTargetLeaving.Any(c => c.IsInPlayAndHasGameText))
                {
                    // If all the characters are not in play, the effect has no teeth
                    canApplyEffect = false;
                }
            }

            // If this effect is redundant
            var effects = _statusEffectControllers.Select(sec => sec.StatusEffect);
            // Redundancy is judged against the StatusEffect of each registered controller. That
            // sequence is built lazily from _statusEffectControllers at this call.
            if (effect.IsRedundant(effects))
            {
                canApplyEffect = false;
            }

            // This runs even when the effect is rejected. It must stay before
            // FindExistingStatusEffectToCombineWith, whose filter reads
            // effect.CardSource.Identifier and needs it non-null.
            if (effect.CardSource == null)
            {
                effect.CardSource = cardSource.Card;
            }

            if (canApplyEffect)
            {
                if (showMessage)
                {
                    Log.Debug(LogName.HurrierLog, "Applying ongoing effect: " + effect.ToString());
                    List<Card> cards = null;
                    // Only a non-hero source card is passed as the message's card list. For a hero
                    // source, cards stays null.
                    if (!cardSource.Card.IsHero)
                    {
                        cards = new List<Card>();
                        cards.Add(cardSource.Card);
                    }
                    var messageE = GameController.DoAction(new StatusEffectMessageAction(cardSource, effect, StatusEffectMessageAction.StatusEffectState.Adding, Priority.Medium, cards, false));
                    // Every nested coroutine in this class follows this pattern. Under Unity the
                    // child is started and awaited. Otherwise ExhaustCoroutine runs it to
                    // completion at once, and a null is yielded so the caller still sees a step.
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

                // A non-null result is an effect from a card with the same Identifier that
                // IsSameAs reports as the same. In that case the incoming effect itself is never
                // added to Game.StatusEffects.
                var existing = FindExistingStatusEffectToCombineWith(effect);

                if (existing != null)
                {
                    // If there is already an instance, combine the properties of the two effects into one
                    existing.CombineWithStatusEffect(effect);
                    // Remove the existing triggers and controllers
                    RemoveStatusEffectTriggersAndControllers(existing);

                    // Generate the new triggers and controller
                    if (effect.PerformsImmediateAction)
                    {
                        // The action or triggers are regenerated for existing, not for the
                        // incoming effect. The new controller and triggers therefore point at the
                        // object that stays in Game.StatusEffects. Whether to act immediately is
                        // still read from the incoming effect.
                        var e = GenerateImmediateStatusEffect(existing, cardSource);
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(e);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(e);
                            yield return null;
                        }
                    }
                    else
                    {
                        GenerateStatusEffectTrigger(existing, cardSource);
                    }
                }
                else
                {
                    // Only the non-merged path appends here. RemoveStatusEffect and
                    // DecrementNumberOfUses are the places in this class that remove the effect
                    // directly.
                    GameController.Game.StatusEffects.Add(effect);
                    // Generate the new triggers
                    if (effect.PerformsImmediateAction)
                    {
                        var e = GenerateImmediateStatusEffect(effect, cardSource);
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(e);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(e);
                            yield return null;
                        }
                    }
                    else
                    {
                        GenerateStatusEffectTrigger(effect, cardSource);
                    }
                }
            }

            // This final yield gives the coroutine at least one step even when the effect was
            // rejected and nothing above yielded.
            yield return null;
        }

        /// <summary>
        /// Builds the trigger form of an effect. The controller is registered first, so helpers
        /// such as AddDealDamageStatusEffect can already find it through
        /// FindStatusEffectController. Each effect trigger and expiry trigger is then attached to
        /// it, so DecrementNumberOfUses can remove them together. The type tests run in order, so
        /// an effect reaches the first branch whose type it matches.
        /// </summary>
        public void GenerateStatusEffectTrigger(StatusEffect effect, CardSource cardSource)
        {
            var controller = new StatusEffectController(effect);
            AddStatusEffectController(controller);

            // With GeneratesTriggers false the type dispatch is skipped, and the controller
            // carries only expiry triggers.
            if (effect.GeneratesTriggers)
            {

                var triggers = new List<ITrigger>();

				// Generate triggers that implement the effect
				if (effect is DealDamageStatusEffect)
                {
					AddDealDamageStatusEffect((DealDamageStatusEffect)effect, cardSource, triggers);
				}
                else if (effect is CannotPlayCardsStatusEffect)
                {
					AddPlayCardStatusEffect((CannotPlayCardsStatusEffect)effect, cardSource, triggers);
				}
                else if (effect is PhaseChangeStatusEffect)
                {
                    AddPhaseChangeStatusEffect((PhaseChangeStatusEffect)effect, cardSource, triggers);
                }
                else if (effect is UsePowerStatusEffect)
                {
					AddUsePowerStatusEffect((UsePowerStatusEffect)effect, cardSource, triggers);
				}
                else if (effect is WhenCardIsDestroyedStatusEffect)
                {
                    AddWhenCardIsDestroyedStatusEffect((WhenCardIsDestroyedStatusEffect)effect, cardSource, triggers);
                }
                else if (effect is GainHPStatusEffect)
                {
                    AddGainHPStatusEffect((GainHPStatusEffect)effect, cardSource, triggers);
                }
                else if (effect is PreventPhaseEffectStatusEffect)
                {
                    AddPreventPhaseEffectStatusEffect((PreventPhaseEffectStatusEffect)effect, cardSource, triggers);
                }
                else if (effect is OnPhaseChangeStatusEffect)
                {
                    AddOnPhaseChangeStatusEffect((OnPhaseChangeStatusEffect)effect, cardSource, triggers);
                }
                else if (effect is OnDrawCardStatusEffect)
                {
                    AddOnDrawCardStatusEffect((OnDrawCardStatusEffect)effect, cardSource, triggers);
                }
                else if (effect is OnDealDamageStatusEffect)
                {
                    AddOnDealDamageStatusEffect((OnDealDamageStatusEffect)effect, cardSource, triggers);
                }
                else if (effect is OnGainHPStatusEffect)
                {
                    AddOnGainHPStatusEffect((OnGainHPStatusEffect)effect, cardSource, triggers);
                }
                else
                {
                    // Returning here also skips AddStatusEffectExpiry below. The controller stays
                    // registered with no triggers at all.
                    Log.Warning("Unimplemented StatusEffect type. Please add it to GameController.GenerateStatusEffectTrigger: " + effect.ToString());
                    return;
                }

                // Add the triggers the the status effect controller
                if (triggers.Count() > 0)
                {
                    foreach (var trigger in triggers)
                    {
                        controller.AddTrigger(trigger);
                    }
                }
            }

			// Generate status effect expiry triggers
            var expiryTriggers = AddStatusEffectExpiry(effect, cardSource);
            if (expiryTriggers.Count() > 0)
            {
                foreach (var trigger in expiryTriggers)
                {
                    controller.AddTrigger(trigger);
                }
            }

        }

        /// <summary>
        /// Builds the immediate form used when PerformsImmediateAction is set. As in
        /// GenerateStatusEffectTrigger the controller is registered first, but the effect's work
        /// runs as a coroutine now instead of waiting in a trigger. Only MakeTargetStatusEffect is
        /// handled. An unhandled type logs and still falls through, so expiry triggers are attached
        /// in both cases.
        /// </summary>
        public IEnumerator GenerateImmediateStatusEffect(StatusEffect effect, CardSource cardSource)
        {
            var controller = new StatusEffectController(effect);
            AddStatusEffectController(controller);

            // Generate status effect responses
            if (effect is MakeTargetStatusEffect)
            {
                var e = AddMakeTargetStatusEffect((MakeTargetStatusEffect)effect, cardSource);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(e);
                }
                else
                {
                    GameController.ExhaustCoroutine(e);
                    yield return null;
                }

            }
            else
            {
                Log.Warning("Unimplemented StatusEffect type. Please add it to GameController.GenerateStatusEffectTrigger: " + effect.ToString());
                yield return null;
            }

            // Generate status effect expiry triggers
            var expiryTriggers = AddStatusEffectExpiry(effect, cardSource);
            if (expiryTriggers.Count() > 0)
            {
                foreach (var trigger in expiryTriggers)
                {
                    controller.AddTrigger(trigger);
                }
            }
        }

        // Returns null if there is no existing effect that matches this one
        private StatusEffect FindExistingStatusEffectToCombineWith(StatusEffect effect)
        {
            // Only effects whose CardSource shares the incoming effect's Identifier are
            // candidates. The first one that passes is returned, and none is ever returned unless
            // the incoming effect has CombineWithExistingInstance set.
            foreach (var existing in GameController.Game.StatusEffects.Where(se => se.CardSource.Identifier == effect.CardSource.Identifier))
            {
                if (effect.CombineWithExistingInstance && effect.IsSameAs(existing))
                {
                    return existing;
                }
            }

            return null;
        }

        /// <summary>
        /// Maps GainHP effects onto a Before trigger over GainHPAction. IncreaseGainHPStatusEffect
        /// raises the gain by its Amount, and CannotGainHPStatusEffect cancels the action. Any
        /// other subtype only logs, and no trigger is created for it.
        /// </summary>
        private void AddGainHPStatusEffect(GainHPStatusEffect effect, CardSource cardSource, List<ITrigger> triggers)
        {
            Func<Card, bool> sourceMatch = effect.SourceCriteria.GetExpression();
            Func<Card, bool> targetMatch = effect.TargetCriteria.GetExpression();

            Trigger<GainHPAction> gainHPTrigger = null;
            // The source criteria is tested against the card behind the gain's CardSource and the
            // target criteria against HpGainer. Both must pass.
            Func<GainHPAction, bool> hpGainCriteria = (GainHPAction hp) => sourceMatch(hp.CardSource.Card) && targetMatch(hp.HpGainer);

            Func<GainHPAction, IEnumerator> actionResponse = null;
            List<TriggerType> types = new List<TriggerType>();

            if (effect is IncreaseGainHPStatusEffect)
            {
                IncreaseGainHPStatusEffect hpEffect = effect as IncreaseGainHPStatusEffect;
                actionResponse = (GainHPAction hp) => GameController.IncreaseHPGain(hp, hpEffect.Amount, cardSource);
                types.Add(TriggerType.IncreaseHPGain);
            }
            else if (effect is CannotGainHPStatusEffect)
            {
                actionResponse = (GainHPAction hp) => GameController.CancelAction(hp);
                types.Add(TriggerType.CancelAction);
            }
            
            if (actionResponse != null)
            {
                // gainHPTrigger is still null here. The lambda captures the variable, so when it
                // fires DoStatusEffect receives the trigger assigned on the next line.
                Func<GainHPAction, IEnumerator> gainHPResponse = (GainHPAction hp) => DoStatusEffect(actionResponse, hp, effect, gainHPTrigger);
                gainHPTrigger = new Trigger<GainHPAction>(GameController, hpGainCriteria, gainHPResponse, types, TriggerTiming.Before, cardSource);
                gainHPTrigger.StatusEffect = effect;
                GameController.AddTrigger(gainHPTrigger);
                triggers.Add(gainHPTrigger);
            }
            else
            {
                Log.Warning("Unimplemented GainHPStatusEffect type.");
            }
        }

        /// <summary>
        /// Predicate over registered triggers. It is true only for a PhaseChangeTrigger that has a
        /// CardSource whose card passes cardCriteria, and whose PhaseCriteria exists and accepts
        /// startOrEnd. The add and remove paths both use it, so they select triggers by the same
        /// rule.
        /// </summary>
        private Func<ITrigger, bool> GetPreventPhaseEffectCriteria(Func<Card, bool> cardCriteria, Phase startOrEnd)
        {
            return (ITrigger it) => it is PhaseChangeTrigger
                && it.CardSource != null
                && cardCriteria(it.CardSource.Card)
                && (it as PhaseChangeTrigger).PhaseCriteria != null
                && (it as PhaseChangeTrigger).PhaseCriteria(startOrEnd);
        }

        /// <summary>
        /// Suppresses phase-change triggers of matching cards in three steps. Triggers found now
        /// get an always-false criterion. A temporary trigger inhibitor is registered with the same
        /// predicate and a test on p.FromPhase.IsEnd. An After trigger posts the effect text as a
        /// message whenever a matching owner's end phase is entered.
        /// </summary>
        private void AddPreventPhaseEffectStatusEffect(PreventPhaseEffectStatusEffect effect, CardSource cardSource, List<ITrigger> triggers)
        {
            // When this AddPreventPhaseEffect is called, all the phasechange triggers are cancelled
            // The positive is that this effect can be permanent, but doesn't have to be

            Func<Card, bool> cardCriteria = effect.CardCriteria.GetExpression();
            Phase startOrEnd = effect.StartOrEndPhase;
            Func<ITrigger, bool> triggerCriteria = GetPreventPhaseEffectCriteria(cardCriteria, startOrEnd);

            // The removal step looks triggers up again with the same predicate at expiry. A
            // trigger is restored there only if it still matches at that time.
            var triggersFalsified = this.GameController.FindTriggersWhere((ITrigger t) => triggerCriteria(t));
            foreach (var trigger in triggersFalsified)
            {
                var pct = trigger as PhaseChangeTrigger;
                pct.AddAdditionalCriteria(pct.GetAlwaysFalseCriteria());
            }

			this.GameController.AddTemporaryTriggerInhibitor<PhaseChangeAction>(triggerCriteria, (PhaseChangeAction p) => p.FromPhase.IsEnd, cardSource);

            // Collects the owners of the cards FindCardsWhere returns for cardCriteria. An owner
            // with several matching cards appears more than once, which does not affect the
            // Contains test below.
            var affectedTurnTakers = this.GameController
                .FindCardsWhere((Card c) => cardCriteria(c))
                .Select((Card c) => c.Owner);

            Trigger<PhaseChangeAction> message = new Trigger<PhaseChangeAction>(
                this.GameController,
                (PhaseChangeAction p) => p.ToPhase != null
                && p.ToPhase.IsEnd
                && p.ToPhase.TurnTaker != null
                && affectedTurnTakers.Contains(p.ToPhase.TurnTaker),
                (PhaseChangeAction p) => this.GameController.SendMessageAction(effect.ToString(), Priority.Low, cardSource),
                new TriggerType[] { TriggerType.ShowMessage },
                TriggerTiming.After,
                cardSource);
            message.StatusEffect = effect;
            this.GameController.AddTrigger(message);
            triggers.Add(message);
        }

        /// <summary>
        /// Called from StatusEffectExpiredResponse. It takes back only the always-false criteria
        /// added by AddPreventPhaseEffectStatusEffect, rebuilding the predicate from the same
        /// effect so it selects by the same rule.
        /// </summary>
        private void RemovePreventPhaseEffectStatusEffect(PreventPhaseEffectStatusEffect effect, CardSource cardSource)
        {
            Func<Card, bool> cardCriteria = effect.CardCriteria.GetExpression();
            Phase startOrEnd = effect.StartOrEndPhase;
            Func<ITrigger,bool> triggerCriteria = GetPreventPhaseEffectCriteria(cardCriteria, startOrEnd);

            var triggersFalsified = this.GameController.FindTriggersWhere((ITrigger t) => triggerCriteria(t));
            foreach (var trigger in triggersFalsified)
            {
                var pct = trigger as PhaseChangeTrigger;
                pct.RemoveAdditionalCriteria(pct.GetAlwaysFalseCriteria());
            }
        }

        /// <summary>
        /// Builds the DealDamageAction trigger for each damage-changing effect. The response comes
        /// from GetStatusEffectResponse, and the trigger class depends on the subtype: change type,
        /// reduce, or a plain Before trigger. Redirect effects add helper triggers linked to the
        /// main trigger as associated triggers. Cannot-deal-damage effects add a
        /// decision-cancelling trigger to the controller's list.
        /// </summary>
        private void AddDealDamageStatusEffect(DealDamageStatusEffect effect, CardSource cardSource, List<ITrigger> triggers)
        {
            Func<Card, bool> sourceMatch = effect.SourceCriteria.GetExpression();
            Func<TurnTaker, bool> sourceMatchTT = effect.SourceCriteria.GetExpressionTurnTaker();
            Func<Card, bool> targetMatch = effect.TargetCriteria.GetExpression();
            Func<DamageType, bool> typeMatch = effect.DamageTypeCriteria.GetExpression();
            Func<int, bool> amountMatch = effect.DamageAmountCriteria.GetExpression();

            // Stays null unless a specific effect is named. When one is named, damage whose
            // CardSource is set must have a StatusEffectSource that passes it.
            Func<StatusEffect, bool> effectMatch = null;
            if (effect.StatusEffectCriteria != null && effect.StatusEffectCriteria.Effect != null)
            {
                effectMatch = effect.StatusEffectCriteria.GetExpression();
            }

            List<TriggerType> types = new List<TriggerType>();
            Trigger<DealDamageAction> ddTrigger = null;
            List<ITrigger> associatedTriggers = new List<ITrigger>();

            // ddTrigger is still null at this call, so the response built here holds no trigger.
            // The ReduceDamage branch below builds the response again once its trigger exists.
            // This call also fills types and may add redirect helper triggers to
            // associatedTriggers.
            Func<DealDamageAction, IEnumerator> actionResponse = GetStatusEffectResponse(effect, types, ddTrigger, cardSource, associatedTriggers);
            // Reads actionResponse and ddTrigger through the closure each time it runs. The
            // reassignments below are therefore what DoStatusEffect actually receives.
            Func<DealDamageAction, IEnumerator> ddResponse = (DealDamageAction dealDamage) =>
            {
                return DoStatusEffect(actionResponse, dealDamage, effect, ddTrigger);
            };

            // What this inner function checks is...
            // ... defined source (card or turn taker)
            // ... defined target
            // ... specified amount of damage
            // ... Specified type of damage
            // ... specified status effect the damage comes from, if any
            Func<DealDamageAction, bool> dealDamageCriteria = (DealDamageAction dealDamage) =>
            {
                // A source that is neither a card nor a turn taker skips the source test and
                // leaves match true.
                bool match = true;

                if (dealDamage.DamageSource.IsCard) {
                    match=match & sourceMatch(dealDamage.DamageSource.Card);
                } else if (dealDamage.DamageSource.IsTurnTaker) {
                    match = match & sourceMatchTT(dealDamage.DamageSource.TurnTaker);
                }

                // A damage action with no CardSource, or an effect with no named source effect,
                // passes the last test.
                return match && targetMatch(dealDamage.Target)
                       && amountMatch(dealDamage.Amount)
                       && typeMatch(dealDamage.DamageType)
                       && (dealDamage.CardSource == null || effectMatch == null || effectMatch(dealDamage.CardSource.StatusEffectSource));
            };

            if (effect is ChangeDamageTypeStatusEffect)
            {
                ddTrigger = new ChangeDamageTypeTrigger(GameController, dealDamageCriteria, ddResponse, types, new DamageType[] { (effect as ChangeDamageTypeStatusEffect).DamageType }, cardSource);
            }
            else if (effect is ReduceDamageStatusEffect)
            {
                // Without target criteria the ReduceDamageTrigger gets null instead of a target
                // expression.
                Func<Card, bool> targetCriteria = null;
                if (effect.TargetCriteria.HasCriteria)
                {
                    targetCriteria = effect.TargetCriteria.GetExpression();
                }

                // Check to see if this is the last use
                bool isLastUse = false;
                // isLastUse is true only when exactly one use remains. NumberOfUses 1 gives true,
                // 2 gives false, and null (no use limit) gives false.
                if (effect.NumberOfUses != null)
                {
                    if (effect.NumberOfUses.Value == 1) {
                        isLastUse = true;
                    }
                }
                // The trigger is built first and the response rebuilt afterwards, so
                // GameController.ReduceDamage receives this ReduceDamageTrigger. ddResponse picks
                // up the new actionResponse through its closure.
                ddTrigger = new ReduceDamageTrigger(GameController, dealDamageCriteria, targetCriteria, ddResponse, false, isLastUse, cardSource);
                actionResponse = GetStatusEffectResponse(effect, types, ddTrigger, cardSource);
            }
            else
            {
                // Medium priority is used only when the effect names a source status effect.
                // Otherwise priority stays null and the Trigger constructor's default applies.
                TriggerPriority? priority = null;
                if (effect.StatusEffectCriteria != null && effect.StatusEffectCriteria.HasCriteria)
                {
                    priority = TriggerPriority.Medium;
                }

                ddTrigger = new Trigger<DealDamageAction>(GameController, dealDamageCriteria, ddResponse, types, TriggerTiming.Before, cardSource, priority: priority);
            }

            if (effect is RedirectDamageStatusEffect)
            {
                // The controller is looked up now, not when the trigger fires. This works because
                // GenerateStatusEffectTrigger registered it before calling here. The helper
                // trigger runs after matching damage that is not redirectable, spends one use, and
                // returns null as its response.
                var sec = FindStatusEffectController(effect);
				var redirectTrigger = new Trigger<DealDamageAction>(
					GameController, 
					(DealDamageAction dd) => !(dd.IsRedirectable) && dealDamageCriteria(dd),
					(DealDamageAction dd) => { DecrementNumberOfUses(sec); return null; }, 
					new TriggerType[] { TriggerType.Hidden }, 
					TriggerTiming.After, 
					cardSource);
				GameController.AddTrigger(redirectTrigger);
                associatedTriggers.Add(redirectTrigger);
			}

			// Must be set, because RemoveStatusEffectTriggersAndControllers selects triggers by
			// this property.
			ddTrigger.StatusEffect = effect;
            GameController.AddTrigger(ddTrigger);

			// The associated triggers were already registered when they were created. They are
			// only linked to the main trigger here.
			foreach(var t in associatedTriggers)
            {
                ddTrigger.AddAssociatedTrigger(t);
            }
			triggers.Add(ddTrigger);

            // The extra trigger cancels a SelectTargetDecision whose damage source is a card
            // passing sourceMatch, but only when the effect has no target criteria. A decision
            // flagged SelectEvenIfCannotPerformAction gets DoNothing instead. Its response is not
            // wrapped in DoStatusEffect, so it spends no uses.
            if (effect is CannotDealDamageStatusEffect)
            {
                System.Func<MakeDecisionAction, IEnumerator> cancelCharacterSelection =
                    (MakeDecisionAction makeDecision) => (makeDecision.Decision is SelectTargetDecision) && ((SelectTargetDecision)makeDecision.Decision).SelectEvenIfCannotPerformAction ? DoNothing() : GameController.CancelAction(makeDecision, cardSource: cardSource);

                TriggerTiming when = effect.BeforeOrAfter == BeforeOrAfter.Before ? TriggerTiming.Before : TriggerTiming.After;
                Trigger<MakeDecisionAction> goofColonThree = new Trigger<MakeDecisionAction>(
                        GameController,
                        (MakeDecisionAction decision) => decision.Decision is SelectTargetDecision && !effect.TargetCriteria.HasCriteria && ((SelectTargetDecision)decision.Decision).DamageSource != null && ((SelectTargetDecision)decision.Decision).DamageSource.IsCard && sourceMatch(((SelectTargetDecision)decision.Decision).DamageSource.Card),
                        cancelCharacterSelection,
                        new TriggerType[] { TriggerType.CancelAction },
                        when,
                        cardSource);
                goofColonThree.StatusEffect = effect;
                GameController.AddTrigger(goofColonThree);
                triggers.Add(goofColonThree);
            }
        }

        /// <summary>
        /// Builds one PhaseChangeAction trigger. By default it fires when the new phase passes
        /// ActualToTurnPhaseCriteria or the old phase passes FromTurnPhaseCriteria, and a missing
        /// criteria never matches. ChoosePhaseOrderStatusEffect replaces this test with its own and
        /// raises the priority to High.
        /// </summary>
        private void AddPhaseChangeStatusEffect(PhaseChangeStatusEffect effect, CardSource cardSource, List<ITrigger> triggers)
        {
            Func<TurnPhase, bool> toPhaseMatch = effect.ActualToTurnPhaseCriteria != null ? effect.ActualToTurnPhaseCriteria.GetExpression() : (TurnPhase p) => false;
            Func<TurnPhase, bool> fromPhaseMatch = effect.FromTurnPhaseCriteria != null ? effect.FromTurnPhaseCriteria.GetExpression() : (TurnPhase p) => false;

            Func<PhaseChangeAction, IEnumerator> actionResponse = null;
            List<TriggerType> types = new List<TriggerType>();
            Trigger<PhaseChangeAction> pcTrigger = null;
            TriggerPriority? priority = null;

            Func <PhaseChangeAction, bool> phaseChangeCriteria =
                (PhaseChangeAction phaseChange) => toPhaseMatch(phaseChange.ToPhase) || fromPhaseMatch(phaseChange.FromPhase);

            if (effect is IncreasePhaseActionCountStatusEffect)
            {
                IncreasePhaseActionCountStatusEffect increaseEffect = effect as IncreasePhaseActionCountStatusEffect;
                actionResponse = 
                    (PhaseChangeAction increase) =>
                    GameController.IncreasePhaseActionCount(increase.ToPhase, increaseEffect.Amount, cardSource);
                types.Add(TriggerType.IncreasePhaseActionCount);
            }
            else if (effect is PreventPhaseActionStatusEffect)
            {
                actionResponse =
                    (PhaseChangeAction prevent) =>
                GameController.PreventPhaseAction(prevent.ToPhase, false, cardSource);
                types.Add(TriggerType.PreventPhaseAction);
            }
            else if (effect is SetPhaseActionCountBaseStatusEffect)
            {
                SetPhaseActionCountBaseStatusEffect setEffect = effect as SetPhaseActionCountBaseStatusEffect;
                actionResponse =
                    (PhaseChangeAction ttPhase) =>
                GameController.SetPhaseActionCountBasedOnNumberOfMatchingCards(ttPhase.ToPhase, setEffect.AmountBasedOnNumberOfMatchingCardsCriteria, cardSource);
                types.Add(TriggerType.SetPhaseActionCount);
            }
            else if (effect is AllowSetNumberOfPowerUseStatusEffect)
            {
                AllowSetNumberOfPowerUseStatusEffect setEffect = effect as AllowSetNumberOfPowerUseStatusEffect;
                // Counts down from Amount by this turn's journal power uses in which both the card
                // with the power and the card source pass the criteria. For example, Amount 3 with
                // two matching entries gives 1. Amount 2 with three gives -1, which the check
                // below treats like 0.
                Func<int> remainingUses =
                    () =>
                        setEffect.Amount - GameController.Game.Journal
                        .UsePowerEntriesThisTurn()
                        .Where((UsePowerJournalEntry e) =>
                            setEffect.UsePowerCriteria.GetExpression()(e.CardWithPower, e.PowerUser) &&
                            setEffect.UsePowerCriteria.GetExpression()(e.CardSource, e.PowerUser)
                        ).Count();

                // Offers extra power uses only for a specific hero-owned card, only while uses
                // remain, and only when the phase being left was not skipped. Every other case
                // yields DoNothing. The chosen power must pass the criteria and come from the
                // criteria's CardSource card, and amt is passed as the number of uses.
                actionResponse = (PhaseChangeAction phaseChange) =>
                {
                    // Only in here when one of the evented cards has an effect in play
                    if (setEffect.UsePowerCriteria.IsSpecificCard != null 
                        && setEffect.UsePowerCriteria.IsSpecificCard.Owner.IsHero)
                    {
                        int amt = remainingUses();
                        Log.Debug("Remaining uses of " + setEffect.UsePowerCriteria.IsSpecificCard.Title + ": " + amt);
                        if (amt > 0
                            && !phaseChange.FromPhase.WasSkipped
                            && setEffect.UsePowerCriteria.IsSpecificCard.Owner.IsHero)
                        {
                            HeroTurnTakerController hero = GameController.FindHeroTurnTakerController(setEffect.UsePowerCriteria.IsSpecificCard.Owner.ToHero());
                            return GameController.SelectAndUsePower(hero, true, (Power p) => setEffect.UsePowerCriteria.GetExpression()(p.CardController.Card, hero.HeroTurnTaker) && p.CardSource.Card == setEffect.UsePowerCriteria.CardSource, amt, false, null, false, false, true, true, cardSource);
                        }
                    }
					return this.DoNothing();
                };
                }
            else if (effect is ChoosePhaseOrderStatusEffect)
            {
                ChoosePhaseOrderStatusEffect choosePhaseEffect = (ChoosePhaseOrderStatusEffect)effect;
                Func<TurnTaker,bool> ttCriteria = choosePhaseEffect.TurnTakerCriteria.GetExpression();
                // Replaces the default test. The phase being entered must belong to a hero, and
                // both its turn taker and the one being left must pass TurnTakerCriteria.
                phaseChangeCriteria =
                    (PhaseChangeAction p) => p.ToPhase.TurnTaker.IsHero
                        && ttCriteria(p.ToPhase.TurnTaker)
                        && ttCriteria(p.FromPhase.TurnTaker);
                actionResponse = (PhaseChangeAction p) => ChooseNextPhase(p, choosePhaseEffect, cardSource);
                priority = TriggerPriority.High;
                types.Add(TriggerType.ChangePhaseOrder);
            }
            else
            {
                Log.Warning("Unimplemented PhaseChangeStatusEffect type. Please add it to GameController.AddPhaseChangeStatusEffect");
                // Not returning early because we'd ideally like expiry effects to still work, even if something else is broken
            }

            // Built after the type branch, so it wraps whichever actionResponse was chosen.
            // pcTrigger is captured as a variable and is assigned below before the trigger can
            // fire.
            Func<PhaseChangeAction, IEnumerator> responseToPhaseChange = (PhaseChangeAction action) => DoStatusEffect(actionResponse, action, effect, pcTrigger);

            // Timing follows the effect's BeforeOrAfter. Before maps to TriggerTiming.Before, and
            // any other value maps to After.
            TriggerTiming when = effect.BeforeOrAfter == BeforeOrAfter.Before ? TriggerTiming.Before : TriggerTiming.After;
            pcTrigger = new Trigger<PhaseChangeAction>(GameController, phaseChangeCriteria, responseToPhaseChange, types, when, cardSource, priority: priority);

            pcTrigger.StatusEffect = effect;
            GameController.AddTrigger(pcTrigger);
            triggers.Add(pcTrigger);
        }

        /// <summary>
        /// Registers a PlayCardAction trigger that cancels plays of a matching card by a matching
        /// turn taker. A play with no TurnTakerController never matches.
        /// </summary>
        private void AddPlayCardStatusEffect(PlayCardStatusEffect effect, CardSource cardSource, List<ITrigger> triggers)
        {
            Func<TurnTaker, bool> turnTakerMatch = effect.TurnTakerCriteria.GetExpression();
            Func<Card, bool> cardMatch = effect.CardCriteria.GetExpression();

            Func<PlayCardAction, IEnumerator> actionResponse = null;
            List<TriggerType> types = new List<TriggerType>();
            Trigger<PlayCardAction> pcTrigger = null;

            if (effect is CannotPlayCardsStatusEffect)
            {
                actionResponse = (PlayCardAction playCard) => GameController.CancelAction(playCard, cardSource: cardSource);
                types.Add(TriggerType.CancelAction);
            }
            else
            {
                Log.Warning("Unimplemented PlayCardStatusEffect type. Please add it to GameController.AddPlayCardStatusEffect");
                // Not returning early because we'd ideally like expiry effects to still work, even if something else is broken
            }

            Func<PlayCardAction, IEnumerator> response = (PlayCardAction playCard) => DoStatusEffect(actionResponse, playCard, effect, pcTrigger);

            TriggerTiming when = effect.BeforeOrAfter == BeforeOrAfter.Before ? TriggerTiming.Before : TriggerTiming.After;
            pcTrigger = new Trigger<PlayCardAction>(GameController, (PlayCardAction playCard) => playCard.TurnTakerController != null && turnTakerMatch(playCard.TurnTakerController.TurnTaker) && cardMatch(playCard.CardToPlay), response, types, when, cardSource);
            pcTrigger.StatusEffect = effect;
            GameController.AddTrigger(pcTrigger);
            triggers.Add(pcTrigger);

        }

        /// <summary>
        /// Registers a UsePowerAction trigger for power-related effects. The power and hero
        /// criteria are both tested against the hero turn taker of the power's controller. When the
        /// criteria names a CardSource, only powers whose CardSource card is that card match.
        /// </summary>
        private void AddUsePowerStatusEffect(UsePowerStatusEffect effect, CardSource cardSource, List<ITrigger> triggers)
        {
            Func<Card, TurnTaker, bool> powerMatch = effect.UsePowerCriteria.GetExpression();
            Func<TurnTaker, bool> heroMatch = effect.TurnTakerCriteria.GetExpression();

            Func<UsePowerAction, IEnumerator> actionResponse = null;
            List<TriggerType> types = new List<TriggerType>();
            Trigger<UsePowerAction> upTrigger = null;

            if (effect is IncreasePowerNumberOfUsesStatusEffect)
            {
                IncreasePowerNumberOfUsesStatusEffect increaseEffect = effect as IncreasePowerNumberOfUsesStatusEffect;
                actionResponse = (UsePowerAction usePower) => GameController.IncreasePowerNumberOfUses(usePower.Power, increaseEffect.Amount, cardSource);
                types.Add(TriggerType.IncreasePowerNumberOfUses);
            }
            else if (effect is DealDamageAfterUsePowerStatusEffect)
            {
                // Hands off to UsePowerDealDamageResponse, which chooses a source and then either
                // targets or a fixed target.
                DealDamageAfterUsePowerStatusEffect ddEffect = effect as DealDamageAfterUsePowerStatusEffect;
                actionResponse = (UsePowerAction usePower) =>
                {
                    return UsePowerDealDamageResponse(usePower, ddEffect);
                };
                types.Add(TriggerType.DealDamage);
            }
            else if (effect is CannotUsePowersStatusEffect)
            {
                actionResponse = (UsePowerAction usePower) => GameController.CancelAction(usePower, cardSource: cardSource);
                types.Add(TriggerType.CancelAction);
            }
            else
            {
                Log.Warning("Unimplemented UsePowerStatusEffect type. Please add it to GameController.UsePowerStatusEffect");
                // Not returning early because we'd ideally like expiry effects to still work, even if something else is broken
            }

            Func<UsePowerAction, IEnumerator> response = (UsePowerAction action) => DoStatusEffect(actionResponse, action, effect, upTrigger);

            TriggerTiming when = effect.BeforeOrAfter == BeforeOrAfter.Before ? TriggerTiming.Before : TriggerTiming.After;
            upTrigger = new Trigger<UsePowerAction>(
                GameController,
                (UsePowerAction usePower) =>
                            powerMatch(usePower.Power.CardController.Card, usePower.Power.TurnTakerController.ToHero().HeroTurnTaker)
                            && heroMatch(usePower.Power.TurnTakerController.ToHero().HeroTurnTaker)
                            && (effect.UsePowerCriteria.CardSource == null || usePower.Power.CardSource.Card == effect.UsePowerCriteria.CardSource),
                response, 
                types, 
                when, 
                cardSource);
            upTrigger.StatusEffect = effect;
            GameController.AddTrigger(upTrigger);
            triggers.Add(upTrigger);

        }

        /// <summary>
        /// Registers a DestroyCardAction trigger that runs the named method on CardWithMethod
        /// through reflection, passing the action, the effect's DecisionMaker and the effect. The
        /// trigger types come from the effect. It fires only for destructions that actually
        /// happened and whose card passes the criteria.
        /// </summary>
        private void AddWhenCardIsDestroyedStatusEffect(WhenCardIsDestroyedStatusEffect effect, CardSource cardSource, List<ITrigger> triggers)
        {
            Func<Card, bool> destroyMatch = effect.CardDestroyedCriteria.GetExpression();

            Func<DestroyCardAction, IEnumerator> actionResponse = null;
            List<TriggerType> types = new List<TriggerType>();
            Trigger<DestroyCardAction> destroyCardTrigger = null;

            if (effect is WhenCardIsDestroyedStatusEffect)
            {
                WhenCardIsDestroyedStatusEffect destroyed = effect;
                actionResponse = (DestroyCardAction d) => GameController.RunReflectionEnumerator(destroyed.CardWithMethod, destroyed.MethodToExecute, new object[] { d, destroyed.DecisionMaker, effect });
                types.AddRange(destroyed.TriggerTypes);
            }
            else
            {
                Log.Warning("Unimplemented WhenCardIsDestroyedStatusEffect type. Please add it to GameController.DestroyCardStatusEffect");
                // Not returning early because we'd ideally like expiry effects to still work, even if something else is broken
            }

            Func<DestroyCardAction, IEnumerator> response = (DestroyCardAction action) => DoStatusEffect(actionResponse, action, effect, destroyCardTrigger);

            TriggerTiming when = effect.BeforeOrAfter == BeforeOrAfter.Before ? TriggerTiming.Before : TriggerTiming.After;
            TriggerPriority? priority = null;
            if (effect.Priority != null)
            {
                // Priority is kept on the effect as a nullable value and cast to TriggerPriority
                // only when it is present.
                priority = (TriggerPriority)effect.Priority;
            }

            // By default every destruction qualifies. With PostDestroyDestinationMustBeChangeable
            // set, only destructions whose post-destroy destination can still be changed match.
            Func<DestroyCardAction, bool> changeable = (DestroyCardAction d) => true;
            if (effect.PostDestroyDestinationMustBeChangeable)
            {
                changeable = (DestroyCardAction d) => d.PostDestroyDestinationCanBeChanged;
            }

            destroyCardTrigger = new Trigger<DestroyCardAction>(
                GameController,
                (DestroyCardAction destroy) =>
                            destroy.WasCardDestroyed
                            && destroyMatch(destroy.CardToDestroy.Card)
                            && changeable(destroy),
                response,
                types,
                when,
                cardSource,
                priority: priority);
            destroyCardTrigger.StatusEffect = effect;
            GameController.AddTrigger(destroyCardTrigger);
            triggers.Add(destroyCardTrigger);
        }

        /// <summary>
        /// Same reflection pattern for phase changes, except the method receives only the action
        /// and the effect, with no DecisionMaker. A change with no ToPhase never matches. Otherwise
        /// both the new phase and its turn taker must pass.
        /// </summary>
        private void AddOnPhaseChangeStatusEffect(OnPhaseChangeStatusEffect effect, CardSource cardSource, List<ITrigger> triggers)
        {
            Func<TurnPhase, bool> turnPhaseMatch = effect.TurnPhaseCriteria.GetExpression();
            Func<TurnTaker, bool> turnTakerMatch = effect.TurnTakerCriteria.GetExpression();

            Func<PhaseChangeAction, IEnumerator> actionResponse = null;
            List<TriggerType> types = new List<TriggerType>();
            Trigger<PhaseChangeAction> turnPhaseTrigger = null;

            if (effect is OnPhaseChangeStatusEffect)
            {
                OnPhaseChangeStatusEffect onTurnPhase = effect;
                // This is the evented action
                actionResponse = (PhaseChangeAction p) => GameController.RunReflectionEnumerator(onTurnPhase.CardWithMethod, onTurnPhase.MethodToExecute, new object[] { p, effect });
                types.AddRange(onTurnPhase.TriggerTypes);
            }
            else
            {
                Log.Warning("Unimplemented OnPhaseChangeStatusEffect type. Please add it to GameController.OnPhaseChangeStatusEffect");
                // Not returning early because we'd ideally like expiry effects to still work, even if something else is broken
            }

            Func<PhaseChangeAction, IEnumerator> response = (PhaseChangeAction action) => DoStatusEffect(actionResponse, action, effect, turnPhaseTrigger);

            TriggerTiming when = effect.BeforeOrAfter == BeforeOrAfter.Before ? TriggerTiming.Before : TriggerTiming.After;

            TriggerPriority? priority = null;
            if (effect.Priority != null)
            {
                priority = (TriggerPriority)effect.Priority;
            }

            turnPhaseTrigger = new Trigger<PhaseChangeAction>(
                GameController,
                (PhaseChangeAction p) => p.ToPhase != null
                            && turnPhaseMatch(p.ToPhase)
                            && turnTakerMatch(p.ToPhase.TurnTaker),
                response,
                types,
                when,
                cardSource,
                priority: priority);
            turnPhaseTrigger.StatusEffect = effect;
            GameController.AddTrigger(turnPhaseTrigger);
            triggers.Add(turnPhaseTrigger);
        }

        /// <summary>
        /// Reflection-based DrawCardAction trigger. It filters only on the card drawn and passes
        /// IsOptional through as isActionOptional.
        /// </summary>
        private void AddOnDrawCardStatusEffect(OnDrawCardStatusEffect effect, CardSource cardSource, List<ITrigger> triggers)
        {
            Func<Card, bool> cardMatch = effect.CardDrawnCriteria.GetExpression();

            Func<DrawCardAction, IEnumerator> actionResponse = null;
            List<TriggerType> types = new List<TriggerType>();
            Trigger<DrawCardAction> cardDrawTrigger = null;

            if (effect is OnDrawCardStatusEffect)
            {
                OnDrawCardStatusEffect onDrawCard = effect;
                actionResponse = (DrawCardAction dc) => GameController.RunReflectionEnumerator(onDrawCard.CardWithMethod, onDrawCard.MethodToExecute, new object[] { dc, onDrawCard.DecisionMaker, effect });
                types.AddRange(onDrawCard.TriggerTypes);
            }
            else
            {
                Log.Warning("Unimplemented OnDrawCardStatusEffect type. Please add it to GameController.OnDrawCardStatusEffect");
                // Not returning early because we'd ideally like expiry effects to still work, even if something else is broken
            }

            Func<DrawCardAction, IEnumerator> response = (DrawCardAction action) => DoStatusEffect(actionResponse, action, effect, cardDrawTrigger);

            TriggerTiming when = effect.BeforeOrAfter == BeforeOrAfter.Before ? TriggerTiming.Before : TriggerTiming.After;
            TriggerPriority? priority = null;
            if (effect.Priority != null)
            {
                priority = (TriggerPriority)effect.Priority;
            }

            cardDrawTrigger = new Trigger<DrawCardAction>(
                        GameController,
                        (DrawCardAction dc) => cardMatch(dc.CardToDraw),
                        response,
                        types,
                        when,
                        cardSource,
                        isActionOptional: effect.IsOptional,
                        priority: priority);
            cardDrawTrigger.StatusEffect = effect;
            GameController.AddTrigger(cardDrawTrigger);
            triggers.Add(cardDrawTrigger);
        }

        /// <summary>
        /// Reflection-based DealDamageAction trigger. Unlike AddDealDamageStatusEffect, it tests
        /// the source only through DamageSource.Card and applies no status-effect-source filter.
        /// </summary>
        private void AddOnDealDamageStatusEffect(OnDealDamageStatusEffect effect, CardSource cardSource, List<ITrigger> triggers)
        {
            Func<Card, bool> sourceMatch = effect.SourceCriteria.GetExpression();
            Func<Card, bool> targetMatch = effect.TargetCriteria.GetExpression();
            Func<DamageType, bool> typeMatch = effect.DamageTypeCriteria.GetExpression();
            Func<int, bool> amountMatch = effect.DamageAmountCriteria.GetExpression();

            Func<DealDamageAction, IEnumerator> actionResponse = null;
            List<TriggerType> types = new List<TriggerType>();
            Trigger<DealDamageAction> ddTrigger = null;

            if (effect is OnDealDamageStatusEffect)
            {
                OnDealDamageStatusEffect onDealDamage = effect;
                actionResponse = (DealDamageAction dd) => GameController.RunReflectionEnumerator(onDealDamage.CardWithMethod, onDealDamage.MethodToExecute, new object[] { dd, onDealDamage.DecisionMaker, effect });
                types.AddRange(onDealDamage.TriggerTypes);
            }
            else
            {
                Log.Warning("Unimplemented OnDealDamageStatusEffect type. Please add it to GameController.OnDealDamageStatusEffect");
                // Not returning early because we'd ideally like expiry effects to still work, even if something else is broken
            }

            Func<DealDamageAction, IEnumerator> response = (DealDamageAction action) => DoStatusEffect(actionResponse, action, effect, ddTrigger);

            TriggerTiming when = effect.BeforeOrAfter == BeforeOrAfter.Before ? TriggerTiming.Before : TriggerTiming.After;
            TriggerPriority? priority = null;
            if (effect.Priority != null)
            {
                priority = (TriggerPriority)effect.Priority;
            }

            ddTrigger = new Trigger<DealDamageAction>(
                GameController,
                (DealDamageAction dd) => sourceMatch(dd.DamageSource.Card)
                            && targetMatch(dd.Target)
                            && typeMatch(dd.DamageType)
                            && amountMatch(dd.Amount),
                response,
                types,
                when,
                cardSource,
                priority: priority);
            ddTrigger.StatusEffect = effect;
            GameController.AddTrigger(ddTrigger);
            triggers.Add(ddTrigger);

        }

        /// <summary>
        /// Reflection-based GainHPAction trigger. Gains with no CardSource never match, and the
        /// method receives only the action and the effect.
        /// </summary>
        private void AddOnGainHPStatusEffect(OnGainHPStatusEffect effect, CardSource cardSource, List<ITrigger> triggers)
        {
            Func<Card, bool> sourceMatch = effect.SourceCriteria.GetExpression();
            Func<Card, bool> targetMatch = effect.TargetCriteria.GetExpression();

            Func<GainHPAction, IEnumerator> actionResponse = null;
            List<TriggerType> types = new List<TriggerType>();
            Trigger<GainHPAction> ddTrigger = null;

            if (effect is OnGainHPStatusEffect)
            {
                OnGainHPStatusEffect onGainHP = effect;
                actionResponse = (GainHPAction hp) => GameController.RunReflectionEnumerator(onGainHP.CardWithMethod, onGainHP.MethodToExecute, new object[] { hp, effect });
                types.AddRange(onGainHP.TriggerTypes);
            }
            else
            {
                Log.Warning("Unimplemented OnGainHPStatusEffect type. Please add it to GameController.OnGainHPStatusEffect");
                // Not returning early because we'd ideally like expiry effects to still work, even if something else is broken
            }

            Func<GainHPAction, IEnumerator> response = (GainHPAction action) => DoStatusEffect(actionResponse, action, effect, ddTrigger);

            TriggerTiming when = effect.BeforeOrAfter == BeforeOrAfter.Before ? TriggerTiming.Before : TriggerTiming.After;
            TriggerPriority? priority = null;
            if (effect.Priority != null)
            {
                priority = (TriggerPriority)effect.Priority;
            }

            ddTrigger = new Trigger<GainHPAction>(
                GameController,
                (GainHPAction hp) => hp.CardSource != null && sourceMatch(hp.CardSource.Card) && targetMatch(hp.HpGainer),
                response,
                types,
                when,
                cardSource,
                priority: priority);
            ddTrigger.StatusEffect = effect;
            GameController.AddTrigger(ddTrigger);
            triggers.Add(ddTrigger);

        }

        /// <summary>
        /// Immediate action for MakeTargetStatusEffect. It calls MakeTargettable with the card
        /// criteria and a function giving MaximumHitPoints for each card. A hero controller is
        /// passed only when the effect's source card is owned by a hero turn taker, and null
        /// otherwise. StatusEffectExpiredResponse later calls RemoveTargets with the same criteria.
        /// </summary>
        private IEnumerator AddMakeTargetStatusEffect(MakeTargetStatusEffect effect, CardSource cardSource)
        {
            Func<Card, bool> cardsToMakeTargets = effect.CardsToMakeTargets.GetExpression();
            HeroTurnTakerController heroTTC = null;
            var effectSource = GameController.FindTurnTakerController(effect.CardSource.Owner);
            if (effectSource.IsHero)
            {
                heroTTC = effectSource.ToHero();
            }
            IEnumerator makeTargets = this.GameController.MakeTargettable(heroTTC, cardsToMakeTargets, (Card t) => effect.MaximumHitPoints, cardSource);

            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(makeTargets);
            }
            else
            {
                GameController.ExhaustCoroutine(makeTargets);
                yield return null;
            }


        }

        /// <summary>
        /// Turns each expiry criteria that HasCriteria into After triggers of type RemoveTrigger,
        /// all answered by StatusEffectExpiredResponse. Move and target-removal criteria each add
        /// two triggers, one for the single action and one for the bulk form. Several criteria can
        /// coexist, and whichever trigger fires first expires the effect. The list is returned so
        /// the caller can attach the triggers to the controller.
        /// </summary>
        private IEnumerable<ITrigger> AddStatusEffectExpiry(StatusEffect effect, CardSource cardSource)
        {
            // These triggers are used to expire status effects
            ITrigger trigger = null;

            // Create expiry conditions
            IEnumerable<TriggerType> types = new TriggerType[] { TriggerType.RemoveTrigger };

            var when = TriggerTiming.After;

            List<ITrigger> triggers = new List<ITrigger>();

            if (effect.ToTurnPhaseExpiryCriteria.HasCriteria)
            {
                // Add status effect expiry for a particular turn phase
                Func<TurnPhase, bool> toPhaseMatch = effect.ToTurnPhaseExpiryCriteria.GetExpression();

                trigger = new Trigger<PhaseChangeAction>(
                    GameController,
                    (PhaseChangeAction phaseChange) => toPhaseMatch(phaseChange.ToPhase),
                    (PhaseChangeAction phaseChange) => StatusEffectExpiredResponse(phaseChange, effect, cardSource),
                    types,
                    when,
                    cardSource);
                trigger.StatusEffect = effect;
                GameController.AddTrigger(trigger);
                triggers.Add(trigger);
            }

            if (effect.FromTurnPhaseExpiryCriteria.HasCriteria)
            {
                // Add status effect expiry for a particular turn phase
                Func<TurnPhase, bool> fromPhaseMatch = effect.FromTurnPhaseExpiryCriteria.GetExpression();

                trigger = new Trigger<PhaseChangeAction>(
                        GameController,
                        (PhaseChangeAction phaseChange) => fromPhaseMatch(phaseChange.FromPhase),
                        (PhaseChangeAction phaseChange) => StatusEffectExpiredResponse(phaseChange, effect, cardSource),
                        types,
                        when,
                        cardSource);
                trigger.StatusEffect = effect;
                GameController.AddTrigger(trigger);
                triggers.Add(trigger);
            }

            if (effect.CardDestroyedExpiryCriteria.HasCriteria)
            {
                Func<Card, bool> destroyCardMatch = effect.CardDestroyedExpiryCriteria.GetExpression();

                trigger = new Trigger<DestroyCardAction>(
                    GameController,
                    (DestroyCardAction destroyCard) => destroyCardMatch(destroyCard.CardToDestroy.Card) && destroyCard.WasCardDestroyed,
                    (DestroyCardAction destroyCard) => StatusEffectExpiredResponse(destroyCard, effect, cardSource),
                    types,
                    when,
                    cardSource);
                trigger.StatusEffect = effect;
                GameController.AddTrigger(trigger);
                triggers.Add(trigger);
            }

            if (effect.CardMovedExpiryCriteria.HasCriteria)
            {
                Func<Card, Location, Location, bool> moveCardMatch = effect.CardMovedExpiryCriteria.GetExpression();

                trigger = new Trigger<MoveCardAction>(
                    GameController,
                    (MoveCardAction moveCard) => moveCardMatch(moveCard.CardToMove, moveCard.Origin, moveCard.Destination),
                    (MoveCardAction moveCard) => StatusEffectExpiredResponse(moveCard, effect, cardSource),
                    types,
                    when,
                    cardSource);
                trigger.StatusEffect = effect;
                GameController.AddTrigger(trigger);
                triggers.Add(trigger);

                // Same for bulk moves
                trigger = new Trigger<BulkMoveCardsAction>(
                    GameController,
                    (BulkMoveCardsAction moveCard) => moveCard.CardsToMove.Where(c => moveCardMatch(c, c.Location, moveCard.Destination)).Count() > 0,
                    (BulkMoveCardsAction moveCard) => StatusEffectExpiredResponse(moveCard, effect, cardSource),
                    types,
                    when,
                    cardSource);
                // The bulk trigger above uses each card's current Location as the origin. It
                // matches when at least one card of the batch passes, so one matching card among
                // ten is enough.
                trigger.StatusEffect = effect;
                GameController.AddTrigger(trigger);
                triggers.Add(trigger);
            }

            if (effect.TargetLeavesPlayExpiryCriteria.HasCriteria)
            {
                Func<Card, bool> targetLeavesMatch = effect.TargetLeavesPlayExpiryCriteria.GetExpression();

                trigger = new Trigger<TargetLeavesPlayAction>(
                    GameController,
                    (TargetLeavesPlayAction a) => targetLeavesMatch(a.TargetLeavingPlay),
                    (TargetLeavesPlayAction a) => StatusEffectExpiredResponse(a, effect, cardSource),
                    types,
                    when,
                    cardSource);
                trigger.StatusEffect = effect;
                GameController.AddTrigger(trigger);
                triggers.Add(trigger);
            }

            if (effect.TargetRemovedExpiryCriteria.HasCriteria)
            {
                Func<Card, bool> targetRemovedMatch = effect.TargetRemovedExpiryCriteria.GetExpression();

                trigger = new Trigger<RemoveTargetAction>(
                    GameController,
                    (RemoveTargetAction removeTarget) => targetRemovedMatch(removeTarget.CardToRemoveTarget),
                    (RemoveTargetAction removeTarget) => StatusEffectExpiredResponse(removeTarget, effect, cardSource),
                    types,
                    when,
                    cardSource);
                trigger.StatusEffect = effect;
                GameController.AddTrigger(trigger);
                triggers.Add(trigger);

                // Also the plural version
                trigger = new Trigger<BulkRemoveTargetsAction>(
                    GameController,
                    (BulkRemoveTargetsAction removeTarget) => removeTarget.CardsToRemoveTargets.Where(c => targetRemovedMatch(c)).Count() > 0,
                    (BulkRemoveTargetsAction removeTarget) => StatusEffectExpiredResponse(removeTarget, effect, cardSource),
                    types,
                    when,
                    cardSource);
                // As with bulk moves, one matching card in the batch is enough.
                trigger.StatusEffect = effect;
                GameController.AddTrigger(trigger);
                triggers.Add(trigger);
            }

            // For status effects that expire when a specific status effect ends
            if (effect.StatusEffectEndsExpiryCriteria.HasCriteria)
            {
                // Lets one effect end when another named effect expires, by matching the
                // StatusEffect of each ExpireStatusEffectAction.
                Func<StatusEffect, bool> statusEffectEndsMatch = effect.StatusEffectEndsExpiryCriteria.GetExpression();
                trigger = new Trigger<ExpireStatusEffectAction>(
                    GameController,
                    (ExpireStatusEffectAction e) => statusEffectEndsMatch(e.StatusEffect),
                    (ExpireStatusEffectAction e) => StatusEffectExpiredResponse(e, effect, cardSource),
                    types,
                    when,
                    cardSource);
                GameController.AddTrigger(trigger);
                triggers.Add(trigger);
            }

            // Cancel if the card flips
            if (cardSource.Card.IsHeroCharacterCard && cardSource.Card.IsFlipped
                    || (effect.CardFlippedExpiryCriteria != null && effect.CardFlippedExpiryCriteria.HasCriteria))
            {
				// Removes the effect as soon as the card flips.				
				effect.CardFlippedExpiryCriteria.Card = cardSource.Card;
				// The flip criteria is pinned to the source card before its expression is built,
				// so only flips of that card match. This branch also runs for a flipped hero
				// character source when the effect set no flip criteria of its own.
				Func<Card, bool> removeOnFlip = effect.CardFlippedExpiryCriteria.GetExpression();

                trigger = new Trigger<FlipCardAction>(GameController,
                    (FlipCardAction f) => removeOnFlip(f.CardToFlip.Card),
                    (FlipCardAction f) => StatusEffectExpiredResponse(f, effect, cardSource),
                    types,
                    when,
                    cardSource);
                trigger.StatusEffect = effect;
                GameController.AddTrigger(trigger);
                triggers.Add(trigger);
            }

            // For UsePower triggered effects
            if (effect.UsePowerExpiryCriteria.HasCriteria)
            {
                Func<Card, TurnTaker, bool> powerUseMatch = effect.UsePowerExpiryCriteria.GetExpression();

                trigger = new Trigger<UsePowerAction>(GameController,
                (UsePowerAction usePower) =>
                {
                    // The match receives null for the turn taker when the power's controller is
                    // missing or is not a hero.
                    HeroTurnTaker hero = null;
                    if (usePower.Power.TurnTakerController != null && usePower.Power.TurnTakerController.IsHero)
                    {
                        hero = usePower.Power.TurnTakerController.ToHero().HeroTurnTaker;
                    }
                    return powerUseMatch(usePower.Power.CardController.Card, hero);
                },
                   (UsePowerAction usePower) => StatusEffectExpiredResponse(usePower, effect, cardSource), types, when, cardSource);
                trigger.StatusEffect = effect;
                GameController.AddTrigger(trigger);
                triggers.Add(trigger);
            }

            return triggers;
        }

        /// <summary>
        /// Response for every expiry trigger built in AddStatusEffectExpiry. It first expires the
        /// effect through GameController, then posts a removal message for actions outside the
        /// listed removal types; a bulk move is not listed, so it does post one. Last, it undoes
        /// side effects that outlive the triggers: made targets go through RemoveTargets, and
        /// blocked phase triggers get their always-false criterion removed.
        /// </summary>
        private IEnumerator StatusEffectExpiredResponse(GameAction gameAction, StatusEffect effect, CardSource cardSource)
        {
            // Remove the status effect
            var expire = GameController.ExpireStatusEffect(effect, cardSource);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(expire);
            }
            else
            {
                GameController.ExhaustCoroutine(expire);
                yield return null;
            }

            // Some status effects expire upon removal, which we don't show messages for
            if (!(gameAction is DestroyCardAction)
                      && !(gameAction is MoveCardAction)
                      && !(gameAction is IncreasePowerNumberOfUsesAction)
                      && !(gameAction is RemoveTargetAction)
                      && !(gameAction is BulkRemoveTargetsAction)
                      && !(gameAction is TargetLeavesPlayAction))
            {
                Log.Debug(LogName.HurrierLog, "Notice: an ongoing effect just expired: " + effect.ToString());
                var e = GameController.DoAction(new StatusEffectMessageAction(
                    cardSource,
                    effect,
                    StatusEffectMessageAction.StatusEffectState.Removing,
                    Priority.Medium,
                    null,
                    true));
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(e);
                }
                else
                {
                    GameController.ExhaustCoroutine(e);
                    yield return null;
                }
            }

            if (effect is MakeTargetStatusEffect)
            {
                MakeTargetStatusEffect makeTarget
                    = effect as MakeTargetStatusEffect;
                var makeNotTarget = GameController.RemoveTargets(makeTarget.CardsToMakeTargets.GetExpression(), cardSource);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(makeNotTarget);
                }
                else
                {
                    GameController.ExhaustCoroutine(makeNotTarget);
                    yield return null;
                }

            }

            if (effect is PreventPhaseEffectStatusEffect)
            {
                PreventPhaseEffectStatusEffect preventPhase
                    = effect as PreventPhaseEffectStatusEffect;
                RemovePreventPhaseEffectStatusEffect(preventPhase, cardSource);

            }
        }

        /// <summary>
        /// Full removal without the expiry response. No message is posted, and made targets and
        /// blocked phase triggers are not undone.
        /// </summary>
        public void RemoveStatusEffect(StatusEffect effect)
        {
            RemoveStatusEffectTriggersAndControllers(effect);
			GameController.Game.StatusEffects.Remove(effect);
        }

        /// <summary>
        /// Triggers are found by their StatusEffect property, so only triggers with it set are
        /// removed here. Controllers are matched by reference.
        /// </summary>
        private void RemoveStatusEffectTriggersAndControllers(StatusEffect effect)
        {
            var triggersToDestroy = GameController.FindTriggersWhere((ITrigger t) => t.StatusEffect == effect);
            foreach (var trigger in triggersToDestroy)
            {
                GameController.RemoveTrigger(trigger, false);
            }

            var statusControllers = _statusEffectControllers.Where(sec => sec.StatusEffect == effect);

            // The Where query is lazy and re-evaluated by each ElementAt, so removing from the end
            // keeps the indexes valid. With three matches, index 2 is removed first, then the
            // query holds two and index 1 still exists.
            for (int i = statusControllers.Count() - 1; i >= 0; i--)
            {
                RemoveStatusEffectController(statusControllers.ElementAt(i));
            }
        }

        /// <summary>
        /// Returns the DealDamageAction response for a damage effect and appends its trigger types
        /// to types. Before building the response it records the effect on the shared cardSource
        /// through SetStatusEffectSource. A redirect with a fixed target and FinalTargetRegainsHP
        /// also registers a GainHP trigger, listed in associatedTriggers when that list is given.
        /// An unknown subtype returns null.
        /// </summary>
        private Func<DealDamageAction, IEnumerator> GetStatusEffectResponse(StatusEffect effect, List<TriggerType> types, ITrigger trigger, CardSource cardSource, List<ITrigger> associatedTriggers = null)
        {
            // Set up the action response
            Func<DealDamageAction, IEnumerator> actionResponse = null;
            cardSource.SetStatusEffectSource(effect);
            if (effect is IncreaseDamageStatusEffect)
            {
                actionResponse =
                    (dealDamage) => GameController.IncreaseDamage(dealDamage, (effect as IncreaseDamageStatusEffect).Amount, false, cardSource);
                types.Add(TriggerType.IncreaseDamage);
            }
            else if (effect is ReduceDamageStatusEffect)
            {
                actionResponse = (dealDamage) => GameController.ReduceDamage(dealDamage, (effect as ReduceDamageStatusEffect).Amount, trigger, cardSource);
                if (effect.NumberOfUses != null)
                {
                    // A limited-use reduction also sets its damage amount criterion to greater
                    // than 0, changing the effect's own criteria object.
                    types.Add(TriggerType.ReduceDamageOneUse);
                    (effect as ReduceDamageStatusEffect).DamageAmountCriteria.GreaterThan = 0;
                }
                else
                {
                    types.Add(TriggerType.ReduceDamage);
                }
            }
            else if (effect is CannotDealDamageStatusEffect)
            {
                actionResponse = (dealDamage) => GameController.CancelAction(dealDamage, cardSource: cardSource);
                types.Add(TriggerType.CancelAction);
            }
            else if (effect is ImmuneToDamageStatusEffect)
            {
                actionResponse = (dealDamage) => GameController.ImmuneToDamage(dealDamage, cardSource);
                types.Add(TriggerType.ImmuneToDamage);
            }
            else if (effect is RedirectDamageStatusEffect)
            {
                var redirect = (RedirectDamageStatusEffect)effect;
                // A fixed RedirectTarget is used when set. Otherwise the decision maker of the
                // damage's card picks a target other than the current one that passes
                // RedirectableTargets, optionally when IsOptional is set. With neither, the
                // response is null.
                actionResponse = (dd) =>
                {
                    if (redirect.RedirectTarget != null)
                    {
                        return GameController.RedirectDamage(dd, redirect.RedirectTarget, cardSource);
                    }
                    else if (redirect.RedirectableTargets.HasCriteria)
                    {
                        return GameController.SelectTargetAndRedirectDamage(dd.CardSource.CardController.DecisionMaker, c => c != dd.Target && redirect.RedirectableTargets.GetExpression()(c), dd, optional: redirect.IsOptional, cardSource: cardSource);
                    }
                    else
                    {
                        return null;
                    }
                };
                
                if (redirect.FinalTargetRegainsHP != null && redirect.RedirectTarget != null)
                {
                    // Fires after the fixed redirect target takes damage that carries a
                    // RedirectDamageAction modifier from this same cardSource, then heals that
                    // target. For example, 3 redirected damage with FinalTargetRegainsHP 2 is
                    // followed by a gain of 2 HP.
                    var finalTargetRegainedDamageShortly = new Trigger<DealDamageAction>(
                    GameController,
                    (dd) => dd.Target == redirect.RedirectTarget && dd.DidDealDamage && dd.DamageModifiers.Any(dm => dm is RedirectDamageAction && dm.CardSource == cardSource),
                    (dd) => GameController.GainHP(redirect.RedirectTarget, redirect.FinalTargetRegainsHP.Value, cardSource: cardSource),
                    new TriggerType[] { TriggerType.GainHP },
                    TriggerTiming.After,
                    cardSource);
                    if (associatedTriggers != null)
                    {
						// Need to keep these triggers as we want to remove them
						associatedTriggers.Add(finalTargetRegainedDamageShortly);
                    }
                    GameController.AddTrigger(finalTargetRegainedDamageShortly);
                }
                types.Add(TriggerType.RedirectDamage);
            }
            else if (effect is ChangeDamageTypeStatusEffect)
            {
                var changeType = (ChangeDamageTypeStatusEffect)effect;
                actionResponse = (dealDamage) => GameController.ChangeDamageType(dealDamage, changeType.DamageType, cardSource);
                types.Add(TriggerType.ChangeDamageType);
			}
			else if (effect is MakeDamageIrreducibleStatusEffect)
			{
				actionResponse = (dealDamage) => GameController.MakeDamageIrreducible(dealDamage, cardSource);
				types.Add(TriggerType.MakeDamageIrreducible);
			}
			else
            {
                Log.Warning("Unimplemented DealDamageStatusEffect type. Please add it to GameController.GetStatusEffectResponse");
            }

            return actionResponse;
        }

        /// <summary>
        /// Runs the effect-specific response and only then spends one use of the effect's
        /// controller. Without Unity the response is exhausted before the decrement with no yield
        /// in between, so a last use removes the effect within the same step.
        /// </summary>
        private IEnumerator DoStatusEffect<T>(Func<T, IEnumerator> actionResponse, T action, StatusEffect effect, ITrigger trigger)
            where T : GameAction
        {
            var response = actionResponse(action);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(response);
            }
            else
            {
                GameController.ExhaustCoroutine(response);
            }
            // The controller is looked up by reference when the trigger fires. If the effect is
            // already gone the lookup is null, and DecrementNumberOfUses does nothing.
            DecrementNumberOfUses(FindStatusEffectController(effect));
            yield return null;
        }

        /// <summary>
        /// Every controller goes into the flat list. ActivateEffectStatusEffect controllers are
        /// also indexed under ActivatesEffects for GetStatusEffectControllersInList.
        /// </summary>
        private void AddStatusEffectController(StatusEffectController sec)
        {
            _statusEffectControllers.Add(sec);
            if (sec.StatusEffect is ActivateEffectStatusEffect)
            {
                _statusEffectControllerList[CardControllerListType.ActivatesEffects].Add(sec);
            }
        }

        /// <summary>
        /// Returns the live list for a known key. Enumerating it while a controller is added or
        /// removed throws, as with any List&lt;T&gt;. An unknown key yields a fresh empty list.
        /// </summary>
        public IEnumerable<StatusEffectController> GetStatusEffectControllersInList(CardControllerListType type)
        {
            if (_statusEffectControllerList.ContainsKey(type))
            {
                return _statusEffectControllerList[type];
            }
            return new List<StatusEffectController>();
        }

        /// <summary>
        /// Removes the controller from the flat list and from every keyed list that holds it.
        /// </summary>
        private void RemoveStatusEffectController(StatusEffectController sec)
        {
            _statusEffectControllers.Remove(sec);
            foreach (var listType in Enum.GetValues(typeof(CardControllerListType)))
            {
                if (_statusEffectControllerList[(CardControllerListType)listType].Contains(sec))
                {
                    _statusEffectControllerList[(CardControllerListType)listType].Remove(sec);
                }
            }
        }

        /// <summary>
        /// Calls ReplaceReferences with both cards on each effect that has a registered controller.
        /// </summary>
        public void ReplaceStatusEffectReferences(Card cardA, Card cardB)
        {
            foreach (var sec in _statusEffectControllers)
            {
                sec.StatusEffect.ReplaceReferences(cardA, cardB);
            }
        }

        /// <summary>
        /// The first AllowSetNumberOfPowerUseStatusEffect whose criteria match the power, and whose
        /// CardSource is unset or equals the power's source card, decides the answer:
        /// numberOfTimesAlreadyUsed below Amount. For example, Amount 2 gives true after 1 use and
        /// false after 2. A criteria match with a different CardSource moves on to the next effect.
        /// With no deciding effect the answer is false.
        /// </summary>
        public bool AskIfPowerCanBeReused(Power power, int numberOfTimesAlreadyUsed)
        {
            foreach (var effect in _statusEffectControllers.Where(sec => sec.StatusEffect is AllowSetNumberOfPowerUseStatusEffect).Select(sec => sec.StatusEffect))
            {
                var sePower = (effect as AllowSetNumberOfPowerUseStatusEffect);
                if (sePower.UsePowerCriteria.GetExpression()(power.CardController.Card, power.TurnTakerController.ToHero().HeroTurnTaker))
                {
                    if (sePower.UsePowerCriteria.CardSource == null || sePower.UsePowerCriteria.CardSource == power.CardSource.Card)
                        return numberOfTimesAlreadyUsed < sePower.Amount;
                }
            }
            return false;
        }

        /// <summary>
        /// Response for DealDamageAfterUsePowerStatusEffect. The source is the effect's
        /// DamageSource, or else the character card FindCharacterCard stores for ddEffect.Hero
        /// (null if none is stored). With no fixed Target the hero picks NumberOfTargets targets
        /// and cannot decline. Otherwise the fixed target is hit directly. Both paths use a new
        /// CardSource built from the controller of the effect's own CardSource card.
        /// </summary>
        private IEnumerator UsePowerDealDamageResponse(UsePowerAction usePower, DealDamageAfterUsePowerStatusEffect ddEffect)
        {
            // Check if we know the source card
            HeroTurnTakerController hero = usePower.Power.TurnTakerController.ToHero();
            Card source = ddEffect.DamageSource;

            if (source == null)
            {
                var storedCharacter = new List<Card>();
                var response = GameController.FindCharacterCard(hero, ddEffect.Hero, SelectionType.DealDamage, storedCharacter);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(response);
                }
                else
                {
                    GameController.ExhaustCoroutine(response);
                    yield return null;
                }
                // source stays null when FindCharacterCard stored nothing.
                source = storedCharacter.FirstOrDefault();
            }

            if (ddEffect.Target == null)
            {
                var response = GameController.SelectTargetsAndDealDamage(
                    hero,
                    source: new DamageSource(GameController, source),
                    amount: ddEffect.Amount,
                    damageType: ddEffect.DamageType,
                    numberOfTargets: (int)ddEffect.NumberOfTargets,
                    optional: false,
                    requiredTargets: null,
                    isIrreducible: ddEffect.IsIrreducible,
                    cardSource: new CardSource(GameController.FindCardController(ddEffect.CardSource))
                    );
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(response);
                }
                else
                {
                    GameController.ExhaustCoroutine(response);
                    yield return null;
                }

            }
            else
            {
                var response = GameController.DealDamage(
                    new DamageSource(GameController, source), 
                    ddEffect.Target, 
                    ddEffect.Amount, 
                    ddEffect.DamageType,
                    ddEffect.IsIrreducible,
                    cardSource: new CardSource(GameController.FindCardController(ddEffect.CardSource)));
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(response);
                }
                else
                {
                    GameController.ExhaustCoroutine(response);
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Spends one use on each controller in cardSource.AssociatedStatusEffectControllers that
        /// is still registered. Controllers already removed are skipped.
        /// </summary>
        public void InformDamageWasPrevented(CardSource cardSource)
        {
			foreach (var sec in cardSource.AssociatedStatusEffectControllers)
            {
                if (StatusEffectControllers.Contains(sec))
                {
                    DecrementNumberOfUses(sec);
                }
            }
        }

        /// <summary>
        /// Acts only on a non-null controller whose effect has a use count, and only when
        /// GameController.RealMode is true. Reaching zero or below removes the controller's
        /// triggers, the effect from Game.StatusEffects, and the controller. For example,
        /// NumberOfUses 3 becomes 2 and the effect stays, while 1 becomes 0 and all three are
        /// removed.
        /// </summary>
        private void DecrementNumberOfUses(StatusEffectController sec)
        {
            if (sec != null)
            {
                if (sec.StatusEffect.NumberOfUses != null && GameController.RealMode)
                {
                    sec.StatusEffect.NumberOfUses = sec.StatusEffect.NumberOfUses - 1;
                    if (sec.StatusEffect.NumberOfUses <= 0)
                    {
                        foreach (var trigger in sec.Triggers)
                        {
                            GameController.RemoveTrigger(trigger, false);
                        }
                        GameController.Game.StatusEffects.Remove(sec.StatusEffect);
                        RemoveStatusEffectController(sec);
                    }
                }
            }
        }


        /// <summary>
        /// ChoosePhaseOrder response. It rewrites p.ToPhase to the hero's choice among core phases
        /// not yet entered this turn. When none are left, the turn taker's last phase is used and
        /// the effect expires. If no phase is found, ToPhase keeps its value.
        /// </summary>
        public IEnumerator ChooseNextPhase(PhaseChangeAction p, ChoosePhaseOrderStatusEffect effect, CardSource cardSource)
        {
            HeroTurnTakerController hero = this.GameController.FindHeroTurnTakerController(p.ToPhase.TurnTaker.ToHero());

            // Get a list of phases which are not start or end phases and were not entered yet this turn
            var phases = this.GetUnenteredCoreTurnPhasesForHeroThisTurn(hero.HeroTurnTaker);

            TurnPhase selectedPhase = null;

            // Ask which phase the hero wants to start with
            if (phases.Count() > 0)
            {
				var storedResults = new List<SelectTurnPhaseDecision>();
				IEnumerator coroutine = GameController.SelectPhase(hero, phases, SelectionType.ChoosePhaseOrder, storedResults);
				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(coroutine);
				}
				else
				{
					GameController.ExhaustCoroutine(coroutine);
					yield return null;
				}
				// Must follow the awaited or exhausted SelectPhase coroutine, so that
				// storedResults already holds the decision.
				selectedPhase = GameController.GetSelectedPhase(storedResults);
            }
            else
            {
                // If we get here, that means we've done all the phases the hero is allowed to do!  Turn ends.
                selectedPhase = p.ToPhase.TurnTaker.TurnPhases.Where(tp => tp.Phase == GameController.FindLastPhase(p.ToPhase.TurnTaker)).FirstOrDefault();

                // The effect ends itself once the hero has no core phases left to choose.
                var expireE = GameController.ExpireStatusEffect(effect, cardSource);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(expireE);
                }
                else
                {
                    GameController.ExhaustCoroutine(expireE);
                    yield return null;
                }
            }

            if (selectedPhase != null)
            {
                p.ToPhase = selectedPhase;
            }

            yield return null;
        }

        public IEnumerable<TurnPhase> GetUnenteredCoreTurnPhasesForHeroThisTurn(HeroTurnTaker hero)
        {
            // Holds the phases entered this turn by any turn taker; the next line narrows them to
            // this hero.
            var phasesEntered = GameController.Game.Journal.PhaseChangeEntriesThisTurn().Select(pcje => pcje.ToPhase);
            var enteredTurnPhases = phasesEntered.Where(pcje => pcje.TurnTaker == hero);
            // A phase counts as entered if any journal entry this turn moved into it. Start and
            // end phases are never offered. For example, with phases Start, A, B, C, End and only
            // A entered, B and C remain.
            return hero.TurnPhases.Where(tp => !enteredTurnPhases.Contains(tp) && !tp.IsStart && !tp.IsEnd);
        }

        public StatusEffectController FindStatusEffectController(StatusEffect effect)
        {
            // Returns the first controller holding this exact effect object, or null.
            // DecrementNumberOfUses accepts a null result.
            return _statusEffectControllers.Where(c => c.StatusEffect == effect).FirstOrDefault();
        }

		/// <summary>
		/// Single-step empty coroutine for places where a response must be an IEnumerator but
		/// nothing should happen.
		/// </summary>
		private IEnumerator DoNothing() {
			yield return null;
		}

        /// <summary>
        /// The keyed lists are emptied but their keys stay, so later adds and removes still find
        /// them.
        /// </summary>
        public void RemoveAllStatusEffectControllers()
        {
			// Clears the game's effect list first, then both local collections.
			GameController.Game.RemoveAllStatusEffects();
            _statusEffectControllers.Clear();
            foreach (var list in _statusEffectControllerList.Values)
            {
                list.Clear();
            }
        }

        /// <summary>
        /// Read on every use rather than cached, so a change on GameController applies from the
        /// next coroutine step.
        /// </summary>
        private bool UseUnityCoroutines { get { return GameController.UseUnityCoroutines; } }
    }
}
