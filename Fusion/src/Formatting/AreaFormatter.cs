/*
 * Converts Area values to and from text in a chosen area unit, and loads and stores named
 * instances in a flat string settings map. Unit is the unit assumed for parsed text that names no
 * known unit symbol, while FormatUnit is the unit values are converted into for output. ToString
 * and TryParse both rely on a UnitSymbols set: the special zero, NaN and infinity texts are
 * checked first, then a number with a trailing unit symbol. ReadSettings and WriteSettings build
 * each formatter's keys from NamePrefix plus its name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Fusion.Formatting {
    public sealed class AreaFormatter : QuantityFormatter<Area, AreaUnit> {
        public static readonly string NamePrefix = "AreaFormatter.";
        /// <summary>
        /// Default supplies the fallback Unit and FormatUnit that ReadSettings uses for absent
        /// keys; both are SquareMillimeter.
        /// </summary>
        public static readonly AreaFormatter Default = new AreaFormatter();

        public AreaFormatter() : this(AreaUnit.SquareMillimeter) {}
        public AreaFormatter(AreaUnit unit) : this(unit, unit) {}
        public AreaFormatter(AreaUnit unit, AreaUnit formatUnit) : this(unit, formatUnit, null, null) {}
        public AreaFormatter(AreaUnit unit, string formatString, IFormatProvider formatProvider) : this(unit, unit, formatString, formatProvider) {}
        public AreaFormatter(AreaUnit unit, AreaUnit formatUnit, string formatString, IFormatProvider formatProvider) : base(unit, formatUnit, formatString, formatProvider) { }

        public static IDictionary<string, AreaFormatter> ReadSettings(IDictionary<string, string> settings) {

            if (settings == null) throw new ArgumentNullException("settings");

            // For a name such as "slab", every setting is read under the stem
            // "AreaFormatter.slab", and the result is keyed by the bare name; ToDictionary throws
            // if a name repeats.
            return ReadFormatterNames(NamePrefix, settings)
                .Select(name => new { name, prefixedName = NamePrefix + name })
                .Select(a => new {
                    a.name,
                    formatter = new AreaFormatter(
                        ReadUnit(a.prefixedName, settings, Default.Unit),
                        ReadFormatUnit(a.prefixedName, settings, Default.FormatUnit),
                        ReadFormatString(a.prefixedName, settings),
                        ReadFormatProvider(a.prefixedName, settings)
                    )}
                )
                .ToDictionary(e => e.name, e => e.formatter);
        }

        public static void WriteSettings(IDictionary<string, AreaFormatter> formatters, IDictionary<string, string> settings) {

            if (formatters == null) throw new ArgumentNullException("formatters");
            if (settings == null) throw new ArgumentNullException("settings");

            formatters.ForEach((name, formatter) => {
                var prefixedName = NamePrefix + name;
                formatter.WriteFormatString(prefixedName, settings);
                formatter.WriteFormatProvider(prefixedName, settings);
                formatter.WriteUnit(prefixedName, settings, Default.Unit);
                formatter.WriteFormatUnit(prefixedName, settings, Default.FormatUnit);
            });
        }

        public override string ToString(Area value, UnitSymbols symbols) {

            if(symbols==null) throw new ArgumentNullException("symbols");

            // Zero is tested first, and only when the set defines a zero text; a negative zero
            // also equals 0 here. Without a zero text, zero is formatted as a normal number.
            if(value.SquareMillimeters == 0 && symbols.Zero != null) return symbols.Zero;
            if (Area.IsNaN(value)) return symbols.NaN;
            if (Area.IsPositiveInfinity(value)) return symbols.Infinity;
            if (Area.IsNegativeInfinity(value)) return symbols.NegativeInfinity;

            var text = value.To(FormatUnit).ToString(FormatString, FormatProvider);
            // With UnitSymbols.None only the number is returned, and TryParse reads such text in
            // Unit, which matches the printed unit only when Unit equals FormatUnit.
            if (symbols != UnitSymbols.None) {
                switch (FormatUnit) {
                    case AreaUnit.SquareMillimeter:
                        return text + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.SquareMillimeter;
                    case AreaUnit.SquareCentimeter:
                        return text + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.SquareCentimeter;
                    case AreaUnit.SquareMeter:
                        return text + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.SquareMeter;
                    case AreaUnit.SquareInch:
                        return text + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.SquareInch;
                    case AreaUnit.SquareFoot:
                        return text + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.SquareFoot;
                    case AreaUnit.SquareYard:
                        return text + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.SquareYard;
                    default:
                        return text + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.SquareMillimeter;
                }
            } else {
                return text;
            }
        }

        public override bool TryParse(string text, UnitSymbols symbols, out Area value) {

            if(text == null) throw new ArgumentNullException("text");
            if(symbols == null) throw new ArgumentNullException("symbols");

            // Special texts are compared before any number parsing. The comparison is exact and
            // case-sensitive, and a null symbol never matches because text is non-null.
            if (text == symbols.Zero) {
                value = new Area(0);
                return true;
            }
            if (text == symbols.NaN) {
                value = new Area(double.NaN);
                return true;
            }
            // Both texts give positive infinity, while ToString writes only the Infinity text.
            if (text == symbols.Infinity || text == symbols.PositiveInfinity) {
                value = new Area(double.PositiveInfinity);
                return true;
            }
            if (text == symbols.NegativeInfinity) {
                value = new Area(double.NegativeInfinity);
                return true;
            }

            double number = 0;
            // Group 1 is the number with any exponent and group 3 is the rest after white space,
            // so "12.5 x" gives "12.5" and "x". Empty text, or text not starting with a number,
            // fails and returns false.
            var match = Regexes.DecimalFormat.Match(text);
            if (match.Success && TryParseDouble(match.Groups[1].Value, out number)) {
                var unitText = match.Groups[3].Value;
                // A symbol in the text overrides Unit, and the first exact match in this order
                // decides the unit.
                if (unitText == symbols.SquareMillimeter) {
                    value = Area.From(number, AreaUnit.SquareMillimeter);
                    return true;
                }
                if (unitText == symbols.SquareCentimeter) {
                    value = Area.From(number, AreaUnit.SquareCentimeter);
                    return true;
                }
                if(unitText == symbols.SquareMeter) {
                    value = Area.From(number, AreaUnit.SquareMeter);
                    return true;
                }
                if(unitText == symbols.SquareInch) {
                    value = Area.From(number, AreaUnit.SquareInch);
                    return true;
                }
                if(unitText == symbols.SquareFoot) {
                    value = Area.From(number, AreaUnit.SquareFoot);
                    return true;
                }
                if(unitText == symbols.SquareYard) {
                    value = Area.From(number, AreaUnit.SquareYard);
                    return true;
                }

                // Missing or unknown unit text is read in Unit; for example, "4" with Unit
                // SquareMeter gives Area.From(4, AreaUnit.SquareMeter).
                value = Area.From(number, Unit);
                return true;
            }

            value = default(Area);
            return false;
        }
    }
}
