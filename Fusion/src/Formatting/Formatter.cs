/*
 * Forms the shared base for formatters. It holds a format string and a provider, both fixed at
 * construction. Static helpers read formatter names and values from a string dictionary, and
 * instance helpers write them back. Formatter<T> adds typed ToString and TryParse methods, with
 * object-based wrappers over them for callers working through IFormatter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Fusion.Formatting
{
    public abstract class Formatter
    {
        public Formatter(string formatString, IFormatProvider formatProvider)
        {
            FormatString = formatString;
            FormatProvider = formatProvider;
        }

        public string FormatString { get; private set; }
        public IFormatProvider FormatProvider { get; private set; }

        /// <summary>
        /// A missing key and text that Enum.TryParse rejects both yield defaultValue.
        /// </summary>
        protected static TEnum ReadEnum<TEnum>(string key, IDictionary<string, string> settings, TEnum defaultValue)
            where TEnum : struct
        {
            var text = default(string);
            var value = default(TEnum);
            if (!settings.TryGetValue(key, out text)
                || !Enum.TryParse<TEnum>(text, out value))
            {
                value = defaultValue;
            }
            return value;
        }

        /// <summary>
        /// The name is the text between the prefix and the last dot of a key.
        /// "Int32Formatter.Total.FormatString" gives "Total", and "Int32Formatter.A.B.FormatString"
        /// gives "A.B". Keys with no dot after the prefix are skipped. Distinct collapses the
        /// several property keys of one formatter into a single name.
        /// </summary>
        protected static IEnumerable<string> ReadFormatterNames(string prefix, IDictionary<string, string> settings)
        {
            return settings.Keys.Where(key => key.StartsWith(prefix))
                .Select(key => new { key = key, start = prefix.Length })
                .Select(a => new { entry = a, end = a.key.LastIndexOf('.') })
                .Where(a => a.entry.start < a.end)
                .Select(a => a.entry.key.Substring(a.entry.start, a.end - a.entry.start))
                .Distinct();
        }

        protected static string ReadFormatString(string name, IDictionary<string, string> settings)
        {
            return settings.GetValueOrDefault(name + "." + nameof(FormatString));
        }

        protected static IFormatProvider ReadFormatProvider(string name, IDictionary<string, string> settings)
        {
            var s = settings.GetValueOrDefault(name + "." + nameof(FormatProvider));
            // A stored value is used as a culture name; an absent key gives a null provider.
            return (s == null) ? (IFormatProvider)null : new CultureInfo(s);
        }

        protected void WriteFormatString(string name, IDictionary<string, string> settings)
        {
            if (FormatString != null)
                settings[name + "." + nameof(FormatString)] = FormatString;
        }

        protected void WriteFormatProvider(string name, IDictionary<string, string> settings)
        {
            // Only CultureInfo providers are written, stored under their culture name so that
            // ReadFormatProvider can rebuild them.
            if (FormatProvider is CultureInfo)
                settings[name + "." + nameof(FormatProvider)] = FormatProvider.ToString();
        }

        protected bool TryParseDouble(string text, out double value)
        {
            return TryParseDouble(text, NumberStyles.Float, out value);
        }

        protected bool TryParseDouble(string text, NumberStyles numberStyles, out double value)
        {
            // Each attempt runs only if the one before it fails, so the configured provider wins;
            // for example, "1,5" read with a German provider gives 1.5.
            return double.TryParse(text, numberStyles, FormatProvider, out value)
                || double.TryParse(text, numberStyles, CultureInfo.CurrentCulture, out value)
                || double.TryParse(text, numberStyles, CultureInfo.InvariantCulture, out value);
        }
    }

    public abstract class Formatter<T> : Formatter, IFormatter
    {
        public Formatter(string formatString, IFormatProvider formatProvider)
            : base(formatString, formatProvider)
        {
        }

        public abstract string ToString(T value);

        public string ToString(object value)
        {
            // A null becomes default(T); an object of another type throws InvalidCastException.
            return ToString(value == null ? default(T) : (T)value);
        }

        public abstract bool TryParse(string text, out T value);

        public bool TryParse(string text, out object value)
        {
            T v;
            if (TryParse(text, out v))
            {
                value = v;
                return true;
            }
            // On failure the out value is default(T), boxed for value types.
            value = default(T);
            return false;
        }
    }
}
