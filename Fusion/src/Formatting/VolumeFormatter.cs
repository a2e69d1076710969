/*
 * Formats and parses Volume values. Output converts the value to FormatUnit and appends the
 * separator and that unit's symbol. Parsing first matches the special texts for zero, NaN and
 * infinities, then splits the text into a number and a unit symbol, and uses Unit when the unit
 * text matches no symbol. Named formatters are read from and written to a flat settings dictionary
 * under 'VolumeFormatter.<name>.<setting>' keys, following the same pattern as the other
 * formatters.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fusion.Formatting
{
	public sealed class VolumeFormatter : QuantityFormatter<Volume, VolumeUnit>
	{
		public static readonly string NamePrefix = "VolumeFormatter.";

		public static readonly VolumeFormatter Default = new VolumeFormatter();

		/// <summary>
		/// The parameterless formatter, which also backs Default, uses cubic millimeters for both
		/// Unit and FormatUnit.
		/// </summary>
		public VolumeFormatter() : this(VolumeUnit.CubicMillimeter)
		{
		}
		public VolumeFormatter(VolumeUnit unit) : this(unit, unit)
		{
		}
		public VolumeFormatter(VolumeUnit unit, VolumeUnit formatUnit) : this(unit, formatUnit, null, null)
		{
		}
		public VolumeFormatter(VolumeUnit unit, string formatString, IFormatProvider formatProvider) : this(unit, unit, formatString, formatProvider)
		{
		}
		public VolumeFormatter(VolumeUnit unit, VolumeUnit formatUnit, string formatString, IFormatProvider formatProvider) : base(unit, formatUnit, formatString, formatProvider)
		{
		}

		public static IDictionary<string, VolumeFormatter> ReadSettings(IDictionary<string, string> settings)
		{
			if (settings == null)
				throw new ArgumentNullException("settings");
			// Default's cubic millimeters are passed as the fallback for each name's Unit and
			// FormatUnit. WriteSettings uses the same defaults, so unchanged units produce no
			// keys.
			return ReadFormatterNames(NamePrefix, settings).Select(name => new { name, prefixedName = NamePrefix + name }).Select(a =>
				new
				{
					a.name,
					formatter = new VolumeFormatter(ReadUnit(a.prefixedName, settings, Default.Unit), ReadFormatUnit(a.prefixedName, settings, Default.FormatUnit), ReadFormatString(a.prefixedName, settings), ReadFormatProvider(a.prefixedName, settings))
				}).ToDictionary(e => e.name, e => e.formatter);
		}
		public static void WriteSettings(IDictionary<string, VolumeFormatter> formatters, IDictionary<string, string> settings)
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
				formatter.WriteUnit(prefixedName, settings, Default.Unit);
				formatter.WriteFormatUnit(prefixedName, settings, Default.FormatUnit);
			});
		}

		public override string ToString(Volume value, UnitSymbols symbols)
		{
			if (symbols == null)
				throw new ArgumentNullException("symbols");
			// The zero text is substituted only when set, and this check precedes NaN and the
			// infinities; -0.0 also counts because it compares equal to 0.
			if (value.CubicMillimeters == 0 && symbols.Zero != null)
				return symbols.Zero;
			if (Volume.IsNaN(value))
				return symbols.NaN;
			// Positive infinity writes Infinity, not PositiveInfinity.
			if (Volume.IsPositiveInfinity(value))
				return symbols.Infinity;
			if (Volume.IsNegativeInfinity(value))
				return symbols.NegativeInfinity;
			// For example, if To(CubicCentimeter) yields 2500, the text '2500' becomes '2500 cm3'
			// with the default symbols.
			string text = value.To(FormatUnit).ToString(FormatString, FormatProvider);
			// This is a reference comparison, so only the None instance itself suppresses the
			// separator and symbol.
			if (symbols == UnitSymbols.None)
				return text;
			switch (FormatUnit)
			{
				case VolumeUnit.CubicMillimeter: return text + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.CubicMillimeter;
				case VolumeUnit.CubicCentimeter: return text + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.CubicCentimeter;
				case VolumeUnit.CubicMeter: return text + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.CubicMeter;
				case VolumeUnit.CubicInch: return text + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.CubicInch;
				case VolumeUnit.CubicFoot: return text + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.CubicFoot;
				case VolumeUnit.CubicYard: return text + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.CubicYard;
				case VolumeUnit.Liter: return text + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.Liter;
				case VolumeUnit.Gallon: return text + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.Gallon;
			}
			// A FormatUnit outside the listed cases gets the cubic millimeter symbol.
			return text + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.CubicMillimeter;
		}
		public override bool TryParse(string text, UnitSymbols symbols, out Volume value)
		{
			if (text == null)
				throw new ArgumentNullException("text");
			if (symbols == null)
				throw new ArgumentNullException("symbols");
			// Special texts are matched by exact, case-sensitive comparison, and a null Zero never
			// matches because text is non-null here.
			if (text == symbols.Zero)
			{
				value = new Volume(0);
				return true;
			}
			if (text == symbols.NaN)
			{
				value = new Volume(double.NaN);
				return true;
			}
			if (text == symbols.Infinity || text == symbols.PositiveInfinity)
			{
				value = new Volume(double.PositiveInfinity);
				return true;
			}
			if (text == symbols.NegativeInfinity)
			{
				value = new Volume(double.NegativeInfinity);
				return true;
			}
			double number = 0;
			// Group 1 holds the number, which TryParseDouble parses, and group 3 holds the unit
			// text; a failed match or an unparseable number ends in false.
			var decimalFormatMatch = Regexes.DecimalFormat.Match(text);
			if (decimalFormatMatch.Success && TryParseDouble(decimalFormatMatch.Groups[1].Value, out number))
			{
				var unitText = decimalFormatMatch.Groups[3].Value;
				// Symbols are tried in this order and the first equal one wins, which matters only
				// if a table gives two units the same text.
				if (unitText == symbols.CubicMillimeter)
				{
					value = Volume.From(number, VolumeUnit.CubicMillimeter);
					return true;
				}
				if (unitText == symbols.CubicCentimeter)
				{
					value = Volume.From(number, VolumeUnit.CubicCentimeter);
					return true;
				}
				if (unitText == symbols.CubicMeter)
				{
					value = Volume.From(number, VolumeUnit.CubicMeter);
					return true;
				}
				if (unitText == symbols.CubicInch)
				{
					value = Volume.From(number, VolumeUnit.CubicInch);
					return true;
				}
				if (unitText == symbols.CubicFoot)
				{
					value = Volume.From(number, VolumeUnit.CubicFoot);
					return true;
				}
				if (unitText == symbols.CubicYard)
				{
					value = Volume.From(number, VolumeUnit.CubicYard);
					return true;
				}
				if (unitText == symbols.Liter)
				{
					value = Volume.From(number, VolumeUnit.Liter);
					return true;
				}
				if (unitText == symbols.Gallon)
				{
					value = Volume.From(number, VolumeUnit.Gallon);
					return true;
				}
				// Unit text that equals no symbol still succeeds by taking the number in Unit. For
				// example, the number 12 with unmatched unit text and Unit Liter gives
				// Volume.From(12, Liter).
				value = Volume.From(number, Unit);
				return true;
			}
			// On failure the value is a parameterless Volume and false is returned.
			value = new Volume();
			return false;
		}
	}
}
