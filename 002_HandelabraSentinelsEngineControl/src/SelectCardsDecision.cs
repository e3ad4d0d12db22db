/*
 * Builds a multi-card selection as a series of single-card SelectCardDecision steps. Each call to
 * GetNextSelectCardDecision finds the cards that match Criteria, optionally orders them and drops
 * ones already picked. It then creates the next sub-decision with its own identifier, sequence
 * index and optional flag, and appends it to the shared list that Completed inspects. The card
 * count comes from NumberOfCards or from DynamicNumberOfCards, which is evaluated again every time
 * it is checked.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class SelectCardsDecision : DecisionBase
    {
        public SelectCardsDecision(GameController gameController, HeroTurnTakerController hero, Func<Card, bool> criteria, SelectionType type,
            int? numberOfCards = 1, bool isOptional = false, int? requiredDecisions = null, bool eliminateOptions = false,
            bool allowAutoDecide = false, bool allAtOnce = false, Func<int> dynamicNumberOfCards = null, GameAction gameAction = null,
            Func<string> extraInfo = null, Func<Card, object> choiceOrdering = null, CardSource cardSource = null)
            :
            base(gameController, hero, cardSource, null, gameAction)
        {
            this.SelectionType = type;
            this.Criteria = criteria;
            this.NumberOfCards = numberOfCards;
            this.IsOptional = isOptional;
            this.RequiredDecisions = requiredDecisions;
            this.EliminateOptions = eliminateOptions;
            this._selectCardDecisions = new List<SelectCardDecision>();
            this.AllowAutoDecide = allowAutoDecide;
            this.AllAtOnce = allAtOnce;
            this.DynamicNumberOfCards = dynamicNumberOfCards;
            this.ExtraInfo = extraInfo;
            this.ChoiceOrdering = choiceOrdering;
        }

        public bool AllAtOnce;

        public bool ReadyForNext;
        
        /// <summary>
        /// Complete if FinishedSelecting is set. Otherwise the number of sub-decisions must reach
        /// NumberOfCards, or the current value of DynamicNumberOfCards, and every sub-decision must
        /// itself be completed. Example: NumberOfCards 2 with two sub-decisions, one still open, is
        /// not complete.
        /// </summary>
        public override bool Completed
        {
            get
            {
                return this.FinishedSelecting ||
                   ((this.NumberOfCards.HasValue &&
                     this._selectCardDecisions.Count >= this.NumberOfCards.Value
                    ) || (this.DynamicNumberOfCards != null && this._selectCardDecisions.Count >= this.DynamicNumberOfCards()))
                   &&
                   _selectCardDecisions.All(d => d.Completed);
            }
        }

        public Func<Card, bool> Criteria { get; private set; }

        public bool EliminateOptions { get; private set; }

        /// <summary>
        /// Moves the counter forward on every call, so identifiers run DecisionIdentifier-1,
        /// DecisionIdentifier-2 and so on, one per sub-decision created.
        /// </summary>
        protected string GetNextSubDecisionIdentifier()
        {
            _subDecisionIdentifierIndex++;
            return string.Format("{0}-{1}", DecisionIdentifier, _subDecisionIdentifierIndex);
        }

        public int? NumberOfCards { get; private set; }

        public int? RequiredDecisions;

        public Func<int> DynamicNumberOfCards;

        protected List<SelectCardDecision> _selectCardDecisions;
        public IEnumerable<SelectCardDecision> SelectCardDecisions
        {
            get
            {
                return _selectCardDecisions;
            }
        }

        int _subDecisionIdentifierIndex;

        public int? OverrideSequenceIndex { get; set; }

        public bool IncludeOffset { get; set; }

        /// <summary>
        /// An optional sort key, applied with OrderBy to the candidate cards before any are
        /// eliminated.
        /// </summary>
        public Func<Card, object> ChoiceOrdering { get; private set; }

        public override int? Index
        {
            get
            {
                return null;
            }
        }

        public override void ChooseIndex(int index)
        {
            //Nothing to do here.
        }

        /// <summary>
        /// Called once for each card to pick. Each call creates and records one new sub-decision,
        /// so calling it more often than needed adds extra entries to SelectCardDecisions.
        /// </summary>
        public virtual SelectCardDecision GetNextSelectCardDecision()
        {
            // Cards that match the criteria
            IEnumerable<Card> choices = GameController.FindCardsWhere(Criteria, true);
            if (ChoiceOrdering != null)
            {
                choices = choices.OrderBy(ChoiceOrdering);
            }

            // A card chosen by an earlier sub-decision is excluded. When both the earlier choice
            // and the card carry play indices, the card is excluded only if the two indices are
            // equal, so the same card at a different play index stays available.
            if (this.EliminateOptions)
            {
                // Eliminate options that have already been selected, but allow for multiple cards of the same name and duplicated cards via play indices
                choices = choices.Where((Card card) => this._selectCardDecisions.Where(d =>
                    d.SelectedCard == card
                    &&
                    (d.PlayIndexOfSelectedCard.HasValue &&
                        card.PlayIndex.HasValue ?
                        d.PlayIndexOfSelectedCard.Value == card.PlayIndex.Value :
                        true
                    )
                ).Count() == 0);
            }
            
            // Sub-decisions become optional only once RequiredDecisions picks exist. With
            // RequiredDecisions 2, the first and second sub-decisions are mandatory and the third
            // is optional. With RequiredDecisions null every sub-decision is mandatory, whatever
            // IsOptional says.
            bool optional = RequiredDecisions != null && !(RequiredDecisions.Value > _selectCardDecisions.Count());

            string decisionIdentifier = GetNextSubDecisionIdentifier();

            // Each sub-decision shares the hero, selection type, auto-decide setting, extra info
            // and card source of this decision.
            SelectCardDecision decision = new SelectCardDecision(GameController, this.HeroTurnTakerController, this.SelectionType, choices, optional, allowAutoDecide: this.AllowAutoDecide, overrideIdentifier: decisionIdentifier, extraInfo: ExtraInfo, cardSource: this.CardSource);

            //if it hasn't been set by a parent, set the sequence based on the current index of Select Cards Decision
            if ((((this.DynamicNumberOfCards == null) || (this.DynamicNumberOfCards() > 1))  && ((!this.NumberOfCards.HasValue) || (this.NumberOfCards.HasValue && this.NumberOfCards.Value > 1))) || this.OverrideSequenceIndex.HasValue)
            {
                // A sequence index is set unless the selection is for a single card, meaning
                // NumberOfCards or DynamicNumberOfCards is 1 or less. OverrideSequenceIndex takes
                // precedence; otherwise the index is the 1-based position, so the first
                // sub-decision gets 1.
                decision.SequenceIndex = this.OverrideSequenceIndex.HasValue ? this.OverrideSequenceIndex.Value : _selectCardDecisions.Count() + 1;
            }

            if (IncludeOffset)
            {
                //put a decimal offset on for other subdecisions, like card play sequence
                if (decision.SequenceIndex != null && decision.SequenceIndex > 0)
                {
                    // Only positive sequence indices are used; a sequence index of 3 gives an
                    // ordinal of 2.
                    decision.SelectionTypeOrdinal = decision.SequenceIndex - 1;
                }
            }

            // if the SelectCardDecision has already auto-decided, 
            // its response to the current version of the game state
            // won't get recorded as a decision, so we'll do this now
            // instead
            if (this.AutoDecided)
            {
                decision.AutoDecide();
            }

            // Adding the sub-decision here is what moves Completed's count forward and changes the
            // optional flag and sequence index of the next call.
            _selectCardDecisions.Add(decision);

            return decision;
        }

        public override string ToString()
        {
            return String.Format("[SelectCardsDecision: SelectionType={0}, NumberOfCards={1}, IsOptional={2}, RequiredDecisions={10}, EliminateOptions={3}, AllowAutoDecide={4}, AutoDecided={5}, FinishedSelecting={6}, Completed={7}, SelectCardDecision.Count={8}, WasCancelled={9}]", this.SelectionType, this.NumberOfCards, this.IsOptional, this.EliminateOptions, this.AllowAutoDecide, this.AutoDecided, this.FinishedSelecting, this.Completed, this.SelectCardDecisions.Count(), this.WasCancelled, this.RequiredDecisions);
        }
    }
}
