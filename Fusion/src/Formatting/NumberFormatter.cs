/*
 * Extends the generic formatter with a NumberStyles value, plus helpers that read and write it
 * under a '.NumberStyle' key suffix.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Fusion.Formatting
{
	public abstract class NumberFormatter<TNumber> : Formatter<TNumber>
	{
		public NumberFormatter(NumberStyles numberStyle, string formatString, IFormatProvider formatProvider) : base(formatString, formatProvider)
		{
			NumberStyle = numberStyle;
		}
		public NumberStyles NumberStyle
		{
			get;
			private set;
		}

		protected static NumberStyles ReadNumberStyle(string name, IDictionary<string, string> settings, NumberStyles defaultValue)
		{
			return ReadEnum(name + ".NumberStyle", settings, defaultValue);
		}
		protected void WriteNumberStyle(string name, IDictionary<string, string> settings, NumberStyles defaultValue)
		{
			// No key is written when the style equals the default, which keeps the settings
			// sparse, so readers must pass the same default.
			if (NumberStyle != defaultValue)
				settings[name + ".NumberStyle"] = NumberStyle.ToString();
		}
	}
}
