/*
 * Converts sixth-power lengths held as plain doubles in mm⁶ to and from text in millimeter,
 * centimeter or inch units. ToString scales into FormatUnit and appends its symbol. TryParse reads
 * a number and a symbol, and ConvertValue scales back to mm⁶; Unit is used when no recognised
 * symbol follows.
 */
using System;
using System.Text.RegularExpressions;

namespace Fusion.Formatting {
    public class WarpingFormatter : QuantityFormatter<double, WarpingUnit> {

        public static readonly string NamePrefix = "WarpingFormatter.";
        public static WarpingFormatter Default = new WarpingFormatter();

        /// <summary>
        /// Example: 25.4⁶ ≈ 268535866.54 mm⁶ is 1 in⁶, so that value prints as 1 in the Inch case,
        /// and ConvertValue divides by this constant to undo the scaling.
        /// </summary>
        const double In6InMm6 = 1 / (25.4 * 25.4 * 25.4 * 25.4 * 25.4 * 25.4);

        public WarpingFormatter() : this(WarpingUnit.Millimeter) {}
        public WarpingFormatter(WarpingUnit unit) : this(unit, unit) {}
        public WarpingFormatter(WarpingUnit unit, WarpingUnit formatUnit) : this(unit, formatUnit, null) {}
        public WarpingFormatter(WarpingUnit unit, WarpingUnit formatUnit, string formatString) : this(unit, formatUnit, formatString, null) {}
        public WarpingFormatter(WarpingUnit unit, WarpingUnit formatUnit, string formatString, IFormatProvider formatProvider) : base(unit, formatUnit, formatString, formatProvider) { }

        public override string ToString(double value, UnitSymbols symbols) {
            switch (FormatUnit) {
                case WarpingUnit.Millimeter:
                    return value.ToString(FormatString, FormatProvider) + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.WarpingMillimeter;
                case WarpingUnit.Centimeter:
                    // 1 cm⁶ is 10⁶ mm⁶, so 3000000 prints as 3, and ConvertValue multiplies by
                    // 1000000 to undo it.
                    return (value/1000000).ToString(FormatString, FormatProvider) + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.WarpingCentimeter;
                case WarpingUnit.Inch:
                    return (value*In6InMm6).ToString(FormatString, FormatProvider) + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.WarpingInch;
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
                if (unitText == symbols.WarpingCentimeter) {
                    value = ConvertValue(value, WarpingUnit.Centimeter);
                } else if (unitText == symbols.WarpingInch) {
                    value = ConvertValue(value, WarpingUnit.Inch);
                } else if (unitText != symbols.WarpingMillimeter) {
                    value = ConvertValue(value, Unit);
                }
            }

            return parsed;
        }

        private double ConvertValue(double value, WarpingUnit warpingUnit) {
            switch (warpingUnit) {
                case WarpingUnit.Centimeter:
                    return value * 1000000;
                case WarpingUnit.Inch:
                    return value / In6InMm6;
            }
            // Millimeter, and any unit not listed, needs no scaling.
            return value;
        }

    }
}
