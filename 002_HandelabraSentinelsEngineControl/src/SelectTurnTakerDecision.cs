/*
 * Asks a hero, or the game controller when there is no hero, to pick one turn taker from a
 * candidate list. Candidates are copied at construction and filtered on every read of Choices by
 * whether they are visible to the card source. Indexes therefore refer to the visible subset at
 * that moment. The decision completes through a selection, through finishing, or through
 * auto-decision.
 */
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class SelectTurnTakerDecision : DecisionBase
    {
        #region Constructors
        /// <summary>
        /// A private copy of the candidates. RemoveChoice edits it, and the enumerable passed to
        /// the constructor is left as it was.
        /// </summary>
        private List<TurnTaker> _turnTakers = new List<TurnTaker>();
        public SelectTurnTakerDecision(GameController gameController, HeroTurnTakerController controller, IEnumerable<TurnTaker> choices, SelectionType selectionType, bool isOptional = false, bool allowAutoDecide = false, int? numberOfCards = null, GameAction gameAction = null, IEnumerable<DealDamageAction> dealDamageInfo = null, Func<string> extraInfo = null, CardSource cardSource = null, IEnumerable<Card> associatedCards = null)
            : base(gameController, controller, cardSource, null, gameAction, associatedCards, dealDamageInfo)
        {
            _turnTakers = new List<TurnTaker>(choices);
            this.SelectionType = selectionType;
            this.IsOptional = isOptional;
            this.AllowAutoDecide = allowAutoDecide;
            this.NumberOfCards = numberOfCards;
            this.ExtraInfo = extraInfo;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Recomputed on each read, and both Index and ChooseIndex use it. Example: candidates A, B
        /// and C with B hidden give Choices A and C, so index 1 selects C. If visibility changes
        /// between calls, the indexes shift.
        /// </summary>
        public IEnumerable<TurnTaker> Choices
        {
            get
            {
                return _turnTakers.Where(tt => GameController.IsTurnTakerVisibleToCardSource(tt, CardSource));
            }
        }

        public override bool Completed
        {
            get
            {
                return FinishedSelecting || SelectedTurnTaker != null || AutoDecided;
            }
        }

        public override TurnTaker SelectedTurnTaker { get; set; }
        public int? NumberOfCards { get; set; }

        #endregion

        #region Overrides
        public override int? Index
        {
            get
            {
                if (SelectedTurnTaker != null && Choices.Contains(SelectedTurnTaker))
                {
                    return Choices.IndexOf(SelectedTurnTaker);
                }
                return null;
            }
        }

        /// <summary>
        /// An out-of-range index selects null, which leaves the decision incomplete unless it is
        /// finished or auto-decided.
        /// </summary>
        public override void ChooseIndex(int index)
        {
            SelectedTurnTaker = Choices.ElementAtOrDefault(index);
        }

        /// <summary>
        /// A turn taker not in the candidate list is ignored.
        /// </summary>
        public void RemoveChoice(TurnTaker tt)
        {
            if (_turnTakers.Contains(tt))
            {
                _turnTakers.Remove(tt);
            }
        }
        #endregion

        #region Overrides

        public override string ToString()
        {
            string controllerName = this.HeroTurnTakerController != null ? this.HeroTurnTakerController.Name : "GameController";
            return string.Format("[SelectTurnTakerDecision, ID={0}, Hero={1}, SelectionType={2}, IsOptional={3}, CardSource={4}]", DecisionIdentifier, controllerName, this.SelectionType, IsOptional, this.CardSource);
        }

        #endregion
    }
}
