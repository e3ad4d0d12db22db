/*
 * Decision letting a hero's controller pick one turn phase from a list. The list is copied at
 * construction, but Choices refilters it on every read to phases whose turn taker is visible to
 * the card source, so indexes refer to that filtered view. Auto-deciding is switched off.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Handelabra.Sentinels.Engine.Model;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class SelectTurnPhaseDecision : DecisionBase
    {
        //this list stores the list of valid choices that should not be null
        private List<TurnPhase> _choices;

        /// <summary>
        /// Initializes a new instance of the <see cref="Handelabra.Sentinels.Engine.Controller.SelectTurnPhaseDecision"/> class.
        /// </summary>
        /// <param name="gameController">Game controller.</param>
        public SelectTurnPhaseDecision(GameController gameController, HeroTurnTakerController decisionMaker, IEnumerable<TurnPhase> choices, SelectionType selectionType, bool optional, CardSource cardSource = null)
            : base (gameController, decisionMaker, cardSource)
        {
            _choices = new List<TurnPhase>(choices);
            AllowAutoDecide = false;
            this.SelectionType = selectionType;
            IsOptional = optional;
        }

        public override bool Completed
        {
            get
            {
                return SelectedPhase != null || FinishedSelecting;
            }
        }

        public override bool IsOptional { get; protected set; }

        public TurnPhase SelectedPhase { get; set; }

        public IEnumerable<TurnPhase> Choices
        {
            get
            {
                return _choices.Where(tp => GameController.IsTurnTakerVisibleToCardSource(tp.TurnTaker, CardSource));
            }
        }

        /// <summary>
        /// Position in the current filtered view, or null when nothing is selected or the selection
        /// is now hidden; e.g. choices [P1,P2,P3] with P2 hidden and P3 selected gives 1.
        /// </summary>
        public override int? Index
        {
            get
            {
                return Choices.Contains(SelectedPhase) 
                    ? Choices.IndexOf(SelectedPhase) 
                    : null;
            }
        }

        /// <summary>
        /// An out-of-range index gives null, leaving the decision incomplete unless selection is
        /// finished.
        /// </summary>
        public override void ChooseIndex(int index)
        {
            SelectedPhase = Choices.ElementAtOrDefault(index);
        }
    }
}
