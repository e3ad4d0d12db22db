/*
 * Describes a set of optional conditions on cards and turns them into predicates, equality checks
 * and English phrases. Each nullable property is a condition that applies only when set.
 * GetExpression combines all set conditions with AND into a Func over Card, while
 * GetExpressionTurnTaker reuses the hero, villain and environment flags to test turn takers.
 * ToString builds a noun phrase from the same properties, and the From/By/To helpers wrap it for
 * sentences. ReplaceReferences keeps card-valued conditions pointing at the right card when one
 * card stands in for another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra;
using System.Reflection;

namespace Handelabra.Sentinels.Engine.Model
{
    [Serializable, Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class CardCriteria : ICriteria<Card>
    {
        #region Constructors
        /// <summary>
        /// MustBeCard starts true, so a fresh criteria matches no turn taker once any card
        /// condition is set; see GetExpressionTurnTaker.
        /// </summary>
        public CardCriteria()
        {
            MustBeCard = true;
        }
        #endregion

        #region Properties
        /// <summary>
        /// True when at least one of the listed conditions is non-null. MustBeCard, OutputString
        /// and IsNotSpecificCard are not counted, so setting only those leaves this false.
        /// </summary>
        public bool HasCriteria
        {
            get
            {
                if (IsCharacter != null
                    || IsEnvironment != null
                    || IsHero != null
                    || IsHeroCharacterCard != null
                    || IsTarget != null
                    || IsOneOfTheseCards != null
                    || IsSpecificCard != null
                    || IsVillain != null
                    || HasAnyOfTheseKeywords != null
                    || OwnedBy != null
                    || IsInPlayAndNotUnderCard != null
                    || IsAtLocation != null
                    || NativeDeck != null
                    )
                {
                    return true;
                }

                // There are no criteria specified                                  
                return false;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Compares condition by condition and needs other to be non-null. Nullable flags go
        /// through IsSame and card and location references through ==. Keyword lists match when
        /// they are the same reference or hold equal strings in the same order, so [a, b] and [b,
        /// a] differ.
        /// </summary>
        public bool IsSameAs(CardCriteria other)
        {
            bool isSame = IsSame(IsCharacter, other.IsCharacter);
            isSame = isSame
                && IsSame(IsEnvironment, other.IsEnvironment)
                && IsSame(IsHero, other.IsHero)
                && IsSame(IsHeroCharacterCard, other.IsHeroCharacterCard)
                && IsSame(IsTarget, other.IsTarget)
                && IsOneOfTheseCards.AreSame(other.IsOneOfTheseCards)
                && MustBeCard == other.MustBeCard
                && IsSpecificCard == other.IsSpecificCard
                && NativeDeck == other.NativeDeck
                && IsSame(IsVillain, other.IsVillain)
                && (HasAnyOfTheseKeywords == other.HasAnyOfTheseKeywords || (HasAnyOfTheseKeywords != null && other.HasAnyOfTheseKeywords != null && HasAnyOfTheseKeywords.SequenceEqual(other.HasAnyOfTheseKeywords)))
                && OwnedBy == other.OwnedBy
                && IsAtLocation == other.IsAtLocation
                && IsNotSpecificCard == other.IsNotSpecificCard;
            
                

            return isSame;
        }

        /// <summary>
        /// Null matches only null, and two set values match when equal: (true, null) gives false
        /// and (null, null) gives true.
        /// </summary>
        private bool IsSame(bool? one, bool? two)
        {
            if (one != null)
            {
                if (two != null)
                {
                    return one == two;
                }

                return false;
            }
            else
            {
                if (two != null)
                {
                    return false;
                }

                return true;
            }
        }
        #endregion

        #region Criteria Properties
        [Obfuscation(Exclude = true)]
        public bool? IsCharacter														{ get; set; }
        [Obfuscation(Exclude = true)]
        public bool? IsEnvironment														{ get; set; }
        [Obfuscation(Exclude = true)]
        public bool? IsHero																{ get; set; }
        [Obfuscation(Exclude = true)]
        public bool? IsHeroCharacterCard                                                { get; set; }
        [Obfuscation(Exclude = true)]
        public bool? IsTarget															{ get; set; }
        [Obfuscation(Exclude = true)]
        public List<Card> IsOneOfTheseCards       									    { get; set; }
        [Obfuscation(Exclude = true)]
        public Card IsSpecificCard														{ get; set; }
        [Obfuscation(Exclude = true)]
        public Card IsNotSpecificCard                                                   { get; set; }
        [Obfuscation(Exclude = true)]
        public bool? IsVillain															{ get; set; }
        [Obfuscation(Exclude = true)]
        public List<string> HasAnyOfTheseKeywords										{ get; set; }
        [Obfuscation(Exclude = true)]
        public TurnTaker OwnedBy														{ get; set; }
        [Obfuscation(Exclude = true)]
        public bool? IsInPlayAndNotUnderCard                                            { get; set; }
        [Obfuscation(Exclude = true)]
        public Location IsAtLocation                                                    { get; set; }
        
        /// <summary>
        /// Set false to enable non-card, non-targetable criteria.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public bool MustBeCard																{ get; set; }

        /// <summary>
        /// Set this to a string if you want to override the criteria with Card Controller specific text.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public string OutputString														{ get; set; }

        /// <summary>
        /// GetExpression compares this with the card's NativeDeck, and CannotPlayCardsStatusEffect
        /// reads it to name who is blocked.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public Location NativeDeck														{ get; set; }

        #endregion

        #region ICriteria Methods
        /// <summary>
        /// Tests a turn taker against only the hero, villain and environment flags. When MustBeCard
        /// is true and any card condition is set, every turn taker fails, so turn-taker matching
        /// needs MustBeCard false or an empty criteria. Example: with MustBeCard false and IsHero
        /// true, hero turn takers pass and all others fail.
        /// </summary>
        public Func<TurnTaker, bool> GetExpressionTurnTaker()
        {
            return (TurnTaker tt) =>
            {

                if (MustBeCard && HasCriteria) { return false; }

                bool value = true;
                
                if (IsHero != null)
                {
                    // The turn taker must match the value of IsHero. Each later check
                    // runs only while the result is still true.
                    value = value & tt.IsHero == IsHero.Value;
                }
                if (value)
                {
                    if (IsVillain != null)
                    {
                        value = value & tt.IsVillain == IsVillain.Value;
                    }
                }
                if (value)
                {
                    if (IsEnvironment != null)
                    {
                        value = value & tt.IsEnvironment == IsEnvironment.Value;
                    }
                }
                
                return value;
            };
        }

        /// <summary>
        /// Builds a predicate that ANDs every set condition and skips unset ones, so an empty
        /// criteria accepts every non-null card, and a null card is always rejected.
        /// </summary>
        public Func<Card, bool> GetExpression()
        {
            return (Card card) =>
           {
               if (card == null)
               {
                   return false;
               }
               bool value = true;

               if (IsHero != null)
               {
                   value = value & card.IsHero == IsHero;
               }
               if (IsHeroCharacterCard != null)
               {
                   value = value & card.IsHeroCharacterCard == IsHeroCharacterCard;
               }
               if (IsVillain != null)
               {
                   value = value & card.IsVillain == IsVillain;
               }
               if (IsEnvironment != null)
               {
                   value = value & card.IsEnvironment == IsEnvironment;
               }
               if (IsCharacter != null)
               {
                   value = value & card.IsCharacter == IsCharacter;
               }
               if (IsSpecificCard != null)
               {
                   // A card counts as the specific card if it is that instance or shares its
                   // non-null SharedIdentifier.
                   value = value && (card == IsSpecificCard || (IsSpecificCard.SharedIdentifier != null && card.SharedIdentifier == IsSpecificCard.SharedIdentifier));
               }
               if (IsNotSpecificCard != null)
               {
                   value = value && (card != IsNotSpecificCard || (IsNotSpecificCard.SharedIdentifier != null && card.SharedIdentifier != IsNotSpecificCard.SharedIdentifier));
               }
               if (IsOneOfTheseCards != null)
               {
                   value = value && IsOneOfTheseCards.Any((c) => card == c || (c.SharedIdentifier != null && card.SharedIdentifier == c.SharedIdentifier));
               }
               if (IsTarget != null)
               {
                   value = value && card.IsTarget == IsTarget;
               }
               if (HasAnyOfTheseKeywords != null)
               {
                   // Passes when the card has game text and its definition lists at least one of
                   // the keywords, so an empty keyword list fails every card.
                   value = value && HasAnyOfTheseKeywords.Any((s) => card.HasGameText && card.Definition.Keywords.Contains(s));
               }
               if (OwnedBy != null)
               {
                   value = value && card.Owner == OwnedBy;
               }
               if (IsInPlayAndNotUnderCard != null)
               {
                   value = value && card.IsInPlayAndHasGameText;
               }
               if (IsAtLocation != null)
               {
                   value = value && card.Location == IsAtLocation;
               }
               if (NativeDeck != null)
               {
                   value = value && card.NativeDeck == NativeDeck;
               }

               return value;
           };

        }

        /// <summary>
        /// Builds a noun phrase from the first rule that applies: OutputString, then a specific
        /// card's title, then the listed titles joined by " or ", then the keywords followed by "
        /// cards". Otherwise it joins a type word with "targets", "cards" or nothing. Example: only
        /// IsHero false with MustBeCard true gives "non-hero" + " " + "cards", that is "non-hero
        /// cards". With nothing set it gives " cards".
        /// </summary>
        public override string ToString()
        {
            if (OutputString != null)
            {
                return OutputString;
            }

            if (IsSpecificCard != null)
            {
                return IsSpecificCard.Title;
            }
            if (IsOneOfTheseCards != null)
            {
                return IsOneOfTheseCards.Select((Card c) => c.Title).ToRecursiveString(" or ");
            }
            if (HasAnyOfTheseKeywords != null)
            {
                // Keyword phrases add " in play" when IsInPlayAndNotUnderCard is set.
                string postfix = IsInPlayAndNotUnderCard != null ? " in play" : "";
                return HasAnyOfTheseKeywords.ToCommaList() + " cards" + postfix;
            }

            // type defaults to a single space so the prefix and the noun stay apart when
            // IsCharacter is unset, as in "villain cards".
            string type = " ";
            string card_target = "";
            if (IsTarget != null)
            {
                card_target = "targets";
            }
            else
            {
                if (MustBeCard)
                {
                    card_target = "cards";
                }
                else
                {
                    card_target = "";
                }
            }

            if (IsCharacter != null)
            {
                type = IsCharacter.Value ? "character " : "non-character ";
            }

            if (IsHero != null)
            {
                if (IsHero == false)
                {
                    return "non-hero" + type + card_target;
                }
                return "hero" + type + card_target;
            }
            // The hero-character phrases ignore type and carry their own spacing.
            if (IsHeroCharacterCard != null)
            {
                if (IsHeroCharacterCard == false)
                {
                    return "non-hero character " + card_target;
                }
                return "hero character " + card_target;
            }

            if (IsVillain != null)
            {
                if (IsVillain == false)
                {
                    return "non-villain" + type + card_target;
                }
                return "villain" + type + card_target;
            }
            if (IsEnvironment != null)
            {
                if (IsEnvironment == false)
                {
                    return "non-environment" + type + card_target;
                }
                return "environment" + type + card_target;
            }
            // The possessive follows the owner name's last letter: a name ending in "s" takes a
            // bare apostrophe, and any other name takes "'s".
            if (IsAtLocation != null)
            {
                string postfix = IsAtLocation.OwnerName.Last() == 's' ? "'" : "'s";
                return card_target + " in " + IsAtLocation.OwnerName + postfix + " " + IsAtLocation.GetFriendlyName();
            }

            return type + card_target;
         
        }

        /// <summary>
        /// A criteria naming one exact card, whether to include it or exclude it, counts as
        /// singular for grammar, and IsAreString uses this to choose "is" or "are".
        /// </summary>
        public bool IsSingular()
        {
            return IsSpecificCard != null || IsNotSpecificCard != null;
        }

        /// <summary>
        /// Returns the phrase wrapped as " from ... " with spaces on both sides, or an empty string
        /// when ToString gives "" or the unconstrained " cards". This keeps a bare "from" out of
        /// the caller's sentence.
        /// </summary>
        public string FromWhoString()
        {
            String crit = ToString();
            if (crit == " cards" || crit == "")
            {
                return "";
            }

            return " from " + crit + " ";
        }
        /// <summary>
        /// Follows the same pattern as FromWhoString, using " by ".
        /// </summary>
        public string ByWhoString()
        {
            String crit = ToString();
            if (crit == " cards" || crit == "")
            {
                return "";
            }

            return " by " + ToString() + " ";
        }
        /// <summary>
        /// Follows the same pattern using " to "; MakeDamageIrreducibleStatusEffect uses it for the
        /// damage target.
        /// </summary>
        public string ToWhoString()
        {
            String crit = ToString();
            if (crit == " cards" || crit == "")
            {
                return "";
            }

            return " to " + crit + " ";
        }
        public string IsAreString()
        {
            if (IsSingular())
            {
                return "is";
            }

            return "are";
        }

        /// <summary>
        /// Points card-valued conditions at toCard wherever they named fromCard: the specific and
        /// excluded cards directly, and the list through its Replace extension. OwnedBy, locations
        /// and the other properties are left unchanged.
        /// </summary>
        public void ReplaceReferences(Card fromCard, Card toCard)
        {
            if (IsOneOfTheseCards != null)
            {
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
        }

        #endregion
    }
}
