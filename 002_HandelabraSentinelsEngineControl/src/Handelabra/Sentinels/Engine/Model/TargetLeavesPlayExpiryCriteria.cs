using Handelabra.Sentinels.Engine.Controller;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Handelabra.Sentinels.Engine.Model
{
    /// <summary>
    /// An <see cref="ICriteria"/> object that specifically matches any Card object
    /// that is one a collection of cards.
    /// </summary>
    /// <seealso cref="Handelabra.Sentinels.Engine.Model.ICriteria{Card}"/>
    [Serializable]
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class TargetLeavesPlayExpiryCriteria : ICriteria<Card>
    {
        public TargetLeavesPlayExpiryCriteria()
        {
        }

        [Obfuscation(Exclude = true)]
        public List<Card> IsOneOfTheseCards { get; set; }

        /// <summary>
        /// An empty list counts as no criteria, the same as a null list.
        /// </summary>
        public bool HasCriteria
        {
            get { return this.IsOneOfTheseCards != null && this.IsOneOfTheseCards.Count() > 0; }
        }

        /// <summary>
        /// The returned function reads the list at call time, so later changes to IsOneOfTheseCards
        /// affect existing expressions; a null list matches no card.
        /// </summary>
        public Func<Card, bool> GetExpression()
        {
            return card => IsOneOfTheseCards != null && this.IsOneOfTheseCards.Contains(card);
        }

        /// <summary>
        /// Swaps fromCard for toCard inside the list so the expiry keeps following a card that was
        /// replaced.
        /// </summary>
        public void ReplaceReferences(Card fromCard, Card toCard)
        {
            if (this.IsOneOfTheseCards != null)
            {
                this.IsOneOfTheseCards.Replace(fromCard, toCard);
            }
        }

        /// <summary>
        /// Two null lists count as the same.
        /// </summary>
        public bool IsSameAs(TargetLeavesPlayExpiryCriteria other)
        {
            return this.IsOneOfTheseCards.AreSame(other.IsOneOfTheseCards);
        }
    }
}
