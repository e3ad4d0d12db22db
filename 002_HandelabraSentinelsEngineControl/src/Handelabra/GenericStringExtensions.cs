/*
 * Text helpers for building game messages: collapsing spaces, capitalizing, choosing an article,
 * picking singular or plural words and writing ordinals. The count helpers build on
 * ToString_SingularOrPlural, and ToString_NumberOfCards puts three of them together.
 */
using System.Text.RegularExpressions;

namespace Handelabra
{
    public static class GenericStringExtensions
    {
        /// <summary>
        /// Collapses each run of spaces into one.
        /// </summary>
        public static string TrimExtraSpaces(this string text)
        {
            return Regex.Replace(text, " {2,}", " ");
        }

        public static string Capitalize(this string text)
        {
            // Only the first character changes and the rest is kept as is, so "hero" becomes
            // "Hero".
            return char.ToUpper(text[0]) + text.Substring(1);
        }

        /// <summary>
        /// The text with "a" or "an" in front, by its first letter.
        /// </summary>
        public static string AorAn(this string text)
        {
            // Chosen by the first letter alone: "ongoing" gives "an ongoing", "hero" gives "a
            // hero".
            return ("aeiouAEIOU".IndexOf(text[0]) >= 0 ? "an " : "a ") + text;
        }

        public static string ToString_SingularOrPlural(this int number, string singular, string plural)
        {
            // Only exactly 1 takes the singular; 0 and negative numbers take the plural, as in "no
            // cards".
            return number == 1 ? singular : plural;
        }

        public static string ToString_IsOrAre(this int number)
        {
            return number.ToString_SingularOrPlural("is", "are");
        }

        public static string ToString_NumberOrNo(this int number)
        {
            return number == 0 ? "no" : number.ToString();
        }

        public static string ToString_CardOrCards(this int number)
        {
            return number.ToString_SingularOrPlural("card", "cards");
        }

        public static string ToString_TargetOrTargets(this int number)
        {
            return number.ToString_SingularOrPlural("target", "targets");
        }

        /// <summary>
        /// For example "are 3 ongoing cards", "is 1 card" or "are no cards".
        /// </summary>
        public static string ToString_NumberOfCards(this int number, string description = null, bool useCardsSuffix = true)
        {
            // With no description and useCardsSuffix false, 1 gives just "is 1".
            return number.ToString_IsOrAre() + " " + number.ToString_NumberOrNo() + (description != null ? " " + description : "") + (useCardsSuffix ? " " + number.ToString_CardOrCards() : "");
        }

        /// <summary>
        /// 1st, 2nd, 3rd, 4th, ... 11th, 12th, 13th, ... 21st.
        /// </summary>
        public static string ToOrdinalString(this int number)
        {
            int lastTwoDigits = number % 100;
            string suffix = "th";
            // Last two digits of 11 to 13 keep "th", so 112 gives "112th" while 102 gives "102nd".
            if (lastTwoDigits < 11 || lastTwoDigits > 13)
            {
                switch (number % 10)
                {
                    case 1: suffix = "st"; break;
                    case 2: suffix = "nd"; break;
                    case 3: suffix = "rd"; break;
                }
            }
            return number + suffix;
        }
    }
}
