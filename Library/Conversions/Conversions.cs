/*
 * Two small string helpers: the text of any object with null giving "", and an equality test that
 * ignores case.
 */
using System;

namespace Conversions
{
    public static class CastToString
    {
        /// <summary>Text of a resource object; null gives "".</summary>
        public static string FromObject(object value)
        {
            return value == null ? string.Empty : value.ToString();
        }
    }

    public static class StringIsEqual
    {
        public static bool IsEqual(string a, string b)
        {
            // Ordinal comparison ignoring case uses no culture rules; two nulls are equal, and
            // null against a non-null string is not.
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }
    }
}
