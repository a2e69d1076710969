/*
 * Converts Angle values to and from text, and saves or restores named angle formatters in a flat
 * string dictionary. Each instance holds two units. Unit is assumed when parsed text has no
 * recognised unit symbol. FormatUnit is the unit that output is converted to and labelled with.
 * Settings use keys of the form "AngleFormatter.<name>.<property>" through the helpers in
 * Formatter. ToString and TryParse both handle the special UnitSymbols texts for zero, NaN and the
 * infinities before they deal with numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fusion.Formatting
{
    public sealed class AngleFormatter : QuantityFormatter<Angle, AngleUnit>
    {
        public static readonly string NamePrefix = "AngleFormatter.";
        /// <summary>
        /// Uses degrees for both units, with no format string or provider; its units are the
        /// fallbacks when settings are read.
        /// </summary>
        public static readonly AngleFormatter Default = new AngleFormatter();

        public AngleFormatter()
            : this(AngleUnit.Degrees)
        {
        }

        public AngleFormatter(AngleUnit unit)
            : this(unit, unit)
        {
        }

        public AngleFormatter(AngleUnit unit, AngleUnit formatUnit)
            : this(unit, formatUnit, null, null)
        {
        }

        public AngleFormatter(string formatString, IFormatProvider formatProvider)
            : this(AngleUnit.Degrees, formatString, formatProvider)
        {
        }

        public AngleFormatter(AngleUnit unit, string formatString, IFormatProvider formatProvider)
            : this(unit, unit, formatString, formatProvider)
        {
        }

        public AngleFormatter(AngleUnit unit, AngleUnit formatUnit, string formatString, IFormatProvider formatProvider)
            : base(unit, formatUnit, formatString, formatProvider)
        {
        }

        /// <summary>
        /// Keys "AngleFormatter.Main.FormatString" and "AngleFormatter.Main.FormatProvider" yield
        /// one entry, "Main". Missing unit keys fall back to Default's units, and a missing format
        /// string or provider stays null.
        /// </summary>
        public static IDictionary<string, AngleFormatter> ReadSettings(IDictionary<string, string> settings)
        {
            if (settings == null)
                throw new ArgumentNullException(nameof(settings));

            return Formatter.ReadFormatterNames(NamePrefix, settings)
                .Select(name => new { name = name, prefixedName = NamePrefix + name })
                .Select(a => new
                {
                    name = a.name,
                    formatter = new AngleFormatter(
                        ReadUnit(a.prefixedName, settings, Default.Unit),
                        ReadFormatUnit(a.prefixedName, settings, Default.FormatUnit),
                        Formatter.ReadFormatString(a.prefixedName, settings),
                        Formatter.ReadFormatProvider(a.prefixedName, settings))
                })
                .ToDictionary(e => e.name, e => e.formatter);
        }

        public static void WriteSettings(IDictionary<string, AngleFormatter> formatters, IDictionary<string, string> settings)
        {
            if (formatters == null)
                throw new ArgumentNullException(nameof(formatters));
            if (settings == null)
                throw new ArgumentNullException(nameof(settings));

            formatters.ForEach((name, formatter) =>
            {
                var prefixedName = NamePrefix + name;
                formatter.WriteFormatString(prefixedName, settings);
                formatter.WriteFormatProvider(prefixedName, settings);
                formatter.WriteUnit(prefixedName, settings, Default.Unit);
                formatter.WriteFormatUnit(prefixedName, settings, Default.FormatUnit);
            });
        }

        public override string ToString(Angle value, UnitSymbols symbols)
        {
            if (symbols == null)
                throw new ArgumentNullException(nameof(symbols));

            // Zero is checked before NaN and the infinities, and only when a Zero symbol is set;
            // otherwise a near-zero angle is formatted as a number.
            if (value.Degrees.Near(0d, 10) && symbols.Zero != null)
                return symbols.Zero;
            if (Angle.IsNaN(value))
                return symbols.NaN;
            if (Angle.IsPositiveInfinity(value))
                return symbols.Infinity;
            if (Angle.IsNegativeInfinity(value))
                return symbols.NegativeInfinity;

            // The number is expressed in FormatUnit, not Unit: a 90° angle with FormatUnit Radians
            // and format "0.00" yields "1.57" with the invariant culture.
            var text = value.To(FormatUnit).ToString(FormatString, FormatProvider);
            // With UnitSymbols.None the bare number is returned, with no separator or symbol.
            if (symbols == UnitSymbols.None)
                return text;
            
            switch (FormatUnit)
            {
                case AngleUnit.Radians:
                    return text + (string.IsNullOrEmpty(symbols.Radian) ? string.Empty : symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.Radian);
                // Any format unit other than Radians gets the Degree symbol; an empty symbol adds
                // nothing, not even the separator.
                default:
                    return text + (string.IsNullOrEmpty(symbols.Degree) ? string.Empty : symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.Degree);
            }
        }

        public override bool TryParse(string text, UnitSymbols symbols, out Angle value)
        {
            if (text == null)
                throw new ArgumentNullException(nameof(text));
            if (symbols == null)
                throw new ArgumentNullException(nameof(symbols));

            // Exact matches with the special symbols win over numeric parsing; both Infinity and
            // PositiveInfinity give positive infinity.
            if (text == symbols.Zero)
            {
                value = new Angle(0d);
                return true;
            }
            if (text == symbols.NaN)
            {
                value = new Angle(double.NaN);
                return true;
            }
            if (text == symbols.Infinity || text == symbols.PositiveInfinity)
            {
                value = new Angle(double.PositiveInfinity);
                return true;
            }
            if (text == symbols.NegativeInfinity)
            {
                value = new Angle(double.NegativeInfinity);
                return true;
            }

            var number = 0d;
            var match = Regexes.DecimalFormat.Match(text);
            // Group 1 is parsed as the number with NumberStyles.Float, trying the provider, then
            // the current culture, then the invariant culture; group 3 is taken as the unit
            // symbol.
            if (match.Success && TryParseDouble(match.Groups[1].Value, out number))
            {
                var unitSymbol = match.Groups[3].Value;
                // A missing or unrecognised symbol keeps the input Unit, so a bare 2 is 2 degrees
                // or 2 radians depending on Unit, while the Radian symbol gives
                // Angle.FromRadians(2).
                var unit = Unit;
                if (!string.IsNullOrEmpty(unitSymbol))
                {
                    if (unitSymbol == symbols.Degree)
                        unit = AngleUnit.Degrees;
                    else if (unitSymbol == symbols.Radian)
                        unit = AngleUnit.Radians;
                }
                value = (unit == AngleUnit.Degrees) ? new Angle(number) : Angle.FromRadians(number);
                return true;
            }

            // Text that fails the pattern or the number parse gives default(Angle) and false.
            value = default(Angle);
            return false;
        }
    }
}
