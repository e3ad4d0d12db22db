using System;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra
{
    public static class GenericListExtensions
    {
        /// <summary>
        /// The items' own strings joined by the separator.
        /// </summary>
        public static string ToRecursiveString<T>(this IEnumerable<T> list, string separator = ", ")
        {
            return string.Join(separator, list);
        }

        public static IEnumerable<TTo> CastEnumerable<TFrom, TTo>(this IEnumerable<TFrom> list)
        {
            return list.Cast<TTo>().ToList();
        }

        public static bool IsSubsetOf<T>(this IEnumerable<T> list, IEnumerable<T> other)
        {
            return list.All(item => other.Contains(item));
        }

        /// <summary>
        /// Puts newItem in the place of every occurrence of oldItem.
        /// </summary>
        public static void Replace<T>(this List<T> list, T oldItem, T newItem)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (EqualityComparer<T>.Default.Equals(list[i], oldItem))
                {
                    list[i] = newItem;
                }
            }
        }

        /// <summary>
        /// Shuffles the list in place with the given generator and returns it.
        /// </summary>
        public static List<T> Shuffle<T>(this List<T> list, Random randomNumberGenerator)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = randomNumberGenerator.Next(i + 1);
                T item = list[i];
                list[i] = list[j];
                list[j] = item;
            }
            return list;
        }
    }
}
