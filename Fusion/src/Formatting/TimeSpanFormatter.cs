/*
 * Formats and parses TimeSpan values using an optional exact format string, a format provider and
 * TimeSpanStyles, and persists named formatters in a flat string dictionary. Each formatter name
 * maps to keys of the form 'TimeSpanFormatter.<name>.<setting>'. ReadSettings rebuilds a
 * name-to-formatter dictionary from those keys, and WriteSettings writes them back. The style is
 * omitted when it equals Default's.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Fusion.Formatting
{
	public sealed class TimeSpanFormatter : Formatter<TimeSpan>
	{
		public static readonly string NamePrefix = "TimeSpanFormatter.";

		public static readonly TimeSpanFormatter Default = new TimeSpanFormatter();

		public TimeSpanFormatter() : this(TimeSpanStyles.None, null, null)
		{
		}
		public TimeSpanFormatter(TimeSpanStyles timeSpanStyle, string formatString, IFormatProvider formatProvider) : base(formatString, formatProvider)
		{
			TimeSpanStyle = timeSpanStyle;
		}
		public TimeSpanStyles TimeSpanStyle
		{
			get;
			private set;
		}

		public static IDictionary<string, TimeSpanFormatter> ReadSettings(IDictionary<string, string> settings)
		{
			if (settings == null)
				throw new ArgumentNullException("settings");
			// Default's style is passed as the fallback for each name. For example, name 'Lap'
			// reads 'TimeSpanFormatter.Lap.TimeSpanStyle'. ToDictionary throws ArgumentException
			// if the same name comes back twice.
			return ReadFormatterNames(NamePrefix, settings).Select(name => new { name, prefixedName = NamePrefix + name }).Select(a =>
				new
				{
					a.name,
					formatter = new TimeSpanFormatter(ReadTimeSpanStyle(a.prefixedName, settings, Default.TimeSpanStyle), ReadFormatString(a.prefixedName, settings), ReadFormatProvider(a.prefixedName, settings))
				}).ToDictionary(e => e.name, e => e.formatter);
		}
		public static void WriteSettings(IDictionary<string, TimeSpanFormatter> formatters, IDictionary<string, string> settings)
		{
			if (formatters == null)
				throw new ArgumentNullException("formatters");
			if (settings == null)
				throw new ArgumentNullException("settings");
			formatters.ForEach((name, formatter) =>
			{
				var prefixedName = NamePrefix + name;
				formatter.WriteFormatString(prefixedName, settings);
				formatter.WriteFormatProvider(prefixedName, settings);
				formatter.WriteTimeSpanStyle(prefixedName, settings);
			});
		}

		public override string ToString(TimeSpan value)
		{
			// A null FormatString gives TimeSpan's constant ('c') format, for example
			// '1.02:03:04'.
			return value.ToString(FormatString, FormatProvider);
		}
		public override bool TryParse(string text, out TimeSpan value)
		{
			if (text == null)
				throw new ArgumentNullException("text");
			// Without a format string, the culture-aware TryParse runs and TimeSpanStyle has no
			// effect; with one, the text must match FormatString exactly.
			return FormatString == null
				? TimeSpan.TryParse(text, FormatProvider, out value)
				: TimeSpan.TryParseExact(text, FormatString, FormatProvider, TimeSpanStyle, out value);
		}

		private static TimeSpanStyles ReadTimeSpanStyle(string name, IDictionary<string, string> settings, TimeSpanStyles defaultValue)
		{
			return ReadEnum(name + ".TimeSpanStyle", settings, defaultValue);
		}
		private void WriteTimeSpanStyle(string name, IDictionary<string, string> settings)
		{
			// The style is compared against Default's, which is the same fallback ReadSettings
			// uses, so a style of None is never written.
			if (TimeSpanStyle != Default.TimeSpanStyle)
				settings[name + ".TimeSpanStyle"] = TimeSpanStyle.ToString();
		}
	}
}
