/*
 * Wraps a card filter together with text that describes the cards it matches. GetDescription
 * builds phrases such as "hero cards" or "card hero" from that text. It picks the singular or
 * plural word by count, and the suffix or prefix by the stored flags and per-call overrides. The
 * description is kept as a function, so dynamic text is evaluated each time it is read.
 * Constructors accept fixed or dynamic text, a single exact card, or an existing criteria narrowed
 * by an extra filter.
 */
using System;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class LinqCardCriteria
    {
        public Func<Card, bool> Criteria;

        private Func<string> _description;
        public Func<string> Description
        {
            get
            {
                return _description;
            }
        }

        public bool UseCardsSuffix;
        public bool UseCardsPrefix;
        public string SingularCardWord = "card";
        public string PluralCardsWord = "cards";

        public bool DescriptionProvided;

        public LinqCardCriteria(Func<Card, bool> criteria, string description, bool useCardsSuffix = true, bool useCardsPrefix = false, string singular = null, string plural = null)
        {
            Criteria = criteria;
            
            // An empty string is not counted as provided but is still stored. The parameterless
            // constructor passes "", so GetDescription() returns a space followed by the plural
            // word.
            if (description != null && description != "")
            {
                DescriptionProvided = true;
            }
            _description = () => description;

            this.UseCardsSuffix = useCardsSuffix;
            this.UseCardsPrefix = useCardsPrefix;
            if (singular != null)
                SingularCardWord = singular;
            if (plural != null)
                PluralCardsWord = plural;
        }

        public LinqCardCriteria(Func<Card, bool> criteria, Func<string> description = null, bool useCardsSuffix = true, bool useCardsPrefix = false, string singular = null, string plural = null)
        {
            Criteria = criteria;

            if (description != null)
            {
                DescriptionProvided = true;
                _description = description;
            }
            else
            {
                // A missing dynamic description becomes a function returning null, so
                // GetDescription falls back to the plural word alone.
                _description = () => null;
            }

            this.UseCardsSuffix = useCardsSuffix;
            this.UseCardsPrefix = useCardsPrefix;
            if (singular != null)
                SingularCardWord = singular;
            if (plural != null)
                PluralCardsWord = plural;
        }

        public LinqCardCriteria() : this(c => true, "", true, false) { }

        /// <summary>
        /// Matches by reference to the given card and uses its title as the description, with
        /// neither suffix nor prefix. The card must be non-null because its Title is read here.
        /// </summary>
        public LinqCardCriteria(Card exactCard) : this(c => c == exactCard, exactCard.Title, false, false) { }

        /// <summary>
        /// The new filter requires both filters to pass, checking the original first, and reuses
        /// the original's description function. The singular word, plural word and
        /// DescriptionProvided are not copied, so they keep their defaults.
        /// </summary>
        public LinqCardCriteria(LinqCardCriteria originalCriteria, Func<Card, bool> additionalCriteria = null)
        {
            this.Criteria = c => originalCriteria.Criteria(c) && (additionalCriteria == null || additionalCriteria(c));
            this._description = originalCriteria.Description;
            this.UseCardsSuffix = originalCriteria.UseCardsSuffix;
            this.UseCardsPrefix = originalCriteria.UseCardsPrefix;
        }

        public string GetDescription(int number)
        {
            // Only exactly 1 is singular; 0, 2 or negative counts all use the plural word.
            if (number == 1)
            {
                return GetDescription(false);
            }
            else
            {
                return GetDescription(true);
            }
        }

        /// <summary>
        /// Suffix is checked before prefix, so when both flags are on the suffix wins. Per-call
        /// arguments can only turn a flag off, never on. For example, with description "hero" and
        /// suffix on, plural gives "hero cards". Passing useCardsSuffix false with prefix on gives
        /// "cards hero".
        /// </summary>
        public string GetDescription(bool plural = true, bool? useCardsSuffix = null, bool? useCardsPrefix = null)
        {
            if (_description != null && _description() != null)
            {
                if (this.UseCardsSuffix && (useCardsSuffix == null || useCardsSuffix == true))
                {
                    if (plural)
                        return _description() + " " + PluralCardsWord;
                    else
                        return _description() + " " + SingularCardWord;
                }
                if (this.UseCardsPrefix && (useCardsPrefix == null || useCardsPrefix == true))
                {
                    if (plural)
                        return PluralCardsWord + " " + _description();
                    else
                        return SingularCardWord + " " + _description();
                }
                return _description();
            }
            // With no description the plural word is returned even when singular was requested.
            return PluralCardsWord;
        }
    }
}
