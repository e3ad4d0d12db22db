using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller
{
	/// <summary>
	/// An interface designating a particular implementation as a trigger that can be tripped in the game.
	/// </summary>
    public interface ITrigger : IComparable<ITrigger>, ICloneable
    {
		/// <summary>
		/// Gets the type of <see cref="GameAction"/> to which this trigger responds.
		/// </summary>
        Type ActionType { get; }
		
		/// <summary>
		/// Associated <see cref="CardSource" /> to the trigger
		/// </summary>
        CardSource CardSource { get; set; }

		/// <summary>
		/// Gets a value indicating whether the criterion of the trigger are conditional on <see cref="GameAction"/>s <b>similar</b> to the action type noted.
		/// </summary>
		/// <example>
		/// For instance, a trigger may be based upon <see cref="DestroyCardAction"/> while specifying that the action should be <see cref="DrawCardAction"/> for <see cref="IsConditionalOnSimilar"/>.
		/// 
		/// This would cause the trigger to fire any matching card gameplay actions that can "destroy a card", which includes: destroying cards, damaging cards to 0, discarding cards, or sacrificing cards.
		/// </example>
		bool IsConditionalOnSimilar { get; }

		/// <summary>
		/// Gets a value indicating whether the trigger is a <see cref="StatusEffect"/>.
		/// </summary>
		bool IsStatusEffect { get; }

		/// <summary>
		/// Gets or sets the <see cref="StatusEffect"/> for a <see cref="ITrigger.IsStatusEffect"/> trigger instance.
		/// </summary>
		StatusEffect StatusEffect { get; set; }

		/// <summary>
		/// Gets the <see cref="TriggerTiming"/> of the <see cref="ITrigger" />.
		/// </summary>
		TriggerTiming Timing { get; }

		/// <summary>
		/// Gets a collection of <see cref="TriggerType"/>s denoting the type of trigger.
		/// </summary>
		IEnumerable<TriggerType> Types { get; }

		/// <summary>
		/// Gets a value indicating whether the action being evaluated by the trigger needs to <b>be successful</b>.
		/// </summary>
		bool RequireActionSuccess { get; }

		/// <summary>
		/// Gets a collection of <see cref="ActionDescription"/>s that denote extra validation to check against the action before the trigger fires.
		/// </summary>
		IEnumerable<ActionDescription> ActionDescriptions { get; }

		/// <summary>
		/// Gets a value indicating whether the action of the trigger is optional, as denoted by <b>May</b> wording.
		/// </summary>
		bool? IsActionOptional { get; }

		/// <summary>
		/// Gets the <see cref="int"/> index of the trigger.
		/// </summary>
		int Index { get; }

		/// <summary>
		/// Gets a value indicating whether the trigger may fire outside of the game.
		/// </summary>
		bool IsOutOfPlayTrigger { get; }

		/// <summary>
		/// Gets a value indicating whether the order of the trigger actions matter.
		/// </summary>
		bool? OrderMatters { get; }

		/// <summary>
		/// Gets a value indicating the priority of the trigger.
		/// </summary>
		/// <seealso cref="TriggerPriority"/>
		TriggerPriority? Priority { get; }

		/// <summary>
		/// Gets a collection of <see cref="ITrigger"/>s that are related to this instance.
		/// </summary>
		IEnumerable<ITrigger> AssociatedTriggers { get; }

		/// <summary>
		/// Dispatches a game action for the trigger to perform on the singular action instance.  This is used for the actions where the <see cref="Timing"/> is specified as <see cref="TriggerTiming.After"/>.
		/// </summary>
		/// <param name="action">The <see cref="GameAction"/> to perform as part of the trigger.</param>
		/// <returns>A coroutine <see cref="IEnumerator"/>.</returns>
		IEnumerator ActionPerformed(GameAction action);

		/// <summary>
		/// Evaluates whether the <paramref name="action"/> matches all of the criterion of the trigger.
		/// </summary>
		/// <param name="action">The <see cref="GameAction"/> being checked.</param>
		/// <returns><c>true</c> if the action matches, <c>false</c> otherwise.</returns>
		bool DoesMatchTypeAndCriteria(GameAction action);

		/// <summary>
		/// Adds an associated <see cref="ITrigger"/>.
		/// </summary>
		/// <param name="trigger">The trigger to add.</param>
		void AddAssociatedTrigger(ITrigger trigger);
    }
}
