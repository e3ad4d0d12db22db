/*
 * Journal entry recording a power use. It keeps the card whose power was used, the power's index,
 * the hero turn taker who used it and a use count. It also keeps the card that caused the use,
 * whether that card contributed the power, play indexes for both cards, and a card that allowed
 * the use. ToString turns these into one diagnostic line and copes with a null user or power card.
 */
namespace Handelabra.Sentinels.Engine.Model
{
    using System;

    [Serializable]
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class UsePowerJournalEntry : JournalEntry
    {
        public UsePowerJournalEntry(Journal journal, Card card, int powerIndex, int numberOfUses, Card cardSource, HeroTurnTaker powerUser, bool isContributionFromCardSource, int? cardWithPowerPlayIndex, int? cardSourcePlayIndex, Card cardThatAllowedPowerToBeUsed)
            : base(journal, cardSource)
        {
            this.CardWithPower = card;
            this.PowerIndex = powerIndex;
            // Here this is a plain int, unlike the nullable count on StatusEffect, and ToString
            // does not show it.
            this.NumberOfUses = numberOfUses;
            this.PowerUser = powerUser;
            this.IsContributionFromCardSource = isContributionFromCardSource;
            this.CardWithPowerPlayIndex = cardWithPowerPlayIndex;
            this.CardSourcePlayIndex = cardSourcePlayIndex;
            this.CardThatAllowedPowerToBeUsed = cardThatAllowedPowerToBeUsed;
        }

        public Card CardWithPower { get; private set; }

        public int PowerIndex { get; private set; }

        public int NumberOfUses { get; private set; }

        public HeroTurnTaker PowerUser { get; private set; }

        public bool IsContributionFromCardSource { get; private set; }

        public int? CardWithPowerPlayIndex { get; private set; }

        public int? CardSourcePlayIndex { get; private set; }

        public Card CardThatAllowedPowerToBeUsed { get; private set; }

        public override Card CardSource { get; protected set; }

        public override string ToString()
        {
            string descriptor = string.Empty;
            // No descriptor is added when the power's own card is the source. Otherwise the source
            // card is named as contributing or as allowing the use, and CardSource must then be
            // non-null.
            if (this.CardWithPower != this.CardSource)
            {
                if (this.IsContributionFromCardSource)
                {
                    descriptor = "contributed by " + this.CardSource.Title;
                }
                else
                {
                    descriptor = "allowed by " + this.CardSource.Title;
                }
            }

            // A null user or power card prints as the literal 'null' instead of throwing.
            string turnTakerName = (this.PowerUser == null) ? "null" : this.PowerUser.Name;
            string cardName = (this.CardWithPower == null) ? "null" : this.CardWithPower.Title;

            string playIndex = "None";
            // IsContributionFromCardSource picks which play index is shown: the source card's when
            // it contributes, the power card's otherwise. If the chosen index is absent the text
            // shows 'None', e.g. a contributing source with a null CardSourcePlayIndex shows
            // 'None' even when the power card's index is set.
            if (this.IsContributionFromCardSource && this.CardSourcePlayIndex.HasValue)
            {
                playIndex = this.CardSourcePlayIndex.Value.ToString();
            }
            else if (!this.IsContributionFromCardSource && this.CardWithPowerPlayIndex.HasValue)
            {
                playIndex = this.CardWithPowerPlayIndex.Value.ToString();
            }

            string cardThatAllowedPowerAsString = "";
            // The allowing card is optional and, when present, is appended in parentheses just
            // before the final period.
            if (this.CardThatAllowedPowerToBeUsed != null)
            {
                cardThatAllowedPowerAsString = " (allowed by " + this.CardThatAllowedPowerToBeUsed.Title + ")";
            }

            return string.Format("{0} used the power on {1} " + descriptor + "at index {2} (PlayIndex: {3}){4}.", turnTakerName, cardName, this.PowerIndex, playIndex, cardThatAllowedPowerAsString);
        }
    }
}
