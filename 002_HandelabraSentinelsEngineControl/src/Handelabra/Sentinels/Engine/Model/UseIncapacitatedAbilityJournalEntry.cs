/*
 * Journal entry recording that a card's incapacitated ability was used; it keeps the card and the
 * ability's index and gives the base null as its card source.
 */
namespace Handelabra.Sentinels.Engine.Model
{
    using System;

    [Serializable]
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class UseIncapacitatedAbilityJournalEntry : JournalEntry
    {
        public UseIncapacitatedAbilityJournalEntry(Journal journal, Card card, int abilityIndex)
            : base(journal, null)
        {
            this.CardWithAbility = card;
            this.AbilityIndex = abilityIndex;
        }

        public int AbilityIndex { get; private set; }

        public Card CardWithAbility { get; private set; }

        public override string ToString()
        {
            // Prints the raw index value and ends without a period.
            return string.Format("{0} used incapacitated ability {1}", this.CardWithAbility.Title, this.AbilityIndex);
        }
    }
}
