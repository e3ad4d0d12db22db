/*
 * Offers a hero a choice among Function options and records the one picked. The constructor
 * assigns the hero to every option, drops options whose OnlyDisplayIfTrue is false, and keeps the
 * rest in their original order as Choices. Index-based selection maps into that filtered list. The
 * decision never auto-decides and counts as completed once a function is picked or selecting is
 * marked finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class SelectFunctionDecision : DecisionBase
    {
        #region Constructors

        public IEnumerable<Function> Choices;

        public SelectFunctionDecision(GameController gameController, HeroTurnTakerController hero, IEnumerable<Function> functionChoices, bool optional, GameAction gameAction = null, string noSelectableFunctionMessage = null, IEnumerable<Card> associatedCards = null, CardSource cardSource = null)
            : base(gameController, hero, cardSource, null, gameAction, associatedCards, null)
        {
            // With a non-null hero, every supplied Function is changed, including options filtered
            // out below. A Function object shared with other code gets the new owner too.
            if (hero != null)
            {
                foreach (Function function in functionChoices)
                {
                    function.HeroTurnTakerController = hero;
                }
            }
            List<Function> validChoices = new List<Function>();
            foreach (Function function in functionChoices)
            {
                // Example: three options with OnlyDisplayIfTrue set to null, false and true leave
                // Choices holding the first and third, at indices 0 and 1.
                if (function.OnlyDisplayIfTrue.HasValue && function.OnlyDisplayIfTrue.Value == false)
                    continue;
                validChoices.Add(function);
            }
            Choices = validChoices;

            this.IsOptional = optional;
            this.FinishedSelecting = false;
            NoSelectableFunctionMessage = noSelectableFunctionMessage;
        }

       

        #endregion

        #region Properties

        public override bool AllowAutoDecide
        {
            get
            {
                return false;
            }
        }

        public override bool Completed
        {
            get
            {
                return FinishedSelecting || SelectedFunction != null;
            }
        }

        public Function SelectedFunction { get; set; }
        public override SelectionType SelectionType
        {
            get
            {
                return SelectionType.SelectFunction;
            }
        }

        public string NoSelectableFunctionMessage { get; set; }

        #endregion

        #region Overrides
        public override int? Index
        {
            get
            {
                // Null when nothing is selected or when the selected function is not among the
                // filtered choices.
                if (SelectedFunction != null && Choices.Contains(SelectedFunction))
                {
                    return Choices.IndexOf(SelectedFunction);
                }
                return null;
            }
        }

        public override void ChooseIndex(int index)
        {
            // ElementAt throws for an index outside Choices. SelectTurnTakerDecision uses
            // ElementAtOrDefault instead.
            SelectedFunction = Choices.ElementAt(index);
        }
        #endregion
    }
}
