/*
 * Journal record of a target entering play, reusing the target and source storage of its base
 * entry.
 */
using System;
using System.Reflection;

namespace Handelabra.Sentinels.Engine.Model
{
    [Serializable]
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class TargetEntersPlayJournalEntry : TargetJournalEntry
    {
        public TargetEntersPlayJournalEntry(Journal journal, Card cardSource, Card targetEnteringPlay) 
            : base(journal, cardSource, targetEnteringPlay)
        {
        }

        public override string ToString()
        {
            // With no source card, the sentence ends at "entered play.".
            string reason = CardSource != null ? " because of " + CardSource.Title : "";
            return string.Format("{0} entered play{1}.", Target.Title, reason);
        }

    }
}
