/*
 * Journal record for one keyed card property, holding optional bool, card, turn taker, int and
 * string-list values, any of which may be null. No card source goes to the base constructor.
 * ToString reports the card, key, bool, other card and turn taker only.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Handelabra.Sentinels.Engine.Model
{
    /// <summary>
    /// Remembers a card property, or removes a previously remembered property.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    [Serializable]
    public class CardPropertiesJournalEntry : JournalEntry
    {
        public CardPropertiesJournalEntry(Journal journal, Card card, string key, bool? boolValue = null, Card otherCard = null, TurnTaker turnTaker = null, IEnumerable<string> stringList = null, int? intValue = null)
            : base(journal, null)
        {
            Card = card;
            Key = key;
            BoolValue = boolValue;
            OtherCard = otherCard;
            TurnTaker = turnTaker;
            IntValue = intValue;
            // Copies the strings into a new list so later changes to the caller's sequence leave
            // the record as it was; a null argument leaves StringList null.
            if (stringList != null)
            {
                StringList = new List<string>(stringList);
            }
        }

        public Card Card { get; private set; }

        public string Key { get; private set; }

        public bool? BoolValue { get; private set; }

        public Card OtherCard { get; private set; }

        public TurnTaker TurnTaker { get; private set; }

        public int? IntValue { get; private set; }

        public List<string> StringList { get; private set; }

        public override string ToString()
        {
            // Null cards show "None" and a null turn taker shows nothing; a null BoolValue prints
            // as empty text, and IntValue and StringList never appear in the output.
            string cardName = Card != null ? Card.Title : "None";
            string otherCardName = OtherCard != null ? OtherCard.Title : "None";
            string ttName = TurnTaker != null ? TurnTaker.Name : "";
            return string.Format("{0} stored key: {1} boolValue: {2} otherCard: {3} turnTaker: {4}", cardName, Key, BoolValue, otherCardName, ttName);
        }

    }
}
