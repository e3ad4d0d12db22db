namespace Handelabra.Sentinels.Engine.Model
{
    /// <summary>
    /// An enumeration representing the location in which a card can exist.
    /// </summary>
    public enum LocationName
    {
        /// <summary>
        /// Places a card can be; a card is in one place at a time.
        /// </summary>
        Deck,
        Hand,
        PlayArea,
        Trash,
        NextToCard,
        UnderCard,
        Revealed,
        OutOfGame,
        SubDeck,
        SubPlayArea,
        OffToTheSide,
        Below,
        InPlayShuffle,
        BattleZone,
        /// <summary>
        /// A turn taker's character cards shown together; they keep no order there.
        /// </summary>
        CharacterCards
    }
}
