/*
 * Records in the journal that a card's maximum HP was set, and passes no card source to the base
 * entry.
 */
using System;
using System.Reflection;

namespace Handelabra.Sentinels.Engine.Model
{
    [Serializable, Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class ChangeMaximumHPJournalEntry : JournalEntry
    {
        public ChangeMaximumHPJournalEntry(Journal journal, Card targetCard, int amount, bool alsoSetHP)
            : base(journal, null)
        {
            TargetCard = targetCard;
            Amount = amount;
            AlsoSetHP = alsoSetHP;
        }

        public bool AlsoSetHP
        {
            get;
            private set;
        }

        public int Amount
        {
            get;
            private set;
        }   

        public Card TargetCard
        {
            get;
            private set;
        }

        /// <summary>
        /// The message reads Amount as the resulting maximum, not as a change. AlsoSetHP is stored
        /// but does not affect the text.
        /// </summary>
        public override string ToString()
        {
            return String.Format("The maximum HP of {0} changed to {1} HP.", TargetCard.Title, Amount);
        }
    }
}
