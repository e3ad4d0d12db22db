/*
 * Journal entry recording that a card was played. It notes who was responsible, whether it was an
 * initial card, whether it was put into play rather than played, and the location it was played
 * to.
 */
namespace Handelabra.Sentinels.Engine.Model
{
    using System;

    [Serializable]
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class PlayCardJournalEntry : JournalEntry
    {
        public PlayCardJournalEntry(Journal journal, Card cardPlayed, TurnTaker responsibleTurnTaker, bool isInitialCard, bool isPutIntoPlay, Card cardSource)
            : base(journal, cardSource)
        {
            this.CardPlayed = cardPlayed;
            this.ResponsibleTurnTaker = responsibleTurnTaker;
            this.IsInitialCard = isInitialCard;
            this.IsPutIntoPlay = isPutIntoPlay;
            // The card's location is read at construction, so the entry has to be built once the
            // card has reached its play location for the right location to be recorded.
            this.PlayCardLocation = cardPlayed.Location;
        }

        public Card CardPlayed { get; private set; }

        public TurnTaker ResponsibleTurnTaker { get; private set; }

        public bool IsInitialCard { get; private set; }

        public bool IsPutIntoPlay { get; private set; }

        public Location PlayCardLocation { get; private set; }

        public override Card CardSource { get; protected set; }

        public override string ToString()
        {
            // Names the card's owner as the player rather than ResponsibleTurnTaker, and the two
            // can differ.
            return string.Format("{0} played {1}.", this.CardPlayed.Owner.Name, this.CardPlayed.Title);
        }

    }
}
