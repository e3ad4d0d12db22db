/*
 * Records one instance of dealt damage in the journal as a snapshot of source, target, amount,
 * type, redirect count and the target's hit points at construction time. The base constructor
 * receives null, so the card that caused the damage is kept in its own property instead.
 */
namespace Handelabra.Sentinels.Engine.Model
{
    using System;

    [Serializable]
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class DealDamageJournalEntry : JournalEntry
    {
        public DealDamageJournalEntry(Journal journal, Card sourceCard, Card targetCard, int amount, DamageType damageType, Card cardThatCausedDamageToOccur, int numberOfTimesRedirected, TurnTaker sourceTurnTaker)
            : base(journal, null)
        {
            this.SourceCard = sourceCard;
            this.TargetCard = targetCard;
            this.Amount = amount;
            this.DamageType = damageType;
            this.CardThatCausedDamageToOccur = cardThatCausedDamageToOccur;
            this.NumberOfTimesRedirected = numberOfTimesRedirected;
            this.SourceTurnTaker = sourceTurnTaker;
            // Read from the target when the entry is built, so the entry must be created after the
            // damage is applied for this to hold the post-damage value. A null targetCard throws
            // here.
            this.TargetCardsHitPointsAfterDamage = this.TargetCard.HitPoints;
        }

        public int Amount { get; private set; }

        public DamageType DamageType { get; private set; }

        public Card SourceCard { get; private set; }

        public Card TargetCard { get; private set; }

        public Card CardThatCausedDamageToOccur { get; private set; }

        public int NumberOfTimesRedirected { get; private set; }

        public TurnTaker SourceTurnTaker { get; private set; }

        public int? TargetCardsHitPointsAfterDamage { get; private set; }

        public override string ToString()
        {
            // With no source card the name falls back to the source turn taker, so at least one of
            // the two must be non-null.
            string sourceName = (this.SourceCard != null) ? this.SourceCard.Title : this.SourceTurnTaker.Name;
            return string.Format("{0} dealt {1} {2} damage to {3}.", sourceName, this.Amount, this.DamageType, this.TargetCard.Title);
        }
    }
}
