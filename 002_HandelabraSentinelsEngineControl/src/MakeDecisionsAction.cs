/*
 * Puts several pending decisions to their heroes. A turn-taker selection decides which hero
 * answers next, and that hero's decision then runs. Only turn takers that own at least one
 * decision are offered. The selection type is GroupSelectionType, else the common type of all
 * decisions, else MakeDecision. Pretending runs the same path as the real action, so the decisions
 * are still asked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    /// <summary>
    /// Ask for different decisions simultaneously
    /// </summary>
    public class MakeDecisionsAction : GameAction
    {
        #region Constructors

        public MakeDecisionsAction(GameController gameController, List<IDecision> decisions, SelectionType? groupSelectionType = null)
            : base(gameController)
        {
            this.Decisions = decisions;
            this.GroupSelectionType = groupSelectionType;
        }

        public MakeDecisionsAction(CardSource cardSource, List<IDecision> decisions, SelectionType? groupSelectionType = null)
            : this(cardSource.GameController, decisions, groupSelectionType)
        {
            this.CardSource = cardSource;
        }

        #endregion

        #region Properties

        public List<IDecision> Decisions { get; set; }

        /// <summary>
        /// The selection type of the choice of which hero decides next; when null it comes from the
        /// decisions.
        /// </summary>
        public SelectionType? GroupSelectionType { get; set; }

        #endregion

        #region Overrides

        /// <summary>
        /// True when any decision still in the list is a draw-card selection, so RemoveDecisions
        /// can change the answer.
        /// </summary>
        public override bool WillDrawCards { 
            get 
            {
                return Decisions.Any(d => d.SelectionType == SelectionType.DrawCard);
            }
        }

        /// <summary>
        /// The list is edited in place. Because the constructor keeps the caller's list itself, the
        /// caller's list changes too, and removed decisions are never offered.
        /// </summary>
        public void RemoveDecisions(Predicate<IDecision> criteria)
        {
            Decisions.RemoveAll(criteria);
        }

        protected override IEnumerator DoActionOnSuccess()
        {
            SelectionType selectionType = GroupSelectionType ?? SelectionType.MakeDecision;
            // Without a group selection type, the decisions share one selection type only if all
            // of them use the same type. Mixed types fall back to MakeDecision.
            if (GroupSelectionType == null && Decisions.Select(d => d.SelectionType).Distinct().Count() == 1) {
                // Examples: two DrawCard decisions give DrawCard; a DrawCard plus a decision of
                // another type gives MakeDecision; an empty list also stays MakeDecision.
                selectionType = Decisions.Select(d => d.SelectionType).FirstOrDefault();
            }

            // The criteria is evaluated against the live Decisions list. The decision itself has
            // no hero controller and carries the action's card source.
            SelectTurnTakersDecision selectTurnTakerDecision = new SelectTurnTakersDecision(GameController, null, new LinqTurnTakerCriteria((TurnTaker tt) => Decisions.Any(d => d.HeroTurnTakerController.TurnTaker == tt), "applicable heroes"), selectionType, null, false, null, true, true, null, null, null, CardSource, null);
            // For the chosen turn taker, only its first matching decision runs through
            // MakeDecisionAction. How many rounds of selection happen is left to
            // SelectTurnTakersAndDoAction.
            IEnumerator coroutine = GameController.SelectTurnTakersAndDoAction(selectTurnTakerDecision, (TurnTaker tt) => GameController.MakeDecisionAction(Decisions.Where(d => d.HeroTurnTakerController.TurnTaker == tt).First(), true), (List<SelectTurnTakerDecision>)null, CardSource);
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
        /// Delegates to the real implementation, so a pretend run still asks for every decision.
        /// </summary>
        protected override IEnumerator DoPretendAction()
        {
            IEnumerator doActionE = DoActionOnSuccess();
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(doActionE);
            }
            else
            {
                GameController.ExhaustCoroutine(doActionE);
                yield return null;
            }
        }
        #endregion
    }
}
