/*
 * Rewrites the end-of-turn phase triggers of villain-owned cards by adding a criterion that rules
 * out villain phases and an alternative that matches the owning villain's start phase. The rewrite
 * is undone when this card leaves play. Play installs the tracking triggers and applies the change
 * once. After that, phase changes into villain phases, villain flips and plays, and cards that
 * modify deck kind entering play re-run it. ApplyChangeTo records each changed trigger and its two
 * delegates, and RestoreTriggersOnDestroy removes exactly those delegates before clearing the
 * records.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.AbsoluteZero
{
    public class SubZeroAtmosphereCardController : CardController
    {
        public SubZeroAtmosphereCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // These are created here, but _triggersChanged is only created in AddLastTriggers, so
            // that method must run before anything adds to or restores the list.
            this._additions = new Dictionary<ITrigger, Func<PhaseChangeAction, bool>>();
            this._alternatives = new Dictionary<ITrigger, Func<PhaseChangeAction, bool>>();
        }
        public override IEnumerator Play()
        {
            // Installs the tracking triggers before the first apply, since ApplyChangeTo adds to
            // the list AddLastTriggers creates. ApplyChangesResponse does not read its action
            // argument, so null is passed.
            AddLastTriggers();
            IEnumerator routine = this.ApplyChangesResponse(null);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(routine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(routine);
                yield return null;
            }
            yield break;
        }
        public override void AddTriggers()
        {
            // userheaven names the side opposite this card's turn taker and fills all three {1}
            // slots of the message, which is sent at the start of each villain turn.
            string userheaven = IsVillain(this.TurnTaker) ? "hero" : "villain";
            AddStartOfTurnTrigger((TurnTaker tt) => this.IsVillain(tt), (PhaseChangeAction p) => SendMessage(string.Format("{0} causes {1} cards that would act at the end of the {1} turn to instead act at the start of the {1} turn...", Card.Title, userheaven), Priority.Low, null, true), TriggerType.ShowMessage, null);
        }

        public override void AddLastTriggers()
        {
            // A new list on each call; the two dictionaries are not reset here.
            this._triggersChanged = new List<ITrigger>();
            // Runs before the phase change into any villain phase, so matching end-of-turn
            // triggers are rewritten before that phase resolves.
            AddTrigger<PhaseChangeAction>(delegate (PhaseChangeAction p)
            {
                return IsVillain(p.ToPhase.TurnTaker);
            }, delegate (PhaseChangeAction p)
            {
                return ApplyChangesResponse(p);
            }, TriggerType.ChangeTriggerCriteria, TriggerTiming.Before);
            // Flips and plays of villain cards can bring new end-phase triggers into play, so the
            // apply runs again after them.
            AddTrigger<FlipCardAction>((FlipCardAction f) => IsVillain(f.CardToFlip.Card), delegate (FlipCardAction f)
            {
                return ApplyChangesResponse(f);
            }, TriggerType.ChangeTriggerCriteria, TriggerTiming.After);
            AddTrigger<PlayCardAction>((PlayCardAction p) => IsVillain(p.CardToPlay), delegate (PlayCardAction p)
            {
                return ApplyChangesResponse(p);
            }, TriggerType.ChangeTriggerCriteria, TriggerTiming.After);
            // A card in the ModifiesDeckKind list entering play causes a full restore and reapply
            // instead of a plain apply.
            AddTrigger<CardEntersPlayAction>((CardEntersPlayAction p) => this.GameController.IsInCardControllerList(p.CardEnteringPlay, CardControllerListType.ModifiesDeckKind), delegate (CardEntersPlayAction p)
            {
                return ReapplyAllTriggersResponse(p);
            }, TriggerType.ChangeTriggerCriteria, TriggerTiming.After);
            // Leaving play removes every added criterion before this card is gone.
            AddBeforeLeavesPlayActions((GameAction g) => RestoreTriggersOnDestroy(g));
        }


        /// <summary>
        /// The restore empties the records first. Otherwise the reapply would call Dictionary.Add
        /// with keys already present, which throws ArgumentException.
        /// </summary>
        private IEnumerator ReapplyAllTriggersResponse(GameAction action)
        {
            IEnumerator reset = this.RestoreTriggersOnDestroy(action);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(reset);
            }
            else
            {
                this.GameController.ExhaustCoroutine(reset);
                yield return null;
            }
            IEnumerator applying = this.ApplyChangesResponse(action);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(applying);
            }
            else
            {
                this.GameController.ExhaustCoroutine(applying);
                yield return null;
            }
            yield break;
        }
        private IEnumerator ApplyChangesResponse(GameAction action)
        {
            IEnumerable<TurnTakerController> villainControllers = from ttc in this.GameController.TurnTakerControllers
                                                          where this.IsVillain(ttc.TurnTaker)
                                                          select ttc;
            IEnumerator<TurnTakerController> enumerator = villainControllers.GetEnumerator();
            while (enumerator.MoveNext())
            {
                TurnTakerController villainController = enumerator.Current;
                // Takes the first end phase of each villain's turn; First throws
                // InvalidOperationException if a villain has no end phase.
                TurnPhase turnPhase = (from phase in villainController.TurnTaker.TurnPhases
                                       where phase.IsEnd
                                       select phase).First<TurnPhase>();
                // A synthetic change into that end phase, used only as a probe to find which
                // triggers would match it.
                PhaseChangeAction endOfVillainTurn = new PhaseChangeAction(GetCardSource(null), null, turnPhase, turnPhase.IsEphemeral);
                // Only PhaseChangeTriggers on villain-owned cards that match the probe are
                // collected and then rewritten.
                IEnumerable<ITrigger> changeMe = FindTriggersWhere((ITrigger t) => t is PhaseChangeTrigger && this.IsVillain(t.CardSource.Card.Owner) && t.DoesMatchTypeAndCriteria(endOfVillainTurn));
                changeMe.ForEach(delegate (ITrigger t)
                {
                    this.ApplyChangeTo((PhaseChangeTrigger)t);
                });
                // When the game is already in an end phase, a temporary trigger inhibitor is added
                // for the matched triggers. Its second predicate tests for a change out of an end
                // phase, or for this card no longer being in play with game text.
                if (this.Game.ActiveTurnPhase != null && this.Game.ActiveTurnPhase.IsEnd)
                {
                    this.GameController.AddTemporaryTriggerInhibitor<GameAction>((ITrigger t) => changeMe.Contains(t), (GameAction ga) => (ga is PhaseChangeAction && (ga as PhaseChangeAction).FromPhase.IsEnd) || !base.Card.IsInPlayAndHasGameText, this.GetCardSource(null));
                }
            }
            yield return null;
        }

        /// <summary>
        /// Adds two criteria to one trigger and records both. A trigger can be recorded only once
        /// between restores, since a second Add with the same key throws.
        /// </summary>
        private void ApplyChangeTo(PhaseChangeTrigger trigger)
        {
            // Matches only the start phase of the villain that owns the trigger's card. A card
            // owned by villain A matches A's start phase but not another villain's.
            Func<PhaseChangeAction, bool> ownStartPhaseCriteria = delegate (PhaseChangeAction p)
            {
                return p.ToPhase.IsStart && this.IsVillain(p.ToPhase.TurnTaker) && p.ToPhase.TurnTaker == trigger.CardSource.Card.Owner;
            };
            // Passed as the additional criterion: the phase being entered must belong to a turn
            // taker that is not a villain.
            Func<PhaseChangeAction, bool> notVillainPhaseCriteria = (PhaseChangeAction p) => !this.IsVillain(p.ToPhase.TurnTaker);
            trigger.AddAdditionalCriteria(notVillainPhaseCriteria);
            // The exact delegate instances are stored because removal needs those references; a
            // newly built closure would be a different delegate and would not compare equal.
            this._additions.Add(trigger, notVillainPhaseCriteria);
            trigger.AddAlternativeCriteria(ownStartPhaseCriteria);
            this._alternatives.Add(trigger, ownStartPhaseCriteria);
            this._triggersChanged.Add(trigger);
        }

        /// <summary>
        /// Removes the stored criteria from every changed trigger, then clears the list and
        /// dictionaries.
        /// </summary>
        private IEnumerator RestoreTriggersOnDestroy(GameAction gameAction)
        {
            List<ITrigger>.Enumerator enumerator = this._triggersChanged.GetEnumerator();
            while (enumerator.MoveNext())
            {
                PhaseChangeTrigger trigger = (PhaseChangeTrigger)enumerator.Current;
                trigger.RemoveAdditionalCriteria(this._additions[trigger]);
                trigger.RemoveAlternativeCriteria(this._alternatives[trigger]);
                // Extra handling applies only when the restore happens during a villain start
                // phase and the trigger has a card source.
                if (this.GameController.ActiveTurnPhase.TurnTaker.IsVillain && this.GameController.ActiveTurnPhase.IsStart && trigger.CardSource != null)
                {
                    TurnPhase turnPhase = (from p in this.GameController.ActiveTurnPhase.TurnTaker.TurnPhases
                                           where p.IsStart
                                           select p).First<TurnPhase>();
                    PhaseChangeAction phase = new PhaseChangeAction(GetCardSource(null), null, turnPhase, turnPhase.IsEphemeral);
                    bool sourceHasGameText = trigger.CardSource.CardController.CardWithoutReplacements.IsInPlayAndHasGameText;
                    bool matchesStartPhase = trigger.DoesMatchTypeAndCriteria(phase);
                    bool sourceHasOtherTriggers = FindTriggersWhere((ITrigger t) => t != trigger && t.CardSource.CardController.CardWithoutReplacements == trigger.CardSource.CardController.CardWithoutReplacements).FirstOrDefault<ITrigger>() != null;
                    // The source card must still have game text, its restored trigger must not
                    // match this start phase, and the card must have no other trigger. In that
                    // case all of its phase-change actions are inhibited, except a move of this
                    // card.
                    if (sourceHasGameText && !matchesStartPhase && !sourceHasOtherTriggers)
                    {
                        this.GameController.AddTemporaryInhibitor<PhaseChangeAction>(trigger.CardSource.CardController, (PhaseChangeAction phaseChange) => true, this.GetCardSource(null));
                        this.GameController.AddInhibitorException(trigger.CardSource.CardController, (GameAction action) => action is MoveCardAction && (action as MoveCardAction).CardToMove == this.Card);
                    }
                }
            }
            // Clearing all three together keeps the list and the dictionaries in step, so a later
            // apply can record the same triggers again.
            this._triggersChanged.Clear();
            this._additions.Clear();
            this._alternatives.Clear();
            yield return null;
        }

        public override bool DoesHaveActivePlayMethod { get { return false; } }

        /// <summary>
        /// Every trigger changed by ApplyChangeTo since the last restore; RestoreTriggersOnDestroy
        /// walks this list to remove the criteria.
        /// </summary>
        private List<ITrigger> _triggersChanged;
        //This tracks key-value pairs for adding and removing criteria to enable the reversal of the trigger criteria
        private Dictionary<ITrigger, Func<PhaseChangeAction, bool>> _additions;
        /// <summary>
        /// Holds, for each changed trigger, the own-start-phase delegate it was given as an
        /// alternative criterion, so that exact delegate can be removed on restore.
        /// </summary>
        private Dictionary<ITrigger, Func<PhaseChangeAction, bool>> _alternatives;
    }
}
