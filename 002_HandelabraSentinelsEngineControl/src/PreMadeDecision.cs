/*
 * Holds a decision prepared in advance: a trigger type, the available choices, the selected value
 * and whether it applies first or last.
 */
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class PreMadeDecision<T>
    {
        public TriggerType TriggerType;
        public IEnumerable<T> Choices;
        public T Selected;
        public DecisionOrder Order;

        public PreMadeDecision(TriggerType type, IEnumerable<T> choices, T selected, DecisionOrder order)
        {
            this.TriggerType = type;
            this.Choices = choices;
            this.Selected = selected;
            this.Order = order;
        }

        /// <summary>
        /// Explicit values 0 and 1 fix the numbering of First and Last.
        /// </summary>
        public enum DecisionOrder
        {
            First = 0,
            Last = 1,
        }
    }
}
