/*
 * Describes which card moves count, as a predicate over the moved card, its origin and its
 * destination. Card narrows the match to one card, and the two flags add location conditions that
 * are checked only when true. ReplaceReferences and IsSameAs keep and compare the same three
 * settings.
 */
using System;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra;
using System.Reflection;

namespace Handelabra.Sentinels.Engine.Model
{
    [Serializable, Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class CardMovedExpiryCriteria : ICriteria<Card, Location, Location>
    {
        public CardMovedExpiryCriteria()
        {

        }

        [Obfuscation(Exclude = true)]
        public Card Card
        {
            get;
            set;
        }

        [Obfuscation(Exclude = true)]
        public bool FromInPlay
        {
            get;
            set;
        }

        [Obfuscation(Exclude = true)]
        public bool ToOutOfPlay
        {
            get;
            set;
        }

        /// <summary>
        /// Only Card counts here, so a criteria with just the flags set still reports no criteria.
        /// </summary>
        public bool HasCriteria
        {
            get
            {
                return Card != null;
            }
        }

        /// <summary>
        /// Example: with Card set to X and both flags true, moving X out of a location that is in
        /// play and not under a card into one that is not in play matches. Moving X between two
        /// in-play locations does not match, and neither does moving another card.
        /// </summary>
        public Func<Card, Location, Location, bool> GetExpression()
        {
            return (card, origin, destination) =>
                {
                    bool value = true;

                    if (Card != null)
                    {
                        value = value && Card == card;
                    }
                    if (FromInPlay)
                    {
                        value = value && origin.IsInPlayAndNotUnderCard;
                    }
                    if (ToOutOfPlay)
                    {
                        value = value && !destination.IsInPlayAndNotUnderCard;
                    }

                    return value;
                };
        }

        public void ReplaceReferences(Card fromCard, Card toCard)
        {
            if (Card == fromCard)
            {
                Card = toCard;
            }
        }

        public bool IsSameAs(CardMovedExpiryCriteria other)
        {
            return Card == other.Card
                && FromInPlay == other.FromInPlay
                && ToOutOfPlay == other.ToOutOfPlay;
        }
    }
}
