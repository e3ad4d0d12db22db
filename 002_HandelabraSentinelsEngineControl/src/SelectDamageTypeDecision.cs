/*
 * A required choice of one damage type from a fixed list, which is never decided automatically.
 * Picking by index stores the type, and Index maps the stored type back to its position. The
 * decision counts as completed once any type has been stored.
 */
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class SelectDamageTypeDecision : DecisionBase
    {
        public SelectDamageTypeDecision(GameController gameController, HeroTurnTakerController hero, IEnumerable<DamageType> choices, CardSource cardSource = null, GameAction gameAction = null, SelectionType selectionType = SelectionType.DamageType)
            : base(gameController, hero, cardSource, gameAction: gameAction)
        {
            this.Choices = choices;
            this.SelectionType = selectionType;
        }

        public override bool AllowAutoDecide
        {
            get
            {
                return false;
            }
        }

        public IEnumerable<DamageType> Choices { get; private set; }

        public override bool Completed
        {
            get
            {
                return this.SelectedDamageType != null;
            }
        }

        public override bool IsOptional
        {
            get
            {
                return false;
            }
        }

        public DamageType? SelectedDamageType { get; set; }

        /// <summary>
        /// Null until a type is chosen, and also null if the chosen type is not in Choices;
        /// otherwise it is the type's position in Choices.
        /// </summary>
        public override int? Index
        {
            get
            {
                if (this.SelectedDamageType != null
                    && Choices.Contains(this.SelectedDamageType.Value))
                {
                    return Choices.IndexOf(this.SelectedDamageType.Value);
                }

                return null;
            }
        }

        public override void ChooseIndex(int index)
        {
            // ElementAtOrDefault is used rather than ElementAt, so an index past the end does not
            // throw.
            this.SelectedDamageType = Choices.ElementAtOrDefault(index);
        }
    }
}
