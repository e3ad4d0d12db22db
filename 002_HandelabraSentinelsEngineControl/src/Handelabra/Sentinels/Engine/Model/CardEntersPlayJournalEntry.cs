/*
 * Journal record of a card entering play. It produces a sentence naming the card and, when a
 * source card is present, the card that caused it.
 */
using System;
using System.Reflection;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Model
{
    [Serializable]
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class CardEntersPlayJournalEntry : JournalEntry
    {
        public CardEntersPlayJournalEntry(Journal journal, Card cardSource, Card card)
            : base(journal, null)
        {
            Card = card;
        }

        public Card Card { get; set; }

        public override Card CardSource { get; protected set; }

        public override string ToString()
        {
            // With no source, the "because of" clause is dropped, giving "X entered play.".
            string reason = CardSource != null ? " because of " + CardSource.Title : "";
            return string.Format("{0} entered play{1}.", Card.Title, reason);
        }

    }
}
