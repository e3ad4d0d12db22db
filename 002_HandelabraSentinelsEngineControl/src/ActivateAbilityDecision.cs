/*
 * Offers a hero a list of activatable abilities and records which one was chosen. The chosen
 * ability is set either directly or by position through ChooseIndex. That same selection drives
 * Completed, SelectedCard and Index. The decision reports complete once an ability is selected or
 * selecting is finished, for example after Skip. It can never be auto-decided.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class ActivateAbilityDecision : DecisionBase
    {
        public ActivateAbilityDecision(GameController gameController, HeroTurnTakerController heroController, string abilityKey, IEnumerable<ActivatableAbility> choices, bool optional, CardSource cardSource = null)
            : base(gameController, heroController, cardSource)
        {
            this.AbilityKey = abilityKey;
            this.Choices = choices;
            IsOptional = optional;
        }

        public string AbilityKey { get; private set; }

        /// <summary>
        /// Overrides the base setter-backed value, so AutoDecide on this decision never marks it
        /// auto-decided.
        /// </summary>
        public override bool AllowAutoDecide
        {
            get { return false; }
        }

        public IEnumerable<ActivatableAbility> Choices { get; private set; }

        public override bool Completed
        {
            get
            {
                // A skip sets FinishedSelecting in the base class, so a skipped decision counts as
                // complete with no ability selected.
                return this.SelectedAbility != null || FinishedSelecting;
            }
        }

        public ActivatableAbility SelectedAbility { get; set; }

        public override Card SelectedCard
        {
            get
            {
                if (SelectedAbility != null && SelectedAbility.CardController != null)
                {
                    return SelectedAbility.CardController.Card;
                }

                return null;
            }
        }

        public override SelectionType SelectionType
        {
            get
            {
                return SelectionType.ActivateAbility;
            }
        }

        /// <summary>
        /// An ability set directly that is not among Choices gives null rather than a position.
        /// </summary>
        public override int? Index
        {
            get
            {
                if (SelectedAbility != null && Choices.Contains(SelectedAbility))
                {
                    return Choices.IndexOf(SelectedAbility);
                }

                return null;
            }
        }

        public override void ChooseIndex(int index)
        {
            // An out-of-range index gives null. For example, with three choices, ChooseIndex(5)
            // clears the selection and leaves Completed false.
            SelectedAbility = Choices.ElementAtOrDefault(index);
        }
    }
}
