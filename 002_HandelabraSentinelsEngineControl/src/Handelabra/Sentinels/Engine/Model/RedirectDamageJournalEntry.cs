/*
 * Journal record of damage moved from one target to another by a causing card, holding the amount
 * and both targets.
 */
using Handelabra.Sentinels.Engine.Controller;
using System;
using System.Linq;
using System.Reflection;


namespace Handelabra.Sentinels.Engine.Model
{
    [Serializable]
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class RedirectDamageJournalEntry : JournalEntry
    {
        public RedirectDamageJournalEntry(Journal journal, Card fromTarget, Card toTarget, int amountRedirected, Card cardSource) :
            base(journal, cardSource)
        {
            AmoutRedirected = amountRedirected;
            FromTarget = fromTarget;
            ToTarget = toTarget;
        }

        public int AmoutRedirected { get; private set; }
        public Card FromTarget { get; private set; }
        public Card ToTarget { get; private set; }

        public override Card CardSource { get; protected set; }

        public override string ToString()
        {
            // All three cards are shown by title, e.g. an amount of 3 gives "3 damage was
            // redirected from A to B via C.".
            return string.Format("{0} damage was redirected from {1} to {2} via {3}.", AmoutRedirected, FromTarget.Title, ToTarget.Title, CardSource.Title);
        }
    }
}
