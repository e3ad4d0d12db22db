/*
 * Logs a move of a group of cards from one location to the top or bottom of another, keeping the
 * cards, both locations and the placement flag. ToString sums it up by location only, never
 * listing single cards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Handelabra.Sentinels.Engine.Model
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    [Serializable]
    public class BulkMoveCardsJournalEntry : JournalEntry
    {
        public BulkMoveCardsJournalEntry(Journal journal, Card cardSource, IEnumerable<Card> cards, Location fromLocation, Location toLocation, bool toBottom)
            : base(journal, cardSource)
        {
            // Keeps the sequence reference as passed without copying it, so a lazy or
            // later-changed sequence is seen as it stands when read.
            Cards = cards;
            FromLocation = fromLocation;
            ToLocation = toLocation;
            ToBottom = toBottom;

        }

        public IEnumerable<Card> Cards { get; private set; }

        public Location FromLocation { get; private set; }

        public bool ToBottom { get; private set; }

        public Location ToLocation { get; private set; }

        public override Card CardSource { get; protected set; }

        public override string ToString()
        {
            // ToBottom true gives "bottom" and false gives "top"; both locations must be non-null
            // for the format call.
            string whichSide = ToBottom ? "bottom" : "top";

            return string.Format("Many cards were moved from {0}'s {1} to the {2} of {3}'s {4}.", FromLocation.OwnerName, FromLocation.Name, whichSide, ToLocation.OwnerName, ToLocation.Name);
        }
    }
}
