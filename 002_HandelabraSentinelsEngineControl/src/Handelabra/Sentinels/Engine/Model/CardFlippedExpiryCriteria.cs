/*
 * Expiry criterion that matches a single card by reference. HasCriteria is true once Card is set.
 * The delegate from GetExpression reads Card each time it runs, not when it was created, so a
 * later ReplaceReferences swap is seen by delegates already handed out.
 */
using System;
using System.Reflection;

namespace Handelabra.Sentinels.Engine.Model
{
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    [Serializable]
    public class CardFlippedExpiryCriteria : ICriteria<Card>
    {
        public CardFlippedExpiryCriteria()
        {
        }

        /// <summary>
        /// The card that must flip.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public Card Card { get; set; }

        public bool HasCriteria
        {
            get
            {
                return Card != null;
            }
        }

        public Func<Card, bool> GetExpression()
        {
            return delegate(Card card)
            {
                return (card == Card);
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
        /// other must be non-null, or this throws.
        /// </summary>
        public bool IsSameAs(CardFlippedExpiryCriteria other)
        {
            return Card == other.Card;
        }
    }
}
