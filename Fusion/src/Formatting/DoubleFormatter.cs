/*
 * Formats and parses double values with an optional format string and provider, and stores named
 * instances under "DoubleFormatter.<name>.<property>" keys. Parsing uses the configured
 * NumberStyle and falls back across cultures through Formatter.TryParseDouble.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Fusion.Formatting
{
    public sealed class DoubleFormatter : NumberFormatter<double>
    {
        public static readonly string NamePrefix = "DoubleFormatter.";
        public static readonly DoubleFormatter Default = new DoubleFormatter();

        /// <summary>
        /// By default the formatter accepts a decimal point, exponents, a sign and group
        /// separators, so "1,234.5" parses as 1234.5 under the invariant culture.
        /// </summary>
        public DoubleFormatter()
            : this(NumberStyles.Float | NumberStyles.AllowThousands, null, null)
        {
        }

        public DoubleFormatter(NumberStyles numberStyle, string formatString, IFormatProvider formatProvider)
            : base(numberStyle, formatString, formatProvider)
        {
        }

        /// <summary>
        /// One formatter is built for each distinct name under NamePrefix. A missing number style
        /// falls back to Default's, while a missing format string or provider stays null.
        /// </summary>
        public static IDictionary<string, DoubleFormatter> ReadSettings(IDictionary<string, string> settings)
        {
            if (settings == null)
                throw new ArgumentNullException(nameof(settings));

            return Formatter.ReadFormatterNames(NamePrefix, settings)
                .Select(name => new { name = name, prefixedName = NamePrefix + name })
                .Select(a => new
                {
                    name = a.name,
                    formatter = new DoubleFormatter(
                        ReadNumberStyle(a.prefixedName, settings, Default.NumberStyle),
                        ReadFormatString(a.prefixedName, settings),
                        ReadFormatProvider(a.prefixedName, settings))
                })
                .ToDictionary(e => e.name, e => e.formatter);
        }

        public static void WriteSettings(IDictionary<string, DoubleFormatter> formatters, IDictionary<string, string> settings)
        {
            if (formatters == null)
                throw new ArgumentNullException(nameof(formatters));
            if (settings == null)
                throw new ArgumentNullException(nameof(settings));

            // Each name's keys go under NamePrefix plus that name. A null format string and a
            // provider that is not a CultureInfo write nothing, which leaves them null when read
            // back.
            formatters.ForEach((name, formatter) =>
            {
                var prefixedName = NamePrefix + name;
                formatter.WriteFormatString(prefixedName, settings);
                formatter.WriteFormatProvider(prefixedName, settings);
                formatter.WriteNumberStyle(prefixedName, settings, Default.NumberStyle);
            });
        }

        public override string ToString(double value)
        {
            // With a null format string and provider, this gives the general format in the current
            // culture.
            return value.ToString(FormatString, FormatProvider);
        }

        public override bool TryParse(string text, out double value)
        {
            if (text == null)
                throw new ArgumentNullException(nameof(text));

            // Unlike Int32Formatter, text that FormatProvider rejects is retried with the current
            // culture and then the invariant culture.
            return TryParseDouble(text, NumberStyle, out value);
        }
    }
}
