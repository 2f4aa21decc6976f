// Stand-in for Pocket Outlook's restriction language: conditions "[Property] op value", op one of
// = <> < <= > >=, joined by AND and OR (AND binding tighter). A value is a number, True/False or a
// quoted text; a date is read in the current culture, as the phone reads it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Microsoft.WindowsMobile.PocketOutlook
{
    internal static class Restriction
    {
        private static readonly Regex condition = new Regex("^\\s*\\[(\\w+)\\]\\s*(<>|<=|>=|=|<|>)\\s*(\"[^\"]*\"|\\S+)\\s*$");

        /// <summary>
        /// The items that meet the restriction, in their order.
        /// </summary>
        public static C Filter<C, T>(C items, string restriction) where C : List<T>, new()
        {
            C met = new C();
            foreach (T item in items)
                if (Matches(item, restriction))
                    met.Add(item);
            return met;
        }

        public static bool Matches(object item, string restriction)
        {
            foreach (string any in Regex.Split(restriction, "\\s+OR\\s+", RegexOptions.IgnoreCase))
            {
                bool all = true;
                foreach (string one in Regex.Split(any, "\\s+AND\\s+", RegexOptions.IgnoreCase))
                    all = all && Test(item, one);
                if (all) return true;
            }
            return false;
        }

        private static bool Test(object item, string text)
        {
            Match m = condition.Match(text);
            if (!m.Success) throw new ArgumentException("Bad restriction: " + text);
            PropertyInfo property = item.GetType().GetProperty(m.Groups[1].Value);
            if (property == null) throw new ArgumentException("Unknown property: " + m.Groups[1].Value);
            string literal = m.Groups[3].Value.Trim('"');
            IComparable value = (IComparable)property.GetValue(item, null);
            object other;
            if (property.PropertyType == typeof(DateTime))
                other = DateTime.Parse(literal, CultureInfo.CurrentCulture);
            else if (property.PropertyType == typeof(string))
                other = literal;
            else
                other = Convert.ChangeType(literal, property.PropertyType, CultureInfo.InvariantCulture);
            int c = value == null ? -1 : value.CompareTo(other);
            switch (m.Groups[2].Value)
            {
                case "=": return c == 0;
                case "<>": return c != 0;
                case "<": return c < 0;
                case "<=": return c <= 0;
                case ">": return c > 0;
                default: return c >= 0;
            }
        }
    }
}
