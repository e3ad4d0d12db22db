namespace Handelabra.Sentinels.Engine.Controller
{
	/// <summary>
	/// An enumeration which denotes the result of a <see cref="GameController.RevealCards"/> game action.
	/// </summary>
    public enum RevealedCardDisplay
    {
		/// <summary>
		/// The default value, no reveal is made.
		/// </summary>
        None,
		/// <summary>
		/// Specifies that a message should be shown to all turn takers denoting that a number of cards were revealed.
		/// </summary>
        Message,
		/// <summary>
		/// Specifies that we should show the matching cards.
		/// </summary>
        ShowMatchingCards,
		/// <summary>
		/// Specifies that we should show the revealed cards.
		/// </summary>
        ShowRevealedCards
    }
}
