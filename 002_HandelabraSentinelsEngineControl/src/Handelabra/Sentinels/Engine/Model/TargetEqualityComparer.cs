/*
 * Equality comparer that treats two cards as one target when they share an identifier, and
 * otherwise only when they are the same object. Equals and GetHashCode follow the same identifier
 * rule, so cards that compare equal also hash alike.
 */
using Handelabra.Sentinels.Engine.Controller;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Model
{
    public class TargetEqualityComparer : IEqualityComparer<Card>
    {
        #region IEqualityComparer<Card> Members

        public bool Equals(Card a, Card b)
        {
            return AreCardsTheSameTarget(a, b);
        }

        public static bool AreCardsTheSameTarget(Card a, Card b)
        {
            bool result = false;
            // Any null argument, including both arguments being null, yields false.
            if (a != null && b != null)
            {
                // Either both targets share the same identifier, or they must be the same object
                if (a.SharedIdentifier != null && 
                    a.SharedIdentifier == b.SharedIdentifier)
                {
                    result = true;
                }
                else
                {
                    result = a == b;
                }
            }
            return result;
        }

        public int GetHashCode(Card c)
        {
            // Hashes by the shared identifier when one is present, so cards matched through it
            // land in the same bucket; otherwise the card's own hash is used.
            if (c.SharedIdentifier != null)
            {
                return (c.SharedIdentifier.GetHashCode());
            }

            return (c.GetHashCode());
        }

        #endregion
    }
}
