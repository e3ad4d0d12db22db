/*
 * Holds one card and builds a predicate that accepts only the card equal to it under ==.
 * HasCriteria is true once Card is set, and ReplaceReferences retargets it when one card stands in
 * for another.
 */
using System;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra;
using System.Reflection;

namespace Handelabra.Sentinels.Engine.Model
{
    [Serializable, Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class CardDestroyedExpiryCriteria : ICriteria<Card>
    {
        public CardDestroyedExpiryCriteria()
        {
        }

        [Obfuscation(Exclude = true)]
        public Card Card
        {
            get;
            set;
        }

        public bool HasCriteria
        {
            get
            {
                return Card != null;
            }
        }

        public Func<Card, bool> GetExpression()
        {
            return (card) =>
                {
                    return card == Card;
                };
        }

        public void ReplaceReferences(Card fromCard, Card toCard)
        {
            if (Card == fromCard)
            {
                Card = toCard;
            }
        }

        /// <summary>
        /// Two criteria are equal when they hold the same card reference; other must be non-null.
        /// </summary>
        public bool IsSameAs(CardDestroyedExpiryCriteria other)
        {
            return Card == other.Card;
        }
    }
}
