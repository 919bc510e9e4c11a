using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace CalsaTo.Integrations.Common
{
    public static class DescriptionExtensions
    {
        /// <summary>
        /// The text of the value's [Description], or its name when it has none.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var attribute = field?.GetCustomAttributes(typeof(DescriptionAttribute), false).OfType<DescriptionAttribute>().FirstOrDefault();
            return attribute?.Description ?? value.ToString();
        }

        /// <summary>
        /// Capitalises the first letter of each word and lowers the rest, e.g. "IN PROGRESS" gives
        /// "In Progress".
        /// </summary>
        public static string ToTitleCase(this string text)
        {
            return text == null ? null : CultureInfo.CurrentCulture.TextInfo.ToTitleCase(text.ToLower());
        }
    }
}
