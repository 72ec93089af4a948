using System;
using System.Linq;

namespace Obsalin
{
    public static class StringHelper
    {
        public static string GetBetween(string text, string start, string end)
        {
            int from = text?.IndexOf(start) ?? -1;
            int to = from < 0 ? -1 : text.IndexOf(end, from + start.Length);
            return to < 0 ? "" : text.Substring(from + start.Length, to - from - start.Length);
        }

        /// <summary>
        /// Keeps the digits, drops the initial filter from their start and fills the {0} of the format.
        /// </summary>
        public static string FormatPhone(string phone, string format, string filterInitial)
        {
            string digits = new string(phone.Where(char.IsDigit).ToArray());
            if (!string.IsNullOrEmpty(filterInitial) && digits.StartsWith(filterInitial))
                digits = digits.Substring(filterInitial.Length);
            return string.IsNullOrEmpty(format) ? digits : string.Format(format, digits);
        }

        public static string ReplaceByEmpty(this string text, params string[] values)
        {
            return values.Aggregate(text, (result, value) => result?.Replace(value, ""));
        }

        public static string[] Split(this string text, string separator, StringSplitOptions options)
        {
            return text.Split(new[] { separator }, options);
        }
    }
}
