/*
 * Formats and parses DateTime values with an optional format string, provider and DateTimeStyles,
 * and loads and stores named instances in a string settings map under keys built from NamePrefix
 * and the name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Fusion.Formatting {
    public sealed class DateTimeFormatter : Formatter<DateTime> {
        public static readonly string NamePrefix = "DateTimeFormatter.";
        public static readonly DateTimeFormatter Default = new DateTimeFormatter();

        public DateTimeFormatter() : this(DateTimeStyles.None, null, null) {}
        public DateTimeFormatter(DateTimeStyles dateTimeStyle, string formatString, IFormatProvider formatProvider) : base(formatString, formatProvider)  {
            DateTimeStyle = dateTimeStyle;
        }

        public DateTimeStyles DateTimeStyle { get; private set; }

        public static IDictionary<string, DateTimeFormatter> ReadSettings(IDictionary<string, string> settings) {

            if (settings == null) throw new ArgumentNullException("settings");

            // For a name such as "log", the style is read from
            // "DateTimeFormatter.log.DateTimeStyle", falling back to Default's style, which is
            // DateTimeStyles.None.
            return ReadFormatterNames(NamePrefix, settings)
                .Select(name => new { name, prefixedName = NamePrefix + name })
                .Select(a => new {
                    a.name,
                    formatter = new DateTimeFormatter(
                        ReadDateTimeStyle(a.prefixedName, settings, Default.DateTimeStyle),
                        ReadFormatString(a.prefixedName, settings),
                        ReadFormatProvider(a.prefixedName, settings)
                    )})
                .ToDictionary(e => e.name, e => e.formatter);
        }

        public static void WriteSettings(IDictionary<string, DateTimeFormatter> formatters, IDictionary<string, string> settings) {

            if (formatters == null) throw new ArgumentNullException("formatters");
            if (settings == null) throw new ArgumentNullException("settings");

            formatters.ForEach((name, formatter) => {
                var prefixedName = NamePrefix + name;
                formatter.WriteFormatString(prefixedName, settings);
                formatter.WriteFormatProvider(prefixedName, settings);
                formatter.WriteDateTimeStyle(prefixedName, settings);

            });
        }

        /// <summary>
        /// A null FormatString falls back to the general format and a null FormatProvider to the
        /// current culture, as DateTime.ToString does.
        /// </summary>
        public override string ToString(DateTime value) {
            return value.ToString(FormatString, FormatProvider);
        }

        public override bool TryParse(string text, out DateTime value) {
            if (text == null) throw new ArgumentNullException("text");

            // Without a format string, any form the provider's culture accepts is parsed; with
            // one, the text must match that format exactly.
            return FormatString == null ? 
                DateTime.TryParse(text, FormatProvider, DateTimeStyle, out value) :
                DateTime.TryParseExact(text, FormatString, FormatProvider, DateTimeStyle, out value);
        }

        private static DateTimeStyles ReadDateTimeStyle(string name, IDictionary<string, string> settings, DateTimeStyles defaultValue) {
            return ReadEnum(name + ".DateTimeStyle", settings, defaultValue);
        }

        private void WriteDateTimeStyle(string name, IDictionary<string, string> settings) {
            // Only a style that differs from Default's is written, so a formatter with the default
            // style adds no style key and ReadSettings falls back to that same value.
            if (DateTimeStyle != Default.DateTimeStyle) settings[name + ".DateTimeStyle"] = DateTimeStyle.ToString();
        }
    }

}
