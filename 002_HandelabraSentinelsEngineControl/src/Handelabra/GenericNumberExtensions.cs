/*
 * Tests evenness of any convertible number by first converting it to a 64-bit integer.
 */
using System;

namespace Handelabra
{
    public static class GenericNumberExtensions
    {
        public static bool IsEven<T>(this T number) where T : IConvertible
        {
            return Convert.ToInt64(number) % 2 == 0;
        }
    }
}
