/*
 * Base journal record about one target card, with a settable target. It produces a sentence that
 * names the source card when one is present; subclasses replace only the text.
 */
using System;
using System.Reflection;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Model
{
    [Serializable]
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class TargetJournalEntry : JournalEntry
    {
        public TargetJournalEntry(Journal journal, Card cardSource, Card target)
            : base(journal, cardSource)
        {
            Target = target;
        }

        public Card Target { get; set; }

        public override Card CardSource { get; protected set; }

        public override string ToString()
        {
            // The reason clause is empty when no source card is set.
            string reason = CardSource != null ? " because of " + CardSource.Title : "";
            return string.Format("{0} changed state {1}.", Target.Title, reason);
        }

    }
}
