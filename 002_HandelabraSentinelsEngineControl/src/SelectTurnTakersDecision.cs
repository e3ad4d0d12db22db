/*
 * Collects several turn-taker choices as a series of SelectTurnTakerDecision sub-decisions. Each
 * call to GetNextSelectTurnTakerDecision filters turn takers by Criteria, can remove ones already
 * chosen, builds the next sub-decision and records it in _selectTurnTakerDecisions. Later calls
 * and Completed both read that list. The group has no index of its own, and its ChooseIndex does
 * nothing.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class SelectTurnTakersDecision : DecisionBase
    {
        /// <summary>
        /// Number of sub-decisions after which further picks become optional. Null keeps every pick
        /// required.
        /// </summary>
        public int? RequiredDecisions;

        public bool ReadyForNext;
        /// <summary>
        /// Sub-decisions in the order they were created. Completed, SelectCardDecisions and the
        /// elimination step all read this list.
        /// </summary>
        protected List<SelectTurnTakerDecision> _selectTurnTakerDecisions;

        public SelectTurnTakersDecision(GameController gameController, HeroTurnTakerController hero, LinqTurnTakerCriteria criteria,
            SelectionType type, int? numberOfTurnTakers = null, bool isOptional = false, int? requiredDecisions = null,
            bool eliminateOptions = true, bool allowAutoDecide = false, int? numberOfCards = null,
            IEnumerable<DealDamageAction> dealDamageInfo = null,
            Func<string> extraInfo = null, CardSource cardSource = null, IEnumerable<Card> associatedCards = null) 
            : base(gameController, hero, cardSource, null,null, associatedCards, dealDamageInfo)
        {
            GameController = gameController;
            SelectionType = type;
            Criteria = criteria;
            NumberOfTurnTakers = numberOfTurnTakers;
            IsOptional = isOptional;
            RequiredDecisions = requiredDecisions;
            EliminateOptions = eliminateOptions;
            _selectTurnTakerDecisions = new List<SelectTurnTakerDecision>();
            AllowAutoDecide = allowAutoDecide;
            NumberOfCards = numberOfCards;
            ExtraInfo = extraInfo;
        }

        /// <summary>
        /// Done when FinishedSelecting is set. With a fixed NumberOfTurnTakers, it is also done
        /// once exactly that many sub-decisions exist. With no count, only FinishedSelecting ends
        /// it. Example: NumberOfTurnTakers 2 completes as soon as the second sub-decision is added.
        /// </summary>
        public override bool Completed
        {
            get
            {
                if (FinishedSelecting)
                {
                    return true;
                }

                if (NumberOfTurnTakers != null)
                {
                    return this._selectTurnTakerDecisions.Count == NumberOfTurnTakers.Value;
                }
                return false;
            }
        }

        public LinqTurnTakerCriteria Criteria { get; private set; }
        public bool EliminateOptions { get; private set; }
        public int? NumberOfTurnTakers { get; private set; }
        public int? NumberOfCards { get; private set; }
        public IEnumerable<SelectTurnTakerDecision> SelectCardDecisions
        {
            get
            {
                return _selectTurnTakerDecisions;
            }
        }

        public override int? Index
        {
            get
            {
                return null;
            }
        }
        /// <summary>
        /// Does nothing; Index stays null for the group.
        /// </summary>
        public override void ChooseIndex(int index)
        {

        }

        public virtual SelectTurnTakerDecision GetNextSelectTurnTakerDecision()
        {
            // Turn takers are re-queried on every call, so changes after earlier picks are
            // reflected.
            IEnumerable<TurnTaker> choices = GameController.FindTurnTakersWhere(Criteria.Criteria);

            if (EliminateOptions)
            {
                // A turn taker is removed if any earlier sub-decision selected it; no play-index
                // check applies here.
                choices = choices.Where(turnTaker => _selectTurnTakerDecisions.Where(d => d.SelectedTurnTaker == turnTaker).Count() == 0);
            }

            // True once the count of existing sub-decisions reaches RequiredDecisions, which makes
            // the new pick optional.
            var groupDecision = RequiredDecisions != null && RequiredDecisions <= _selectTurnTakerDecisions.Count();

            var decision = new SelectTurnTakerDecision(GameController, HeroTurnTakerController, choices, SelectionType, groupDecision, AllowAutoDecide, NumberOfCards, GameAction, DealDamageInfo, ExtraInfo, CardSource, AssociatedCards);

            // Picks are numbered 1, 2, 3 in order only when the count is open or above one.
            if (NumberOfTurnTakers == null || NumberOfTurnTakers > 1)
            {
                decision.SequenceIndex = _selectTurnTakerDecisions.Count() + 1;
            }


            if (AutoDecided)
            {
                decision.AutoDecide();
            }

            // Added last, so this pick's index came from the count before it, and Completed and
            // the next elimination include it.
            this._selectTurnTakerDecisions.Add(decision);

            return decision;
        }
    }
}
