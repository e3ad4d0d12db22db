using System;
using System.Reflection;

namespace Handelabra.Sentinels.Engine.Model
{
    /// <summary>
    /// A <see cref="JournalEntry"/> that records an instance of a specific card
    /// becoming immune to damage.
    /// </summary>
    /// <seealso cref="Handelabra.Sentinels.Engine.Model.JournalEntry" />
    [Serializable]
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class ImmuneToDamageJournalEntry : JournalEntry
    {
        /// <summary>
        /// AmountPrevented is stored for callers but not shown in ToString.
        /// </summary>
        public ImmuneToDamageJournalEntry(Journal journal, Card damageSource, Card target, int amountPrevented, Card cardSource)
            : base(journal, cardSource)
        {
            DamageSource = damageSource;
            AmountPrevented = amountPrevented;
            Target = target;
        }

        public Card DamageSource { get; private set; }

        /// <summary>
        /// The card that has been made immune to damage
        /// </summary>
        public Card Target { get; private set; }

        public int AmountPrevented { get; private set; }

        public override Card CardSource { get; protected set; }

        /// <summary>
        /// Reads CardSource and Target without null checks, so both must be set; DamageSource may
        /// be null here.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} makes {1} immune to damage.", CardSource.Title, Target.Title);
        }
    }
}
