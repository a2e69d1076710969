/*
 * Converts Mass values to text in the output unit followed by that unit's symbol, and parses a
 * number with a unit symbol back into a Mass. ToString and TryParse both deal with the symbol
 * set's Zero, NaN and infinity texts before doing any number work. ReadSettings and WriteSettings
 * store each formatter under keys built from NamePrefix and its name, so a dictionary written by
 * one reads back under the same names through the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Fusion.Formatting
{
    /// <summary>
    /// Mass formatter.
    /// </summary>
    /// <see cref="Format_MassFormatter.htm">More about formatters and custom format strings.</see>
    public sealed class MassFormatter : QuantityFormatter<Mass, MassUnit>
    {
        #region Fields

        /// <summary>
        /// The name prefix.
        /// </summary>
        public static readonly string NamePrefix = "MassFormatter.";

        /// <summary>
        /// The default formatter.
        /// </summary>
        public static readonly MassFormatter Default = new MassFormatter();

        #endregion

        #region Constructors

        /// <summary>
        /// Parses and formats in kilograms, with no format string or provider; Default is built
        /// through this constructor.
        /// </summary>
        public MassFormatter()
            : this(MassUnit.Kilogram)
        {
        }

        /// <summary>
        /// The same unit serves as the parsing unit and the output unit.
        /// </summary>
        public MassFormatter(MassUnit unit)
            : this(unit, unit)
        {
        }

        public MassFormatter(MassUnit unit, MassUnit formatUnit)
            : this(unit, formatUnit, null, null)
        {
        }

        public MassFormatter(MassUnit unit, string formatString, IFormatProvider formatProvider)
            : this(unit, unit, formatString, formatProvider)
        {
        }

        /// <summary>
        /// All the other constructors chain down to this one.
        /// </summary>
        public MassFormatter(MassUnit unit, MassUnit formatUnit, string formatString, IFormatProvider formatProvider)
            : base(unit, formatUnit, formatString, formatProvider)
        {
        }

        #endregion

        #region Static Functions

        /// <summary>
        /// Reads all mass formatters from settings.
        /// </summary>
        public static IDictionary<string, MassFormatter> ReadSettings(IDictionary<string, string> settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            // Each name found under NamePrefix becomes a formatter whose keys are read as
            // NamePrefix plus that name, with Default's units passed to the unit readers.
            // ToDictionary throws if the same name comes back twice.
            return Formatter.ReadFormatterNames(NamePrefix, settings)
                .Select(name => new { name, prefixedName = NamePrefix + name })
                .Select(a => new
                { 
                    name = a.name,
                    formatter = new MassFormatter(
                        unit: ReadUnit(a.prefixedName, settings, Default.Unit),
                        formatUnit: ReadFormatUnit(a.prefixedName, settings, Default.FormatUnit),
                        formatString: Formatter.ReadFormatString(a.prefixedName, settings),
                        formatProvider: Formatter.ReadFormatProvider(a.prefixedName, settings))
                })
                .ToDictionary(e => e.name, e => e.formatter);
        }

        /// <summary>
        /// Writes all mass formatters to settings.
        /// </summary>
        public static void WriteSettings(IDictionary<string, MassFormatter> formatters, IDictionary<string, string> settings)
        {
            if (formatters == null)
            {
                throw new ArgumentNullException("formatters");
            }

            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            // Each entry is written under NamePrefix plus its dictionary key, the same key
            // ReadSettings rebuilds.
            formatters.ForEach((name, formatter) =>
            {
                var prefixedName = NamePrefix + name;

                formatter.WriteFormatString(prefixedName, settings);
                formatter.WriteFormatProvider(prefixedName, settings);
                formatter.WriteUnit(prefixedName, settings, Default.Unit);
                formatter.WriteFormatUnit(prefixedName, settings, Default.FormatUnit);
            });
        }

        #endregion

        #region Functions

        public override string ToString(Mass value, UnitSymbols symbols)
        {
            if (symbols == null)
            {
                throw new ArgumentNullException("symbols");
            }

            // Zero is tested only when the symbol set defines a Zero text; otherwise a zero mass
            // is formatted as a number.
            if (value.Kilograms == 0 && symbols.Zero != null)
            {
                return symbols.Zero;
            }

            if (Mass.IsNaN(value))
            {
                return symbols.NaN;
            }

            if (Mass.IsPositiveInfinity(value))
            {
                return symbols.Infinity;
            }

            if (Mass.IsNegativeInfinity(value))
            {
                return symbols.NegativeInfinity;
            }

            // The mass is converted to FormatUnit before formatting; there are no fractional or
            // mixed forms for mass.
            var formattedNumber = value.To(FormatUnit).ToString(FormatString, FormatProvider);

            if (symbols != UnitSymbols.None)
            {
                // Any unit not listed here takes the default branch and gets the kilogram symbol.
                switch (FormatUnit)
                {
                    case MassUnit.Kilogram:
                    default:
                        return formattedNumber + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.Kilogram;

                    case MassUnit.Tonne:
                        return formattedNumber + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.Tonne;

                    case MassUnit.Pound:
                        return formattedNumber + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.Pound;

                    case MassUnit.ShortTon:
                        return formattedNumber + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.ShortTon;

                    case MassUnit.Ounce:
                        return formattedNumber + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.Ounce;

                    case MassUnit.Milligram:
                        return formattedNumber + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.Milligram;

                    case MassUnit.Gram:
                        return formattedNumber + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.Gram;
                }
            }

            // Reached only when symbols is UnitSymbols.None, which returns the bare number.
            return formattedNumber;
        }

        /// <summary>
        /// Special symbols are compared, exactly, against the raw text first. After that, one
        /// number with its unit symbol is read, and anything else gives a default Mass and false.
        /// </summary>
        public override bool TryParse(string text, UnitSymbols symbols, out Mass value)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }

            if (symbols == null)
            {
                throw new ArgumentNullException("symbols");
            }

            if (text == symbols.Zero)
            {
                value = new Mass(0);
                return true;
            }

            if (text == symbols.NaN)
            {
                value = new Mass(double.NaN);
                return true;
            }

            if (text == symbols.Infinity || text == symbols.PositiveInfinity)
            {
                value = new Mass(double.PositiveInfinity);
                return true;
            }

            if (text == symbols.NegativeInfinity)
            {
                value = new Mass(double.NegativeInfinity);
                return true;
            }

            if (!string.IsNullOrEmpty(text))
            {
                double number = 0;
                // The raw text goes to the pattern with no trimming and no separate sign handling.
                // Group 1 holds the number and group 3 the unit symbol.
                var match = Regexes.DecimalFormat.Match(text);
                if (match.Success && TryParseDouble(match.Groups[1].Value, out number))
                {
                    var unitSymbol = match.Groups[3].Value;

                    // The symbols are compared in this order and the first equal one wins. A
                    // symbol that matches none of them falls back to the formatter's Unit.
                    if (unitSymbol == symbols.Kilogram)
                    {
                        value = Mass.From(number, MassUnit.Kilogram);
                        return true;
                    }

                    if (unitSymbol == symbols.Tonne)
                    {
                        value = Mass.From(number, MassUnit.Tonne);
                        return true;
                    }

                    if (unitSymbol == symbols.Pound)
                    {
                        value = Mass.From(number, MassUnit.Pound);
                        return true;
                    }

                    if (unitSymbol == symbols.ShortTon)
                    {
                        value = Mass.From(number, MassUnit.ShortTon);
                        return true;
                    }

                    if (unitSymbol == symbols.Ounce)
                    {
                        value = Mass.From(number, MassUnit.Ounce);
                        return true;
                    }

                    if (unitSymbol == symbols.Milligram)
                    {
                        value = Mass.From(number, MassUnit.Milligram);
                        return true;
                    }

                    if (unitSymbol == symbols.Gram)
                    {
                        value = Mass.From(number, MassUnit.Gram);
                        return true;
                    }

                    value = Mass.From(number, Unit);
                    return true;
                }
            }

            // Empty text, or text the pattern or number parser rejects, ends here.
            value = new Mass();
            return false;
        }

        #endregion
    }
}
