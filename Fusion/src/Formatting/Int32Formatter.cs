/*
 * Formats and parses int values with an optional format string and provider, and stores named
 * instances under "Int32Formatter.<name>.<property>" keys. Parsing uses only the configured
 * provider, or the current culture when it is null, and never falls back to other cultures.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Fusion.Formatting
{
    public sealed class Int32Formatter : NumberFormatter<int>
    {
        public static readonly string NamePrefix = "Int32Formatter.";
        public static readonly Int32Formatter Default = new Int32Formatter();

        /// <summary>
        /// NumberStyles.Integer accepts a sign and surrounding white space but no group separators
        /// or decimal point, so "1,000" and "1.0" fail to parse by default.
        /// </summary>
        public Int32Formatter()
            : this(NumberStyles.Integer, null, null)
        {
        }

        public Int32Formatter(NumberStyles numberStyle, string formatString, IFormatProvider formatProvider)
            : base(numberStyle, formatString, formatProvider)
        {
        }

        /// <summary>
        /// One formatter is built per distinct name. A missing number style falls back to
        /// Default's, and a missing format string or provider stays null.
        /// </summary>
        public static IDictionary<string, Int32Formatter> ReadSettings(IDictionary<string, string> settings)
        {
            if (settings == null)
                throw new ArgumentNullException(nameof(settings));

            return Formatter.ReadFormatterNames(NamePrefix, settings)
                .Select(name => new { name = name, prefixedName = NamePrefix + name })
                .Select(a => new
                {
                    name = a.name,
                    formatter = new Int32Formatter(
                        ReadNumberStyle(a.prefixedName, settings, Default.NumberStyle),
                        ReadFormatString(a.prefixedName, settings),
                        ReadFormatProvider(a.prefixedName, settings))
                })
                .ToDictionary(e => e.name, e => e.formatter);
        }

        public static void WriteSettings(IDictionary<string, Int32Formatter> formatters, IDictionary<string, string> settings)
        {
            if (formatters == null)
                throw new ArgumentNullException(nameof(formatters));
            if (settings == null)
                throw new ArgumentNullException(nameof(settings));

            // Each name's keys are written under NamePrefix plus that name, which matches the
            // layout ReadSettings expects.
            formatters.ForEach((name, formatter) =>
            {
                var prefixedName = NamePrefix + name;
                formatter.WriteFormatString(prefixedName, settings);
                formatter.WriteFormatProvider(prefixedName, settings);
                formatter.WriteNumberStyle(prefixedName, settings, Default.NumberStyle);
            });
        }

        public override string ToString(int value)
        {
            // With a null format string and provider this gives the general format in the current
            // culture; for example, -42 becomes "-42".
            return value.ToString(FormatString, FormatProvider);
        }

        public override bool TryParse(string text, out int value)
        {
            if (text == null)
                throw new ArgumentNullException(nameof(text));

            // Values outside int's range, such as "3000000000", make this return false with value
            // 0.
            return int.TryParse(text, NumberStyle, FormatProvider, out value);
        }
    }
}
