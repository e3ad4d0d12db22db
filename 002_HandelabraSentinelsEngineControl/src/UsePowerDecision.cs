/*
 * Lets a hero choose one power from a list of Power objects. It is optional unless the caller
 * passes false, is never decided automatically, and is completed by a choice or by
 * FinishedSelecting. SelectedCard gives the card whose controller offers the chosen power, and
 * Index and ChooseIndex convert between the chosen power and its position in Choices.
 */
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class UsePowerDecision : DecisionBase
    {
        public UsePowerDecision(GameController gameController, HeroTurnTakerController heroController, IEnumerable<Power> choices, bool optional = true, CardSource cardSource = null)
            : base(gameController, heroController, cardSource)
        {
            this.Choices = choices;
            this.IsOptional = optional;
        }

        public override bool AllowAutoDecide
        {
            get
            {
                return false;
            }
        }

        public IEnumerable<Power> Choices { get; private set; }

        public override bool Completed 
        {
            get
            {
                return this.SelectedPower != null || this.FinishedSelecting;
            }
        }

        public Power SelectedPower { get; set; }

        public override SelectionType SelectionType
        {
            get
            {
                return SelectionType.UsePower;
            }
        }

        public override Card SelectedCard
        {
            get
            {
                // Null when no power is chosen or the chosen power has no card controller.
                return this.SelectedPower != null && this.SelectedPower.CardController != null ? this.SelectedPower.CardController.Card : null;
            }
        }

        public override int? Index
        {
            get
            {
                // The chosen power's position in Choices, or null when nothing is chosen or the
                // power is not in the list.
                if (this.SelectedPower != null && Choices.Contains(this.SelectedPower))
                {
                    return Choices.IndexOf(this.SelectedPower);
                }

                return null;
            }
        }

        public override void ChooseIndex(int index)
        {
            // An index outside the list selects null, which leaves the decision incomplete.
            this.SelectedPower = Choices.ElementAtOrDefault(index);
        }

        public override string ToString()
        {
            // A decision with no hero controller is labelled as made by the game controller.
            String decisionMaker = (this.HeroTurnTakerController != null) ? this.HeroTurnTakerController.Name : "GameController";
            return String.Format("[UsePowerDecision, ID={0}, Hero={1}, SelectionType={2}, IsOptional={3}, CardSource={4}]", DecisionIdentifier, decisionMaker, this.SelectionType, this.IsOptional, this.CardSource);
        }
    }
}
