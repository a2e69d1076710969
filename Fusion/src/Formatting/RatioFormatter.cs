/*
 * Converts ratios held as plain fractions to and from text as a bare number, a percentage or a
 * per-mille value. ToString scales into FormatUnit and appends its symbol. TryParse reads a number
 * and an optional symbol and divides back to a fraction.
 */
using System;
using System.Text.RegularExpressions;

namespace Fusion.Formatting {
    public sealed class RatioFormatter : QuantityFormatter<double, RatioUnit> {
        public static readonly string NamePrefix = "RatioFormatter.";
        public static readonly RatioFormatter Default = new RatioFormatter();

        public RatioFormatter() : this(RatioUnit.Percent) {}
        public RatioFormatter(RatioUnit unit) : this(unit, unit) {}
        public RatioFormatter(RatioUnit unit, RatioUnit formatUnit) : this(unit, formatUnit, null, null) {}
        public RatioFormatter(RatioUnit unit, RatioUnit formatUnit, string formatString, IFormatProvider formatProvider) : base(unit, formatUnit, formatString, formatProvider) { }

        public override string ToString(double value, UnitSymbols symbols) {

            switch (FormatUnit) {
                case RatioUnit.None:
                    return value.ToString(FormatString, FormatProvider);
                // Example: 0.25 prints as 25 plus the percent symbol here, but as 0.25 with
                // nothing appended for RatioUnit.None.
                case RatioUnit.Percent:
                    return (value*100).ToString(FormatString, FormatProvider) + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.Percent;
                case RatioUnit.Permille:
                    return (value*1000).ToString(FormatString, FormatProvider) + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.Permille;
                default:
                    throw new ArgumentException("symbol");
            }

        }

        public override bool TryParse(string text, UnitSymbols symbols, out double value) {

            if (text == null) throw new ArgumentNullException("text");

            value = double.NaN;

            var match = Regexes.DecimalFormat.Match(text);
            var parsed = match.Success && TryParseDouble(match.Groups[1].Value, out value);
            if (parsed) {
                var unitText = match.Groups[3].Value;
                // A percent or per-mille symbol in the text overrides Unit; otherwise the number
                // is read in Unit, so "25" gives 0.25 with Unit Percent but 25 with Unit None.
                if (unitText == symbols.Percent || unitText == symbols.Permille) {
                    value = ConvertValue(value, unitText == symbols.Percent ? RatioUnit.Percent : RatioUnit.Permille);
                } else {
                    value = ConvertValue(value, Unit);
                }

            }

            return parsed;
        }

        private double ConvertValue(double value, RatioUnit ratioUnit) {
            switch (ratioUnit) {
                    case RatioUnit.Percent:
                    return value / 100;
                case RatioUnit.Permille:
                    return value/1000;
            }
            // RatioUnit.None, and any unit not listed, returns the number unchanged.
            return value;
        }
    }
}
