using System;

namespace CalsaTo.Integrations.Common.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Whether value occurs in text; a null text contains nothing.
        /// </summary>
        public static bool Contains(this string text, string value, bool ignoreCase)
        {
            return text != null && text.IndexOf(value, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) >= 0;
        }
    }
}
