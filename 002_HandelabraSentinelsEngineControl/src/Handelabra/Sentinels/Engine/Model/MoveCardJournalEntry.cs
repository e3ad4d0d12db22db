/*
 * Journal entry recording a card move. It stores the card, its origin and destination, whether it
 * went to the bottom, the responsible turn taker, whether the move counted as a discard, and an
 * optional play index for the causing card. The outermost enclosing location of the destination is
 * also captured at construction, alongside the destination itself.
 */
namespace Handelabra.Sentinels.Engine.Model
{
    using System;
    using System.Linq;

    [Serializable]
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class MoveCardJournalEntry : JournalEntry
    {
        public MoveCardJournalEntry(Journal journal, Card cardSource, Card card, Location fromLocation, Location toLocation, bool toBottom, TurnTaker responsibleTurnTaker, bool isDiscard, int? cardSourcePlayIndex)
            : base(journal, cardSource)
        {
            this.Card = card;
            this.FromLocation = fromLocation;
            this.ToLocation = toLocation;
            this.ToBottom = toBottom;
            this.ResponsibleTurnTaker = responsibleTurnTaker;
            this.IsDiscard = isDiscard;
            this.CardSourcePlayIndex = cardSourcePlayIndex;

            // A null destination is tolerated here and simply leaves ToLocationRecursive null.
            if (this.ToLocation != null)
            {
                // Captured at construction, so later reads see the outermost location as it was
                // when the entry was built.
                this.ToLocationRecursive = toLocation.HighestRecursiveLocation;
            }
        }

        public Card Card { get; private set; }

        public Location FromLocation { get; private set; }

        public bool ToBottom { get; private set; }

        public Location ToLocation { get; private set; }

        public Location ToLocationRecursive { get; private set; }

        public TurnTaker ResponsibleTurnTaker { get; private set; }

        public bool IsDiscard { get; private set; }

        public int? CardSourcePlayIndex { get; private set; }

        public override Card CardSource { get; protected set; }

        public override string ToString()
        {
            string toBottomNote = string.Empty;
            // Top or bottom is mentioned only for decks and trash piles, e.g. 'to the bottom of
            // <deck>'; other destinations get no qualifier.
            if (this.ToLocation.IsDeck || this.ToLocation.IsTrash)
            {
                toBottomNote = "the " + ((this.ToBottom) ? "bottom" : "top") + " of ";
            }

            // When there is no responsible turn taker, the text attributes the move to the game
            // controller.
            string turnTakerName = "GameController";
            if (this.ResponsibleTurnTaker != null)
            {
                turnTakerName = this.ResponsibleTurnTaker.Name;
            }

            return string.Format("{0} was moved from {1} to {2}{3} by {4}.", this.Card.Title, this.FromLocation.GetFriendlyName(), toBottomNote, this.ToLocation.GetFriendlyName(), turnTakerName);
        }

    }
}
