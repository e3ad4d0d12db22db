/*
 * Records a damage reduction: the damaging card, the target, how much was removed, and the card
 * that caused the reduction. ToString names only the reducing card and the amount.
 */
using System;
using System.Reflection;

namespace Handelabra.Sentinels.Engine.Model
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    [Serializable]
    public class ReduceDamageJournalEntry : JournalEntry
    {
        public ReduceDamageJournalEntry(Journal journal, Card damageSource, Card target, int amountOfDamageReduced, Card cardSource)
            : base(journal, cardSource)
        {
            DamageSource = damageSource;
            Target = target;
            AmountOfDamageReduced = amountOfDamageReduced;
        }

        public Card DamageSource { get; private set; }

        public Card Target { get; private set; }

        public int AmountOfDamageReduced { get; private set; }

        public override Card CardSource { get; protected set; }

        public override string ToString()
        {
            // CardSource must be non-null or the Title access throws; an amount of 2 reads
            // "<source> reduced the damage by 2."
            return string.Format("{0} reduced the damage by {1}.", CardSource.Title, AmountOfDamageReduced);
        }
    }
}
