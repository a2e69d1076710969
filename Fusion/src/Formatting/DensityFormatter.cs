/*
 * Converts densities held as plain doubles in kilograms per cubic meter to and from text in one of
 * several units. ToString scales the stored value into FormatUnit and appends that unit's symbol.
 * TryParse reads a number and a trailing symbol, and ConvertValue applies the inverse scaling back
 * to kilograms per cubic meter. Unit is the unit assumed when the text carries no recognised
 * symbol.
 */
using System;
using System.Text.RegularExpressions;

namespace Fusion.Formatting {
    public class DensityFormatter : QuantityFormatter<double, DensityUnit> {
        public static readonly string NamePrefix = "DensityFormatter.";
        public static readonly DensityFormatter Default = new DensityFormatter();

        /// <summary>
        /// ToString multiplies by these constants and ConvertValue divides by them, so each pair of
        /// conversions undoes the other apart from rounding.
        /// </summary>
        const double NewtonsInKilogram = 9.80665002864;
        const double KilonewtonsInKilogram = .00980665002864;
        const double PoundsPerCubicFootInKilogramsPerCubicMeter = 0.028316846592 / 0.45359237;

        public DensityFormatter() : this(DensityUnit.KilogramsPerCubicMeter) {}
        public DensityFormatter(DensityUnit unit) : this(unit, unit) {}
        public DensityFormatter(DensityUnit unit, DensityUnit formatUnit) : this(unit, formatUnit, null, null) {}
        public DensityFormatter(DensityUnit unit, DensityUnit formatUnit, string formatString, IFormatProvider formatProvider) : base(unit, formatUnit, formatString, formatProvider) { }

        public override string ToString(double value, UnitSymbols symbols) {

            switch (FormatUnit) {
                case DensityUnit.KilogramsPerCubicMeter:
                    return value.ToString(FormatString, FormatProvider) + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.KilogramsPerCubicMeter;
                case DensityUnit.TonsPerCubicMeter:
                    // Example: 2500 kilograms per cubic meter printed as TonsPerCubicMeter is 2500
                    // / 1000 = 2.5.
                    return (value/1000).ToString(FormatString, FormatProvider) + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.TonsPerCubicMeter;
                case DensityUnit.NewtonsPerCubicMeter:
                    // Example: 1000 kilograms per cubic meter gives 1000 × 9.80665002864 =
                    // 9806.65002864 in this unit.
                    return (value*NewtonsInKilogram).ToString(FormatString, FormatProvider) + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.NewtonsPerCubicMeter;
                case DensityUnit.KilonewtonsPerCubicMeter:
                    return (value*KilonewtonsInKilogram).ToString(FormatString, FormatProvider) + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.KilonewtonsPerCubicMeter;
                case DensityUnit.PoundForcePerCubicFoot:
                    return (value*PoundsPerCubicFootInKilogramsPerCubicMeter).ToString(FormatString, FormatProvider) + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.PoundForcePerCubicFoot;
                // A FormatUnit outside the five cases throws instead of printing an unscaled
                // number.
                default:
                    throw new ArgumentException("DensityUnit");
            }
        }

        public override bool TryParse(string text, UnitSymbols symbols, out double value) {

            if (text == null) throw new ArgumentNullException("text");

            // When the regex fails, the short-circuiting && skips TryParseDouble, so value stays
            // NaN.
            value = double.NaN;

            var match = Regexes.DecimalFormat.Match(text);
            var parsed = match.Success && TryParseDouble(match.Groups[1].Value, out value);
            if (parsed) {
                var unitText = match.Groups[3].Value;
                if (unitText == symbols.TonsPerCubicMeter) {
                    value = ConvertValue(value, DensityUnit.TonsPerCubicMeter);
                } else if(unitText == symbols.NewtonsPerCubicMeter) {
                    value = ConvertValue(value, DensityUnit.NewtonsPerCubicMeter);
                } else if(unitText == symbols.KilonewtonsPerCubicMeter) {
                    value = ConvertValue(value, DensityUnit.KilonewtonsPerCubicMeter);
                } else if(unitText == symbols.PoundForcePerCubicFoot) {
                    value = ConvertValue(value, DensityUnit.PoundForcePerCubicFoot);
                } else if(unitText != symbols.KilogramsPerCubicMeter) {
                    value = ConvertValue(value, Unit);
                }

            } 

            return parsed;
        }

        private double ConvertValue(double value, DensityUnit densityUnit) {
            switch (densityUnit) {
                case DensityUnit.TonsPerCubicMeter:
                    return value * 1000;
                case DensityUnit.NewtonsPerCubicMeter:
                    return value / NewtonsInKilogram;
                case DensityUnit.KilonewtonsPerCubicMeter:
                    return value / KilonewtonsInKilogram;
                case DensityUnit.PoundForcePerCubicFoot:
                    return value / PoundsPerCubicFootInKilogramsPerCubicMeter;
            }
            // Kilograms per cubic meter, and any unit not listed, needs no scaling.
            return value;
        }
    }
}
