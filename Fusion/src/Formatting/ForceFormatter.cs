/*
 * Converts Force values to and from text in a chosen force unit, and loads and stores named
 * instances in a string settings map. Unit is the unit assumed for parsed text that carries no
 * recognised symbol, and FormatUnit is the unit values are converted into for output. Special
 * texts for zero, NaN and the infinities from the UnitSymbols set are handled before any number,
 * and a unit symbol found after the number overrides Unit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Fusion.Formatting {
    public sealed class ForceFormatter : QuantityFormatter<Force, ForceUnit> {
        public static readonly string NamePrefix = "ForceFormatter.";
        /// <summary>
        /// Default holds Newton as both Unit and FormatUnit and supplies the fallbacks ReadSettings
        /// uses for absent keys.
        /// </summary>
        public static readonly ForceFormatter Default = new ForceFormatter();

        public ForceFormatter() : this(ForceUnit.Newton) {}
        public ForceFormatter(ForceUnit unit) : this(unit, unit) {}
        public ForceFormatter(ForceUnit unit, ForceUnit formatUnit) : this(unit, formatUnit, null, null) {}
        public ForceFormatter(ForceUnit unit, string formatString, IFormatProvider formatProvider) : this(unit, unit, formatString, formatProvider) {}
        public ForceFormatter(ForceUnit unit, ForceUnit formatUnit, string formatString, IFormatProvider formatProvider) : base(unit, formatUnit, formatString, formatProvider) { }

        public static IDictionary<string, ForceFormatter> ReadSettings(IDictionary<string, string> settings) {

            if (settings == null) throw new ArgumentNullException("settings");

            // Each name becomes a key stem such as "ForceFormatter.column", and the result is
            // keyed by the bare name; ToDictionary throws if a name repeats.
            return ReadFormatterNames(NamePrefix, settings)
                .Select(name => new { name, prefixedName = NamePrefix + name })
                .Select(a => new {
                    a.name,
                    formatter = new ForceFormatter(
                        ReadUnit(a.prefixedName, settings, Default.Unit),
                        ReadFormatUnit(a.prefixedName, settings, Default.FormatUnit),
                        ReadFormatString(a.prefixedName, settings),
                        ReadFormatProvider(a.prefixedName, settings)
                    )}
                )
                .ToDictionary(e => e.name, e => e.formatter);
        }

        public static void WriteSettings(IDictionary<string, ForceFormatter> formatters, IDictionary<string, string> settings) {

            if (formatters == null) throw new ArgumentNullException("formatters");
            if (settings == null) throw new ArgumentNullException("settings");

            // The same Default units that ReadSettings falls back to are handed to the unit
            // writers, keyed under the same stem.
            formatters.ForEach((name, formatter) => {
                var prefixedName = NamePrefix + name;
                formatter.WriteFormatString(prefixedName, settings);
                formatter.WriteFormatProvider(prefixedName, settings);
                formatter.WriteUnit(prefixedName, settings, Default.Unit);
                formatter.WriteFormatUnit(prefixedName, settings, Default.FormatUnit);
            });
        }

        public override string ToString(Force value, UnitSymbols symbols) {

            if (symbols == null) throw new ArgumentNullException("symbols");

            // Zero is tested first, and only when the set defines a zero text, so a zero force
            // prints that text whatever FormatUnit is; a negative zero also counts as zero.
            if(value.Newtons == 0 && symbols.Zero != null) return symbols.Zero;
            if (Force.IsNaN(value)) return symbols.NaN;
            if (Force.IsPositiveInfinity(value)) return symbols.Infinity;
            if (Force.IsNegativeInfinity(value)) return symbols.NegativeInfinity;

            // The value is converted into FormatUnit before formatting, so the number and the
            // appended symbol refer to the same unit in every case with its own branch.
            var text = value.To(FormatUnit).ToString(FormatString, FormatProvider);
            // With UnitSymbols.None only the number is returned, and TryParse reads such text in
            // Unit, which matches the printed unit only when Unit equals FormatUnit.
            if (symbols != UnitSymbols.None) {
                switch (FormatUnit) {
                    case ForceUnit.Decanewton:
                        return text + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.Decanewton;
                    case ForceUnit.Kilonewton:
                        return text + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.Kilonewton;
                    case ForceUnit.PoundForce:
                        return text + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.PoundForce;
                    case ForceUnit.KiloPound:
                        return text + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.KiloPound;
                    case ForceUnit.KilogramForce:
                        return text + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.KilogramForce;
                    // TonneForce is written with the capitalized tonne symbol; TryParse accepts
                    // both that and the plain tonne symbol.
                    case ForceUnit.TonneForce:
                        return text + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.TonneCapitalized;
                    default:
                        // case ForceUnit.Newton
                        return text + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.Newton;
                }
            } else {
                return text;
            }
        }

        public override bool TryParse(string text, UnitSymbols symbols, out Force value) {

            if (text == null) throw new ArgumentNullException("text");
            if (symbols == null) throw new ArgumentNullException("symbols");

            if (text == symbols.Zero) {
                value = new Force(0);
                return true;
            }
            if (text == symbols.NaN) {
                value = new Force(double.NaN);
                return true;
            }
            // Both texts give positive infinity, while ToString writes only the Infinity text.
            if (text == symbols.Infinity || text == symbols.PositiveInfinity) {
                value = new Force(double.PositiveInfinity);
                return true;
            }
            if (text == symbols.NegativeInfinity) {
                value = new Force(double.NegativeInfinity);
                return true;
            }
            // Text is already known to be non-null, so this only turns away the empty string that
            // matched no special text above.
            if (!string.IsNullOrEmpty(text)) {
                double number = 0;
                var match = Regexes.DecimalFormat.Match(text);
                // Group 1 is the number with any exponent and group 3 is the rest after white
                // space, so "3.5e2 x" gives "3.5e2" and "x". Text not starting with a number
                // fails.
                if (match.Success && TryParseDouble(match.Groups[1].Value, out number)) {
                    var unitText = match.Groups[3].Value;
                    // Symbols are tried in this order, and the first exact, case-sensitive match
                    // picks the unit.
                    if (unitText == symbols.Newton) {
                        value = Force.From(number, ForceUnit.Newton);
                        return true;
                    }
                    if (unitText == symbols.Decanewton) {
                        value = Force.From(number, ForceUnit.Decanewton);
                        return true;
                    }
                    if(unitText == symbols.Kilonewton) {
                        value = Force.From(number, ForceUnit.Kilonewton);
                        return true;
                    }
                    if(unitText == symbols.PoundForce) {
                        value = Force.From(number, ForceUnit.PoundForce);
                        return true;
                    }
                    if (unitText == symbols.KiloPound) {
                        value = Force.From(number, ForceUnit.KiloPound);
                        return true;
                    }
                    if (unitText == symbols.KilogramForce) {
                        value = Force.From(number, ForceUnit.KilogramForce);
                        return true;
                    }
                    if (unitText == symbols.Tonne) {
                        // Tonne = Force when force is used
                        value = Force.From(number, ForceUnit.TonneForce);
                        return true;
                    }
                    if (unitText == symbols.TonneCapitalized) {
                        value = Force.From(number, ForceUnit.TonneForce);
                        return true;
                    }
                    // Missing or unknown unit text is read in Unit; for example, "12" with Unit
                    // Kilonewton gives Force.From(12, ForceUnit.Kilonewton).
                    value = Force.From(number, Unit);
                    return true;
                }
            }

            value = default(Force);
            return false;
        }
    }
}
