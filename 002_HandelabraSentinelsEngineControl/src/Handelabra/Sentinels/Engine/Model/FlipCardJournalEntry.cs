/*
 * Journal entry recording that a card was flipped; it passes the causing card to the base and
 * captures the flipped state at construction.
 */
namespace Handelabra.Sentinels.Engine.Model
{
    using System;

    [Serializable]
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class FlipCardJournalEntry : JournalEntry
    {
        public FlipCardJournalEntry(Journal journal, Card card, Card cardSource)
            : base(journal, cardSource)
        {
            this.Card = card;
            // Captured when the entry is built, so the entry must be created after the flip;
            // ToString reports 'back' when this is true and 'front' when it is false.
            this.IsFlipped = card.IsFlipped;
        }

        public Card Card { get; private set; }

        public bool IsFlipped { get; private set; }

        public override Card CardSource { get; protected set; }

        public override string ToString()
        {
            return string.Format("{0} was flipped to its {1} side.", this.Card.Title, IsFlipped ? "back" : "front");
        }
    }
}
