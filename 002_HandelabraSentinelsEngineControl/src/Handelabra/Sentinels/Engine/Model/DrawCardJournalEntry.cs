/*
 * Records in the journal that a hero turn taker drew a card, along with the ShuffledTrashIntoDeck
 * flag and the card that caused the draw.
 */
using System;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra;
using System.Reflection;

namespace Handelabra.Sentinels.Engine.Model
{
    [Serializable, Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class DrawCardJournalEntry : JournalEntry
    {
        public DrawCardJournalEntry(Journal journal, HeroTurnTaker hero, Card card, bool shuffledTrashIntoDeck, Card cardSource)
            : base(journal, cardSource)
        {
            Hero = hero;
            Card = card;
            ShuffledTrashIntoDeck = shuffledTrashIntoDeck;
        }

        public Card Card
        {
            get;
            private set;
        }

        public HeroTurnTaker Hero
        {
            get;
            private set;
        }

        public bool ShuffledTrashIntoDeck
        {
            get;
            private set;
        }

        public override Card CardSource
        {
            get;
            protected set;
        }

        /// <summary>
        /// Names only the hero and the card; the shuffle flag and the card source are left out of
        /// the text.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} drew {1}.", Hero.Name, Card.Title);
        }
    }
}
