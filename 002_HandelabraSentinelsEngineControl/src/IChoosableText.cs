using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller
{
    /// <summary>
    /// An interface used as a marker to specify that a decision can be made by selecting simple text, without an accompanying game object.
    /// </summary>
    public interface IChoosableText
    {
        /// <summary>
        /// Gets the turn taker controller associated with the decision.
        /// </summary>
        TurnTakerController TurnTakerController { get; }

        /// <summary>
        /// Gets the card controller associated with the decision.
        /// </summary>
        CardController CardController { get; }

        /// <summary>
        /// Gets the method associated with the decision.
        /// </summary>
        IEnumerator Method { get; }

        /// <summary>
        /// Gets the index associated with the decision.
        /// </summary>
        int Index { get; }

        /// <summary>
        /// Gets the decision text to present to the UI.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Gets the cardsource associated with the association.
        /// </summary>
        CardSource CardSource { get; }

        /// <summary>
        /// Gets a value indicating whether the particular choice requires extra confirmation.
        /// </summary>
		/// <remarks>
		/// E.g. No, Seriously, I want to free Baron Blade this time.
		/// </remarks>
        bool RequireExtraConfirmation { get; }
    }
}
