/*
 * Records a card's destruction in the journal. The entry keeps the card, where it was and where it
 * went afterwards, and whether it was a target at the time. It also keeps the damage entry that
 * caused it, if any, and a responsible card kept apart from the source passed to the base entry.
 * ToString turns these into one sentence.
 */
using System;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra;
using System.Reflection;

namespace Handelabra.Sentinels.Engine.Model
{
    [Serializable, Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class DestroyCardJournalEntry : JournalEntry
    {
        public DestroyCardJournalEntry(Journal journal, Card cardSource, Card card, Location originalLocation, Location postDestroyLocation, bool wasTargetWhenDestroyed, DealDamageJournalEntry damageThatCausedDestroy, Card responsibleCard)
            : base(journal, cardSource)
        {
            Card = card;
            OriginalLocation = originalLocation;
            PostDestroyLocation = postDestroyLocation;
            WasTargetWhenDestroyed = wasTargetWhenDestroyed;
            DamageThatCausedDestroy = damageThatCausedDestroy;
            ResponsibleCard = responsibleCard;
        }

        public Card Card
        {
            get;
            private set;
        }

        public Location OriginalLocation
        {
            get;
            private set;
        }

        public bool ToBottom
        {
            get;
            private set;
        }

        public Location PostDestroyLocation
        {
            get;
            private set;
        }

        public bool WasTargetWhenDestroyed
        {
            get;
            private set;
        }

        public DealDamageJournalEntry DamageThatCausedDestroy
        {
            get;
            private set;
        }

        public Card ResponsibleCard
        {
            get;
            private set;
        }

        /// <summary>
        /// Overrides the base property with its own auto-property, which ToString reads.
        /// </summary>
        public override Card CardSource
        {
            get;
            protected set;
        }

        /// <summary>
        /// The " by " and " to " parts are dropped when CardSource or PostDestroyLocation is null.
        /// Example: card X, source Y, moving from location A to location B gives "X was destroyed
        /// by Y and moved from A to B."
        /// </summary>
        public override string ToString()
        {
            string cardsource = CardSource != null ? " by " + CardSource.Title : ""; 
            string tolocation = PostDestroyLocation != null ? " to " + PostDestroyLocation.GetFriendlyName() : ""; 

            return string.Format("{0} was destroyed{1} and moved from {2}{3}.", Card.Title, cardsource, OriginalLocation.GetFriendlyName(), tolocation);
        }
    }
}
