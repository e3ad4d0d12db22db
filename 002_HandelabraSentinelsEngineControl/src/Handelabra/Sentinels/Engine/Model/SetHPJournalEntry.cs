/*
 * Records that a source card set a card's HP to a fixed amount; ToString reads "<source> set
 * <card>'s HP to <amount>." and needs both cards non-null.
 */
using System;
using System.Reflection;

namespace Handelabra.Sentinels.Engine.Model
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    [Serializable]
    public class SetHPJournalEntry : JournalEntry
    {
        public SetHPJournalEntry(Journal journal, Card card, int amount, Card cardSource)
            : base(journal, cardSource)
        {
            Card = card;
            Amount = amount;
        }

        public Card Card { get; private set; }

        public int Amount { get; private set; }

        public override Card CardSource { get; protected set; }

        public override string ToString()
        {
            return string.Format("{0} set {1}'s HP to {2}.", CardSource.Title, Card.Title, Amount);
        }
    }
}
