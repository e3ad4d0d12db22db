/*
 * Expiry criteria that matches one card by reference. HasCriteria reports whether a card is set,
 * GetExpression builds the match test, and ReplaceReferences moves the criteria to a replacement
 * card.
 */
using System;
using System.Linq.Expressions;
using Handelabra.Sentinels.Engine.Model;
using System.Reflection;

namespace Handelabra.Sentinels.Engine
{
    [Serializable]
    [Obfuscation(ApplyToMembers = false, Exclude = true)]
    public class TargetRemovedExpiryCriteria : ICriteria<Card>
    {
        public TargetRemovedExpiryCriteria()
        {
        }

        [Obfuscation(Exclude = true)]
        public Card Card { get; set; }

        public bool HasCriteria
        {
            get
            {
                return Card != null;
            }
        }

        [Obfuscation(Exclude = true)]
        public Func<Card, bool> GetExpression()
        {
            // The lambda reads Card when it runs, not when it is built, so a later
            // ReplaceReferences changes what an already returned predicate matches.
            return card =>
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

        public bool IsSameAs(TargetRemovedExpiryCriteria other)
        {
            // Compares only the stored card with ==; other must not be null.
            return this.Card == other.Card;
        }
    }
}
