/*
 * Decides whether a power use matches, by a specific card, by an excluded card, by membership in a
 * card list, and by the hero using the power. GetExpression joins every set condition with AND and
 * lets unset ones pass, while HasCriteria tells whether any condition is set. ReplaceReferences
 * keeps the card fields current after a card swap, IsSameAs compares two criteria, and ToString
 * gives short player-facing text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Handelabra.Sentinels.Engine.Model
{
    /// <summary>
    /// Holds criteria against which to match a card whose power is being used.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    [Serializable]
    public class UsePowerCriteria : ICriteria<Card, TurnTaker>
    {
        public UsePowerCriteria()
        {
        }

        public bool HasCriteria
        {
            get
            {
                // CardSource is not counted, so criteria with only a source still report none.
                return (IsOneOfTheseCards != null) || (IsSpecificCard != null) || (IsNotSpecificCard != null) || (HeroUsingPower != null);
            }
        }

        [Obfuscation(Exclude = true)]
        public List<Card> IsOneOfTheseCards { get; set; }

        [Obfuscation(Exclude = true)]
        public Card IsSpecificCard { get; set; }

        [Obfuscation(Exclude = true)]
        public Card IsNotSpecificCard { get; set; }

        [Obfuscation(Exclude = true)]
        public Card CardSource { get; set; }

        [Obfuscation(Exclude = true)]
        public HeroTurnTaker HeroUsingPower { get; set; }

        public Func<Card,TurnTaker,bool> GetExpression()
        {
            return delegate(Card card, TurnTaker turnTaker)
            {
                // Starts true, so criteria with nothing set match every card and turn taker, and
                // each set field can only narrow the result. For example, IsSpecificCard A with
                // HeroUsingPower H matches only A used while H is the turn taker passed in.
                bool result = true;

                if (IsSpecificCard != null)
                {
                    result &= (card == IsSpecificCard);
                }
                if (IsNotSpecificCard != null)
                {
                    result &= (card != IsNotSpecificCard);
                }
                if (IsOneOfTheseCards != null)
                {
                    // An empty but non-null list matches no card at all.
                    result &= IsOneOfTheseCards.Contains(card);
                }
                if (HeroUsingPower != null)
                {
                    // Compares the hero with the turn taker argument, not with the card's owner.
                    result &= (HeroUsingPower == turnTaker);
                }

                return result;
            };
        }

        public override string ToString()
        {
            // Text prefers the specific card, then the list joined with " or ", and otherwise
            // falls back to "powers"; the excluded card and the hero never appear.
            if (IsSpecificCard != null)
            {
                return IsSpecificCard.Title;
            }
            if (IsOneOfTheseCards != null)
            {
                return IsOneOfTheseCards.Select(c => c.Title).ToRecursiveString(" or ");
            }
            return "powers";
        }

        public void ReplaceReferences(Card fromCard, Card toCard)
        {
            if (IsOneOfTheseCards != null)
            {
                // The list is updated through its Replace call; HeroUsingPower is a turn taker and
                // stays as it is on a card swap.
                IsOneOfTheseCards.Replace(fromCard, toCard);
            }
            if (IsSpecificCard == fromCard)
            {
                IsSpecificCard = toCard;
            }
            if (IsNotSpecificCard == fromCard)
            {
                IsNotSpecificCard = toCard;
            }
            if (CardSource == fromCard)
            {
                CardSource = toCard;
            }
        }

        public bool IsSameAs(UsePowerCriteria other)
        {
            // CardSource counts toward sameness even though matching ignores it; the lists are
            // compared through AreSame, and other must be non-null.
            return
                (CardSource == other.CardSource) &&
                (IsNotSpecificCard == other.IsNotSpecificCard) &&
                (IsSpecificCard == other.IsSpecificCard) &&
                IsOneOfTheseCards.AreSame(other.IsOneOfTheseCards) &&
                (HeroUsingPower == other.HeroUsingPower);
        }
    }
}
