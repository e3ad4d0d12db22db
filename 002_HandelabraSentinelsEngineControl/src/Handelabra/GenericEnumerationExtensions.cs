using System;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra
{
    public static class GenericEnumerationExtensions
    {
        /// <summary>
        /// Joins the items as "A, B and C": with useSerialComma "A, B, and C", without useWordAnd
        /// "A, B, C". The separator (default ", ") and the word for "and" can be replaced. A null
        /// list gives an empty string.
        /// </summary>
        public static string ToCommaList<T>(this IEnumerable<T> list, bool useSerialComma = false, bool useWordAnd = true, string separator = null, string andWord = null)
        {
            separator = separator ?? ", ";
            if (list == null)
            {
                return "";
            }
            List<string> items = list.Select(item => "" + item).ToList();
            if (!useWordAnd || items.Count < 2)
            {
                return string.Join(separator, items);
            }
            string beforeAnd = useSerialComma && items.Count > 2 ? separator : " ";
            return string.Join(separator, items.Take(items.Count - 1)) + beforeAnd + (andWord ?? "and") + " " + items[items.Count - 1];
        }

        /// <summary>
        /// The position of the first item equal to the given one, or null when there is none.
        /// </summary>
        public static int? IndexOf<T>(this IEnumerable<T> list, T item)
        {
            int index = 0;
            foreach (T element in list)
            {
                if (EqualityComparer<T>.Default.Equals(element, item))
                {
                    return index;
                }
                index++;
            }
            return null;
        }

        /// <summary>
        /// Runs the action on a copy of the items, so the action may move them out of the source.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> list, Action<T> action)
        {
            foreach (T item in list.ToList())
            {
                action(item);
            }
        }

        /// <summary>
        /// Up to count distinct items in an order drawn from the given generator.
        /// </summary>
        public static IEnumerable<T> TakeRandom<T>(this IEnumerable<T> list, int count, Random randomNumberGenerator)
        {
            return list.ToList().Shuffle(randomNumberGenerator).Take(count).ToList();
        }

        public static IEnumerable<T> ToEnumerable<T>(this T item)
        {
            return new T[] { item };
        }

        /// <summary>
        /// True when both hold the same items in any order, or both are null.
        /// </summary>
        public static bool AreSame<T>(this IEnumerable<T> list, IEnumerable<T> other)
        {
            if (list == null || other == null)
            {
                return list == null && other == null;
            }
            return list.Count() == other.Count() && list.All(item => other.Contains(item));
        }

        public static bool ContainsAll<T>(this IEnumerable<T> list, IEnumerable<T> items)
        {
            return items.All(item => list.Contains(item));
        }

        /// <summary>
        /// Every value of the enum T.
        /// </summary>
        public static IEnumerable<T> GetEnumerable<T>()
        {
            return Enum.GetValues(typeof(T)).Cast<T>();
        }
    }
}
