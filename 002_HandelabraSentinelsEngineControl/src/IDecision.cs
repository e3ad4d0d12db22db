using System;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
	/// <summary>
	/// An interface used to designate a decision that a particular turntaker can make.
	/// </summary>
    public interface IDecision
    {
		/// <summary>
		/// Gets a value indicating whether an auto-decision can be made for this decision instance.
		/// </summary>
        bool AllowAutoDecide { get; }

		/// <summary>
		/// Gets the collection of cards associated with this decision.
		/// </summary>
		/// <remarks>
		/// This is used to designated which cards need decks being shuffled.
		/// </remarks>
		IEnumerable<Card> AssociatedCards { get; }

		/// <summary>
		/// Gets the <see cref="CardSource"/> associated with the decision.
		/// </summary>
		CardSource CardSource { get; }

		/// <summary>
		/// Gets a value indicating whether the decision has been completed.
		/// </summary>
		bool Completed { get; }

		/// <summary>
		/// Gets a value indicating the unique identifier of the decision.
		/// </summary>
		string DecisionIdentifier { get; }

		/// <summary>
		/// Gets the <see cref="GameAction"/> associated with the decision.
		/// </summary>
		GameAction GameAction { get; }

		/// <summary>
		/// Gets the <see cref="HeroTurnTakerController"/> associated with the decision.
		/// </summary>
		HeroTurnTakerController HeroTurnTakerController { get; }

		/// <summary>
		/// Gets the <see cref="HeroTurnTaker"/> who needs to make this decision.
		/// </summary>
		HeroTurnTaker DecisionMaker { get; }

		/// <summary>
		/// Gets a value indicating whether the decision is completely optional.
		/// </summary>
		bool IsOptional { get; }

		/// <summary>
		/// Gets or sets a value indicating if the decision has pending/unfinished consequences.
		/// </summary>
		bool PendingConsequences { get; set; }

		/// <summary>
		/// Gets the <see cref="SelectionType"/> denoting the type of decision.
		/// </summary>
		SelectionType SelectionType { get; }

		/// <summary>
		/// Gets or sets the order index in which this decision may have been processed.
		/// </summary>
		int? SequenceIndex { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this decision has been cancelled.
		/// </summary>
	    bool WasCancelled { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether decisions related to this decision should be cancelled. (e.g. Move each instance of X to Y) 
		/// </summary>
		bool CancelRelatedDecisions { get; set; }

		/// <summary>
		/// Gets the index into the enumeration of choices for the decision.
		/// </summary>
		int? Index { get; }

		/// <summary>
		/// Gets a value indicating whether this decision was <see cref="IDecision.Skip"/>ed.
		/// </summary>
		bool Skipped { get; }

		/// <summary>
		/// Gets a value indicating whether this decision was auto-decided.
		/// </summary>
        bool AutoDecided { get; }

		/// <summary>
		/// Gets the extra information associated with the decision.
		/// </summary>
       	Func<string> ExtraInfo { get; }

		/// <summary>
		/// Gets or sets the collection of <see cref="DealDamageAction"/>s associated with the decision.
		/// </summary>
        IEnumerable<DealDamageAction> DealDamageInfo { get; set; }

		/// <summary>
		/// Gets a value indicating whether this decision is for a damage redirect.
		/// </summary>
        bool IsRedirectDecision { get; }

		/// <summary>
		/// Gets or sets the <see cref="TurnTaker"/> which was selected as part of the decision.
		/// </summary>
        TurnTaker SelectedTurnTaker { get; set; }

		/// <summary>
		/// Gets or sets the <see cref="Card"/> which was selected as part of the decision.
		/// </summary>
        Card SelectedCard { get; set; }

		/// <summary>
		/// Performs the <b>decision for the decision</b>. 
		/// </summary>
		void AutoDecide();

		/// <summary>
		/// Instructs the decision to execute taking the specified choice index.
		/// </summary>
		/// <param name="index">The selected choice index.</param>
		void ChooseIndex(int index);

		/// <summary>
		/// Instructs the decision to skip itself, usually only valid on optional or empty-choices decisions.
		/// </summary>
		void Skip();

		/// <summary>
		/// Converts the informational content of the decision into a friendly string.
		/// </summary>
		/// <returns>A human-friendly string representing the decision's contents.</returns>
		string ToStringForMultiplayerDebugging();

        /// <summary>
        /// Tests whether a given predicate function relates a later decision to an earlier decision.
        /// </summary>
		/// <remarks>
		/// Usually this is used to determine whether or not a later decision should be <b>skipped</b> based on the choices made.
		/// </remarks>
        /// <param name="first">The earlier decision.</param>
        /// <param name="second">The later decision.</param>
        /// <returns>True if the predicate is clear, false if not, and null if it cannot be determined cleanly.</returns>
        /// <example>
        /// Assume manual decisions are made in the order 'Choose Form', 'Use Melee Attack'.
        /// 
        /// If the later decision is to choose a form, and the earlier one was to choose a form, and they are different, then returns true.
        /// However, there is no good way to tell whether a melee attack is only available in a certain form, so it would not be possible to match those together for skipping.  It would return null in that case.
        /// </example>
        bool? DoesFirstCardAffectSecondCard(Func<Card, bool> first, Func<Card, bool> second);
    }
}
