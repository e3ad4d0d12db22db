/*
 * Holds one player choice of where a card goes. MoveCardDestination bundles a location with top or
 * bottom, face-down and message flags, and MoveCardDecision keeps the possible destinations and
 * the chosen one. The decision is never optional or auto-decided, and it is complete once
 * Destination has a location. ChooseIndex and Index convert between the chosen destination and its
 * position in PossibleDestinations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    /// <summary>
    /// The default value has a null Location, which MoveCardDecision.Completed treats as not yet
    /// chosen. Struct equality compares every field, so a match needs the same location and the
    /// same flags.
    /// </summary>
    public struct MoveCardDestination
    {
        public Location Location;
        public bool ToBottom;
        public bool FlipFaceDown;
        public bool ShowMessage;

        public MoveCardDestination(Location location, bool toBottom = false, bool showMessage = false, bool flipFaceDown = false)
        {
            Location = location;
            ToBottom = toBottom;
            ShowMessage = showMessage;
            FlipFaceDown = flipFaceDown;
        }

        public override string ToString()
        {
            if (Location == null)
            {
                return "Uninitialized MoveCardDestination";
            }
            return string.Format("{0} - {1} of {2}", Location.OwnerName, ToBottom ? "Bottom" : "Top", Location.Name);
        }
    }

    public class MoveCardDecision : DecisionBase
    {
        public MoveCardDecision(GameController gameController, HeroTurnTakerController hero, Card cardToMove, IEnumerable<MoveCardDestination> possibleDestinations, SelectionType selectionType = SelectionType.MoveCard, CardSource cardSource = null)
            : base(gameController, hero, cardSource, null, null, null, null)
        {
            this.CardToMove = cardToMove;
            this.PossibleDestinations = possibleDestinations;
            this.AllowAutoDecide = false;
            this.SelectionType = selectionType;
        }

        public Card CardToMove { get; private set; }

        public override bool Completed
        {
            get
            {
                return Destination.Location != null;
            }
        }

        public MoveCardDestination Destination { get; set; }

        public override bool IsOptional
        {
            get
            {
                return false;
            }
        }

        public IEnumerable<MoveCardDestination> PossibleDestinations { get; private set; }

        public override int? Index
        {
            get
            {
                // This returns null when Destination is not one of the options, including the
                // default, unchosen value.
                if (PossibleDestinations.Contains(Destination))
                {
                    return PossibleDestinations.IndexOf(Destination);
                }
                return null;
            }
        }

        public override void ChooseIndex(int index)
        {
            // An out-of-range index gives the default destination, so Completed stays false.
            Destination = PossibleDestinations.ElementAtOrDefault(index);
        }

        public override string ToString()
        {
            return string.Format("[MoveCardDecision: CardToMove={0}, Destination={1}]", CardToMove.Title, Destination);
        }
    }
}
