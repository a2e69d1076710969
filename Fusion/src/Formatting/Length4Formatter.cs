/*
 * Converts fourth-power lengths held as plain doubles in mm⁴ to and from text in millimeter,
 * centimeter or inch units. ToString scales into FormatUnit and appends its symbol. TryParse reads
 * a number and a symbol, and ConvertValue scales back to mm⁴; Unit is used when no recognised
 * symbol follows.
 */
using System;
using System.Text.RegularExpressions;

namespace Fusion.Formatting {
    public class Length4Formatter : QuantityFormatter<double, Length4Units> {
        public static readonly string NamePrefix = "Length4Formatter.";
        public static Length4Formatter Default = new Length4Formatter();

        /// <summary>
        /// Example: 25.4 mm is 1 in, so 25.4⁴ = 416231.4256 mm⁴ prints as 1 in the Inch case.
        /// </summary>
        const double In4InMm4 = 1 / (25.4 * 25.4 * 25.4 * 25.4);

        public Length4Formatter() : this(Length4Units.Millimeter) {}
        public Length4Formatter(Length4Units unit) : this(unit, unit) {}
        public Length4Formatter(Length4Units unit, Length4Units formatUnit) : this(unit, formatUnit, null) {}
        public Length4Formatter(Length4Units unit, Length4Units formatUnit, string formatString) : this(unit, formatUnit, formatString, null) {}
        public Length4Formatter(Length4Units unit, Length4Units formatUnit, string formatString, IFormatProvider formatProvider) : base(unit, formatUnit, formatString, formatProvider) { }

        public override string ToString(double value, UnitSymbols symbols) {
            switch (FormatUnit) {
                case Length4Units.Millimeter:
                    return value.ToString(FormatString, FormatProvider) + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.Length4Millimeter;
                case Length4Units.Centimeter:
                    // 1 cm⁴ is 10⁴ mm⁴, so 20000 prints as 2, and ConvertValue multiplies by 10000
                    // to undo it.
                    return (value/10000).ToString(FormatString, FormatProvider) + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.Length4Centimeter;
                case Length4Units.Inch:
                    return (value*In4InMm4).ToString(FormatString, FormatProvider) + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.Length4Inch;
                default:
                    throw new NotSupportedException();
            }
        }

        public override bool TryParse(string text, UnitSymbols symbols, out double value) {

            if (text == null) throw new ArgumentNullException("text");
            if (symbols == null) throw new ArgumentNullException("symbols");

            // When the regex fails, the short-circuiting && skips TryParseDouble, so value stays
            // NaN.
            value = double.NaN;

            var match = Regexes.DecimalFormat.Match(text);
            var parsed = match.Success && TryParseDouble(match.Groups[1].Value, out value);
            if (parsed) {
                var unitText = match.Groups[3].Value;
                if (unitText == symbols.Length4Centimeter) {
                    value = ConvertValue(value, Length4Units.Centimeter);
                } else if (unitText == symbols.Length4Inch) {
                    value = ConvertValue(value, Length4Units.Inch);
                } else if (unitText != symbols.Length4Millimeter) {
                    value = ConvertValue(value, Unit);
                }
            }

            return parsed;
        }

        private double ConvertValue(double value, Length4Units length4Units) {
            switch (length4Units) {
                case Length4Units.Centimeter:
                    return value * 10000;
                case Length4Units.Inch:
                    return value / In4InMm4;
            }
            // Millimeter, and any unit not listed, needs no scaling.
            return value;
        }
    }
}
