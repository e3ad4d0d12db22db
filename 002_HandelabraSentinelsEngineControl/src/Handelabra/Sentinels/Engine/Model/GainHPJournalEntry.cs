/*
 * Journal entry for a target gaining hit points. It stores the source and target cards, the amount
 * gained and the resulting hit points, and gives the base null as its card source.
 */
namespace Handelabra.Sentinels.Engine.Model
{
    using System;

    [Serializable]
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class GainHPJournalEntry : JournalEntry
    {
        public GainHPJournalEntry(Journal journal, Card sourceCard, Card targetCard, int amount, int hpAfterGain)
            : base(journal, null)
        {
            this.SourceCard = sourceCard;
            this.TargetCard = targetCard;
            this.Amount = amount;
            // Unlike the damage entry, the post-gain hit points are passed in by the caller rather
            // than read from the target card.
            this.TargetCardsHitPointsAfterGain = hpAfterGain;
        }

        public int Amount { get; private set; }

        public int TargetCardsHitPointsAfterGain { get; private set; }

        public Card SourceCard { get; private set; }

        public Card TargetCard { get; private set; }

        public override string ToString()
        {
            // A null source card is reported as coming from the game controller.
            string sourceName = (this.SourceCard != null) ? this.SourceCard.Title : "GameController";
            return string.Format("{0} caused {1} to gain {2} HP.", sourceName, this.TargetCard.Title, this.Amount);
        }
    }
}
