/*
 * Finds phase-change triggers that match the start of this card's turn taker's turn. To each one
 * it adds a condition that rejects environment phases and an alternative condition that accepts
 * environment start and end phases. It undoes these changes when the card leaves play.
 * AddLastTriggers registers three triggers that rescan for matching triggers: before a change into
 * an environment end phase, after a villain flip, and after any card play. ApplyChangeTo edits
 * each trigger it finds once and records it in _triggersChanged, and RestoreTriggersOnDestroy
 * walks that list to remove the edits. Separately, at the end of its own turn, players discard,
 * and the card destroys itself if enough cards are discarded in total.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.OmnitronIV
{
    public class OverchargedSystemsCardController : CardController
    {
        public OverchargedSystemsCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // The list is created here so the end-of-turn message check can count it even before
            // AddLastTriggers has run.
            _triggersChanged = new List<ITrigger>();
        }

        #region Overrides of CardController

        public override void AddTriggers()
        {
            // The message appears only when at least one trigger has been edited.
            AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker && _triggersChanged.Count() > 0, pa => SendMessage(Card.Title + " causes all start of turn effects during the environment turn to also act at the end of the environment turn...", Priority.Low, null, true), TriggerType.ShowMessage, null);

            AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (p) => DiscardToDestroyResponse(p), new TriggerType[] { TriggerType.DiscardCard, TriggerType.DestroyCard }, null);
        }

        private IEnumerator DiscardToDestroyResponse(PhaseChangeAction p)
        {
            List<DiscardCardAction> storedResults = new List<DiscardCardAction>();
            // Discards from every player are gathered into storedResults so they can be totalled
            // below.
            IEnumerator coroutine = EachPlayerDiscardsCards(0, null, storedResults, true, null, true, null);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            // Example: with H = 3 the threshold is 5, so five or more discarded cards in total
            // destroy this card, and four do not.
            if (GetNumberOfCardsDiscarded(storedResults) >= this.H + 2)
            {
                coroutine = DestroyCard(Card, false, null, null, null, null, null, null);
                if (UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
            yield break;
        }

        public override void AddLastTriggers()
        {
            // Resetting starts tracking afresh. RestoreTriggersOnDestroy only restores triggers
            // that are in this list.
            _triggersChanged = new List<ITrigger>();

            Func<PhaseChangeAction, bool> where = (PhaseChangeAction p) => p.ToPhase.IsEnd && p.ToPhase.TurnTaker.IsEnvironment;
            // Fires before the phase change takes effect, so the edits are in place before that
            // environment end phase is entered.
            AddTrigger<PhaseChangeAction>(where, (PhaseChangeAction p) => ApplyChangesResponse(p), TriggerType.ChangeTriggerCriteria, TriggerTiming.Before, ActionDescription.Unspecified, false, true, null, false, null, null);

            Func<FlipCardAction, bool> whereAfter = (FlipCardAction f) => f.CardToFlip.Card.IsVillain;
            // Villain flips and card plays can bring in or change triggers, so the scan runs again
            // after each one.
            AddTrigger<FlipCardAction>(whereAfter, (FlipCardAction f) => ApplyChangesResponse(f), TriggerType.ChangeTriggerCriteria, TriggerTiming.After, ActionDescription.Unspecified, false, true, null, false, null, null);

            Func<PlayCardAction, bool> whereAfterPlay = (PlayCardAction p) => true;
            AddTrigger<PlayCardAction>(whereAfterPlay, (PlayCardAction p) => ApplyChangesResponse(p), TriggerType.ChangeTriggerCriteria, TriggerTiming.After, ActionDescription.Unspecified, false, true, null, false, null, null);

            // Restoration is tied to leaving play, so the edits do not outlast the card.
            AddBeforeLeavesPlayActions(action => RestoreTriggersOnDestroy(action));
        }

        /// <summary>
        /// Calling AddLastTriggers here sets up the scanning triggers and a fresh tracking list
        /// when the card is played.
        /// </summary>
        public override IEnumerator Play()
        {
            AddLastTriggers();
            yield return null;
        }

        #endregion

        #region Responses

        private IEnumerator ApplyChangesResponse(GameAction action)
        {
            // First throws if this turn taker has no start phase.
            TurnPhase startPhase = TurnTaker.TurnPhases.Where((TurnPhase phase) => phase.IsStart).First();
            // This phase change is never performed. It only serves as a probe for testing each
            // trigger's type and criteria.
            PhaseChangeAction fakeStart = new PhaseChangeAction(GetCardSource(null), null, startPhase, startPhase.IsEphemeral, false);
            // Find all triggers that specify catching the beginning of the environment turn
            FindTriggersWhere((ITrigger t) => !_triggersChanged.Contains(t) && t is PhaseChangeTrigger && t.DoesMatchTypeAndCriteria(fakeStart)).ForEach((t) => ApplyChangeTo(t as PhaseChangeTrigger));
            yield return null;
        }

        private void ApplyChangeTo(PhaseChangeTrigger trigger)
        {
            // The fields are overwritten on every call, so they hold the delegates from the most
            // recent edit. Those are the ones RestoreTriggersOnDestroy removes.
            _addition = (PhaseChangeAction p) => !p.ToPhase.IsEnvironment;
            trigger.AddAdditionalCriteria(_addition);
            _alternative = (PhaseChangeAction p) => p.ToPhase.IsEnvironment && (p.ToPhase.IsStart || p.ToPhase.IsEnd);
            trigger.AddAlternativeCriteria(_alternative);
            // Recording the trigger keeps later scans from editing it a second time, because the
            // scan skips triggers already in the list.
            _triggersChanged.Add(trigger);
        }

        private IEnumerator RestoreTriggersOnDestroy(GameAction action)
        {
            // Both stored delegates are removed from each recorded trigger.
            foreach (PhaseChangeTrigger trigger in _triggersChanged)
            {
                trigger.RemoveAdditionalCriteria(_addition);
                trigger.RemoveAlternativeCriteria(_alternative);

                // If it's currently the environment turn, then the specific trigger will be changed for the next trigger (that might be waiting to act)
                if (this.GameController.ActiveTurnPhase.TurnTaker.IsEnvironment && this.GameController.ActiveTurnPhase.IsEnd)
                {
                    // We can't just check if the trigger criteria matches the fake start phase, because the fake start phase 
                    // isn't going to match any of the triggers, due to the additional criteria and whatnot
                    TurnPhase endPhase = TurnTaker.TurnPhases.Where((TurnPhase phase) => phase.IsEnd).First();
                    // Like the start probe, this end-phase change is only matched against and
                    // never performed. First throws if there is no end phase.
                    PhaseChangeAction fakeEnd = new PhaseChangeAction(GetCardSource(null), null, endPhase, endPhase.IsEphemeral, false);
                    // The inhibitor is added only when the trigger's card is still in play with
                    // game text and the restored trigger fails the end-phase probe.
                    if (trigger.CardSource.CardController.CardWithoutReplacements.IsInPlayAndHasGameText && !trigger.DoesMatchTypeAndCriteria(fakeEnd))
                    {
                        // The inhibitor blocks only this trigger. Its expiry criterion accepts any
                        // PhaseChangeAction, so it lasts until the next phase change.
                        AddTemporaryTriggerInhibitor<PhaseChangeAction>((ITrigger t) => t == trigger, p => true);
                    }
                }
            }
            yield return null;
        }

        private void AddTemporaryTriggerInhibitor<T>(Func<ITrigger, bool> triggerCriteria, Func<T, bool> expiryCriteria) where T : GameAction
        {
            this.GameController.AddTemporaryTriggerInhibitor<T>(triggerCriteria, expiryCriteria, GetCardSource(null));
        }

        #endregion

        /// <summary>
        /// Holds the triggers already edited. It is used by the scan's skip check, the message
        /// condition and restoration.
        /// </summary>
        private List<ITrigger> _triggersChanged = null;
        private Func<PhaseChangeAction, bool> _addition, _alternative;
    }
}
