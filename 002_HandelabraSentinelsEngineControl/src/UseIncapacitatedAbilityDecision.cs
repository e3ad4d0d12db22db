/*
 * Lets an incapacitated hero pick one of its incapacitated abilities. IncapacitatedAbility is only
 * a hero and an index, and it reads its button text and description from the hero's incapacitation
 * card each time they are requested. UseIncapacitatedAbilityDecision holds a list of these
 * abilities, is always optional and never decided automatically. It is completed when an ability
 * is chosen or selecting is finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class IncapacitatedAbility
    {
        public IncapacitatedAbility(HeroTurnTakerController hero, int abilityIndex)
        {
            this.HeroTurnTakerController = hero;
            this.AbilityIndex = abilityIndex;
        }

        public int AbilityIndex { get; private set; }

        /// <summary>
        /// Looked up on every access, so it follows whichever card IncapacitationCardController
        /// holds at that moment.
        /// </summary>
        public string ButtonText
        {
            get
            {
                return this.HeroTurnTakerController.IncapacitationCardController.Card.GetIncapacitatedAbilityButtonText(this.AbilityIndex);
            }
        }

        public string Description
        {
            get
            {
                return this.HeroTurnTakerController.IncapacitationCardController.Card.GetIncapacitatedAbilityDescription(this.AbilityIndex);
            }
        }

        public HeroTurnTakerController HeroTurnTakerController { get; private set; }
    }

    public class UseIncapacitatedAbilityDecision : DecisionBase
    {
        public UseIncapacitatedAbilityDecision(GameController gameController, HeroTurnTakerController heroController, IEnumerable<IncapacitatedAbility> choices, CardSource cardSource = null)
            : base(gameController, heroController, cardSource)
        {
            this.Choices = choices;
        }

        public override bool AllowAutoDecide
        {
            get
            {
                return false;
            }
        }

        public IEnumerable<IncapacitatedAbility> Choices { get; private set; }

        public override bool Completed
        {
            get
            {
                // FinishedSelecting can complete the decision without any ability chosen, which
                // matches IsOptional always being true.
                return this.SelectedAbility != null || this.FinishedSelecting;
            }
        }

        public override bool IsOptional
        {
            get
            {
                return true;
            }
        }

        public IncapacitatedAbility SelectedAbility { get; set; }

        public override SelectionType SelectionType
        {
            get
            {
                return SelectionType.UseIncapacitatedAbility;
            }
        }

        public override int? Index
        {
            get
            {
                // Null when nothing is chosen or the chosen ability is not in Choices; otherwise
                // it is the ability's position in the list.
                if (this.SelectedAbility != null && Choices.Contains(this.SelectedAbility))
                {
                    return Choices.IndexOf(this.SelectedAbility);
                }

                return null;
            }
        }

        public override void ChooseIndex(int index)
        {
            // An index outside the list selects null, so the decision stays incomplete unless
            // FinishedSelecting is set.
            this.SelectedAbility = Choices.ElementAtOrDefault(index);
        }
    }
}
