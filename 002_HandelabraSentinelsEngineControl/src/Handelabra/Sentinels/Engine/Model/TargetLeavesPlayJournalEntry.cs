/*
 * Journal record of a target removed from play, reusing the base entry's target and source
 * storage.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Handelabra.Sentinels.Engine.Model
{
    [Serializable]
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class TargetLeavesPlayJournalEntry : TargetJournalEntry
    {
        public TargetLeavesPlayJournalEntry(Journal journal, Card cardSource, Card target)
            : base(journal, cardSource, target)
        {
        }

        public override string ToString()
        {
            // Uses " by" before the source rather than " because of", e.g. "<target> was removed
            // from play by <source>.".
            string reason = CardSource != null ? " by " + CardSource.Title : "";
            return string.Format("{0} was removed from play{1}.", Target.Title, reason);
        }
    }
}
