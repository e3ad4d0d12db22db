/*
 * Journal record of two cards trading places. It stores both cards and each card's location, read
 * when the entry is built.
 */
using System;
using System.Reflection;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Model
{
    [Serializable]
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class SwitchCardJournalEntry : JournalEntry
    {
        public SwitchCardJournalEntry(Journal journal, Card cardSource, Card cardA, Card cardB)
            : base(journal, cardSource)
        {
            CardA = cardA;
            CardB = cardB;
            // Locations are read once here, at construction, rather than each time the properties
            // are read.
            LocationA = cardA.Location;
            LocationB = cardB.Location;
        }

        public Card CardA { get; private set; }

        public Card CardB { get; private set; }

        public Location LocationA { get; private set; }

        public Location LocationB { get; private set; }

        public override string ToString()
        {
            // Only the titles appear, e.g. "A was switched with B."; the locations are stored but
            // not printed.
            return string.Format("{0} was switched with {1}.", CardA.Title, CardB.Title);
        }
    }
}
