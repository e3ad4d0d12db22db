/*
 * Keeps an unchanging journal record that a turn taker activated a keyed ability on a card: the
 * card, the ability key, its index and the activating turn taker, plus a source card passed to the
 * base JournalEntry constructor. ToString renders one log sentence.
 */
using System;
using System.Reflection;

namespace Handelabra.Sentinels.Engine.Model
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    [Serializable]
    public class ActivateAbilityJournalEntry : JournalEntry
    {
        public ActivateAbilityJournalEntry(Journal journal, Card cardWithAbility, string abilityKey, int abilityIndex, TurnTaker activatingTurnTaker, Card cardSource)
            : base(journal, cardSource)
        {
            CardWithAbility = cardWithAbility;
            AbilityKey = abilityKey;
            AbilityIndex = abilityIndex;
            ActivatingTurnTaker = activatingTurnTaker;
        }

        public Card CardWithAbility { get; private set; }

        public string AbilityKey { get; private set; }

        public int AbilityIndex { get; private set; }

        public TurnTaker ActivatingTurnTaker { get; private set; }

        public override Card CardSource { get; protected set; }

        public override string ToString()
        {
            // Names the card's owner as the actor, not ActivatingTurnTaker; CardWithAbility and
            // its Owner must be non-null or this throws.
            return string.Format("{0} activated the \"{1}\" ability on {2}.", CardWithAbility.Owner.Name, AbilityKey, CardWithAbility.Title);
        }
    }
}
