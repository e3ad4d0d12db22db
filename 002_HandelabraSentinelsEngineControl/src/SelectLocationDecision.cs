/*
 * Lets a hero's player pick one location from a fixed list, each choice also carrying a ToBottom
 * value and whether to display the owner's name. Only choices whose owning turn taker is visible
 * to the card source are exposed. The list is ordered by play index when every owner has one.
 * Index and ChooseIndex convert between positions in that filtered list and the selection.
 * Selecting any non-null location, or finishing selecting, completes the decision.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public struct LocationChoice
    {
        public Location Location;
        public bool? ToBottom;
        public bool OwnerName; //Should we use the location's owner's name instead of the location name in the decision?

        public LocationChoice(Location location, bool? toBottom = null, bool ownerName = false)
        {
            this.Location = location;
            this.ToBottom = toBottom;
            this.OwnerName = ownerName;
        }

        public override string ToString()
        {
            if (this.Location != null)
            {
                if (this.OwnerName)
                {
                    return this.Location.GetOwnerName();
                }
                else
                {
                    return this.Location.GetFriendlyName();
                }

            }
            else
            {
                return "Null location";
            }

        }
    }

    public class SelectLocationDecision : DecisionBase
    {
        public override bool IsOptional { get; protected set; }

        public override bool Completed { get { return this.SelectedLocation.Location != null || FinishedSelecting; } }

        private List<LocationChoice> _choices;

        public LocationChoice SelectedLocation { get; set; }

        public SelectLocationDecision(GameController gameController, HeroTurnTakerController hero, IEnumerable<LocationChoice> choices, SelectionType selectionType, bool optional, CardSource cardSource = null) : base(gameController, hero, cardSource)
        {
            // Copies the choices, so later changes to the caller's sequence don't alter this
            // decision.
            _choices = new List<LocationChoice>(choices);

            this.AllowAutoDecide = false;
            this.SelectionType = selectionType;
            this.IsOptional = optional;
        }

        public IEnumerable<LocationChoice> Choices
        {
            get
            {
                // Recomputed on every read, so Index and ChooseIndex always see current visibility
                // and ordering.
                var choices = this._choices.Where(lc => this.GameController.IsTurnTakerVisibleToCardSource(lc.Location.OwnerTurnTaker, this.CardSource));
                //Order by play index if every owner has a character card with a play index
                if (choices.All(lc => lc.Location.OwnerTurnTaker != null && lc.Location.OwnerTurnTaker.CharacterCard != null && lc.Location.OwnerTurnTaker.CharacterCard.PlayIndex.HasValue))
                {
                    // For example, owners with play indexes 3, 1 and 2 are listed as 1, 2, 3; if
                    // any owner lacks one, the constructor's order is kept.
                    choices = choices.OrderBy(lc => lc.Location.OwnerTurnTaker.CharacterCard.PlayIndex.Value);
                }

                return choices;
            }
        }

        public override int? Index
        {
            get
            {
                // LocationChoice is a struct, so Contains compares it field by field: Location,
                // ToBottom and OwnerName must all match.
                if (this.Choices.Contains(this.SelectedLocation))
                {
                    return this.Choices.IndexOf(this.SelectedLocation);
                }
                else
                {
                    return null;
                }
            }
        }

        public override void ChooseIndex(int index)
        {
            // An out-of-range index yields a default choice with a null location, which leaves the
            // decision incomplete unless selecting is finished.
            this.SelectedLocation = this.Choices.ElementAtOrDefault(index);
        }
    }

}
