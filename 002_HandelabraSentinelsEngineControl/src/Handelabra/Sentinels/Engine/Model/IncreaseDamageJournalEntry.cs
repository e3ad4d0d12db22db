/*
 * Journal record of a card raising a damage amount. It stores the damage source, the target and
 * the increase, and passes the causing card to the base.
 */
using System;
using System.Reflection;

namespace Handelabra.Sentinels.Engine.Model
{
    [Serializable]
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class IncreaseDamageJournalEntry : JournalEntry
    {
        public IncreaseDamageJournalEntry(Journal journal, Card damageSource, Card target, int amountOfDamageIncreased, Card cardSource)
            : base(journal, cardSource)
        {
            DamageSource = damageSource;
            Target = target;
            AmountOfDamageIncreased = amountOfDamageIncreased;
        }

        public Card DamageSource { get; private set; }

        public Card Target { get; private set; }

        public int AmountOfDamageIncreased { get; private set; }

        public override Card CardSource { get; protected set; }

        public override string ToString()
        {
            // Only the causing card and the amount appear, e.g. an amount of 2 gives "<title>
            // increased the damage by 2."; the source and target are stored but not printed.
            return string.Format("{0} increased the damage by {1}.", CardSource.Title, AmountOfDamageIncreased);
        }
    }
}
