/*
 * Converts Length values to text and parses text back into Length values, in metric or imperial
 * notation. ToString handles the symbol set's special texts first and then chooses a renderer.
 * ToFractionalString is used when the output unit is an inch or foot unit and FormatString equals
 * one of the fractional constants. ToMixedString is used when FormatString matches MixedFormat,
 * and ToDecimalString is used otherwise. TryParse removes one leading sign, tries the
 * FractionalFormat patterns in array order, and only then falls back to a number followed by a
 * unit symbol. The private unit properties keep survey and international units apart, and
 * ReadSettings and WriteSettings store each formatter under keys that start with NamePrefix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Fusion.Formatting
{
    /// <summary>
    /// Length formatter.
    /// </summary>
    /// <see cref="Format_LengthFormatter.htm">More about formatters and custom format strings.</see>
    public sealed class LengthFormatter : QuantityFormatter<Length, LengthUnit>
    {
        #region Fields

        /// <summary>
        /// The name prefix.
        /// </summary>
        public static readonly string NamePrefix = "LengthFormatter.";

        /// <summary>
        /// The default formatter.
        /// </summary>
        public static readonly LengthFormatter Default = new LengthFormatter();

        /// <summary>
        /// It represents different enumerations of fractional formats
        /// <list type="bullet">
        /// <listheader>
        /// They are:
        /// <item>0 - &lt;whole&gt;&lt;feet-inch-symbol&gt;&lt;whole&gt;&lt;yard-inch-symbol&gt;&lt;numerator/denominator&gt;&lt;whatever&gt;</item>
        /// <item>1 - &lt;whole&gt;&lt;feet-inch-symbol&gt;&lt;number&gt;&lt;yard-inch-symbol&gt;&lt;whatever&gt;</item>
        /// <item>2 - &lt;whole&gt;&lt;feet-symbol&gt;&lt;numerator/denominator&gt;&lt;whatever&gt;</item>
        /// <item>3 - &lt;number&gt;&lt;feet-symbol&gt;</item>
        /// <item>4 - &lt;whole&gt;&lt;yard-inch-symbol&gt;&lt;numerator/denominator&gt;&lt;whatever&gt;</item>
        /// <item>5 - &lt;number&gt;&lt;yard-inch-symbol&gt;</item>
        /// <item>6 - &lt;numerator/denominator&gt;&lt;whatever&gt;</item>
        /// <item>7 - &lt;whole&gt;&lt;feet-symbol&gt;&lt;number&gt;&lt;yard-inch-symbol&gt;&lt;whatever&gt;</item>
        /// </listheader>
        /// </list>
        /// </summary>
        private static readonly Regex[] FractionalFormat = new[]
        {
            new Regex(@"^(\d+)[^0-9.,/]+(\d+)[^0-9]+(\d+/\d+)[^0-9]*$"),
            new Regex(@"^(\d+)[^0-9.,/]+(\d*[.,]?\d+([eE][-+]?\d+)?)[^0-9]*$"),
            new Regex(@"^(\d+)\'[^0-9]*(\d+/\d+)[^0-9]*$"),
            new Regex(@"^(\d*[.,]?\d+([eE][-+]?\d+)?)[\'-]$"),
            new Regex(@"^(\d+)\""[^0-9]*(\d+/\d+)[^0-9]*$"),
            new Regex(@"^(\d*[.,]?\d+([eE][-+]?\d+)?)\""$"),
            new Regex(@"^(\d+/\d+)[^0-9]*$"),
            new Regex(@"^(\d+)[^0-9.,/]+(\d+/\d+)[^0-9]*$")
        };

        /// <summary>
        /// Matches imperial notation which represents the sum of a decimal feet and decimal inches with signs of each part (e.g. 10'-10"). 
        /// The group 1 is mixed group, 2 is a feet part and 4 is an inch part. Both part could be empty, but not both.
        /// </summary>
        private static readonly Regex MixedFormat = new Regex(@"^((.*)\')?((.*)\"")?$");

        #endregion

        #region Constructors

        /// <summary>
        /// Parses and formats in millimeters, with no format string or provider; Default is built
        /// through this constructor.
        /// </summary>
        public LengthFormatter()
            : this(LengthUnit.Millimeter)
        {
        }

        /// <summary>
        /// The same unit serves as the parsing unit and the output unit.
        /// </summary>
        public LengthFormatter(LengthUnit unit)
            : this(unit, unit)
        {
        }

        public LengthFormatter(LengthUnit unit, LengthUnit formatUnit)
            : this(unit, formatUnit, null, null)
        {
        }

        public LengthFormatter(LengthUnit unit, string formatString, IFormatProvider formatProvider)
            : this(unit, unit, formatString, formatProvider)
        {
        }

        /// <summary>
        /// All the other constructors chain down to this one.
        /// </summary>
        public LengthFormatter(LengthUnit unit, LengthUnit formatUnit, string formatString, IFormatProvider formatProvider)
            : base(unit, formatUnit, formatString, formatProvider)
        {
        }

        #endregion

        #region Static Functions

        /// <summary>
        /// Reads all length formatters from settings.
        /// </summary>
        public static IDictionary<string, LengthFormatter> ReadSettings(IDictionary<string, string> settings)
        {
            // A null settings dictionary is rejected before any names are read.
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            // Each name found under NamePrefix becomes a formatter whose keys are read as
            // NamePrefix plus that name, with Default's Unit and FormatUnit passed to ReadUnit and
            // ReadFormatUnit. ToDictionary throws if the same name comes back twice.
            return Formatter.ReadFormatterNames(NamePrefix, settings)
                .Select(name => new { name, prefixedName = NamePrefix + name })
                .Select(a => new
                { 
                    name = a.name,
                    formatter = new LengthFormatter(
                        unit: ReadUnit(a.prefixedName, settings, Default.Unit),
                        formatUnit: ReadFormatUnit(a.prefixedName, settings, Default.FormatUnit),
                        formatString: Formatter.ReadFormatString(a.prefixedName, settings),
                        formatProvider: Formatter.ReadFormatProvider(a.prefixedName, settings))
                })
                .ToDictionary(e => e.name, e => e.formatter);
        }

        /// <summary>
        /// Writes all length formatters to settings.
        /// </summary>
        public static void WriteSettings(IDictionary<string, LengthFormatter> formatters, IDictionary<string, string> settings)
        {
            if (formatters == null)
            {
                throw new ArgumentNullException("formatters");
            }

            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            // Each entry is written under NamePrefix plus its dictionary key, which is the same
            // key ReadSettings rebuilds, so a written dictionary reads back under the same names.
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

        /// <summary>
        /// Returns the special-value texts first, then picks exactly one of the three renderers
        /// from FormatUnit and FormatString.
        /// </summary>
        public override string ToString(Length value, UnitSymbols symbols)
        {
            if (symbols == null)
            {
                throw new ArgumentNullException("symbols");
            }

            // Zero is tested only when the symbol set defines a Zero text; otherwise a zero length
            // goes through the normal renderers like any other value.
            if (value.Millimeters == 0 && symbols.Zero != null)
            {
                return symbols.Zero;
            }

            if (Length.IsNaN(value))
            {
                return symbols.NaN;
            }

            if (Length.IsPositiveInfinity(value))
            {
                return symbols.Infinity;
            }

            if (Length.IsNegativeInfinity(value))
            {
                return symbols.NegativeInfinity;
            }

            var maximumFractionalDenominator = 0;
            string feetFormatString = null;
            string inchesFormatString = null;

            // Fractional constants count only for inch and foot output units. In a metric output
            // unit a string such as 1/8 does not match MixedFormat either, so it ends up in
            // ToDecimalString.
            if (IsInchFormatUnit || IsFootFormatUnit)
            {
                // The signed and unsigned constants give the same denominator; the difference
                // between them is handled later, when ToFractionalString checks for a leading +.
                switch (FormatString)
                {
                    case FractionalFormat1:
                    case SignedFractionalFormat1:
                        maximumFractionalDenominator = 1;
                        break;

                    case FractionalFormat2:
                    case SignedFractionalFormat2:
                        maximumFractionalDenominator = 2;
                        break;

                    case FractionalFormat4:
                    case SignedFractionalFormat4:
                        maximumFractionalDenominator = 4;
                        break;

                    case FractionalFormat8:
                    case SignedFractionalFormat8:
                        maximumFractionalDenominator = 8;
                        break;

                    case FractionalFormat16:
                    case SignedFractionalFormat16:
                        maximumFractionalDenominator = 16;
                        break;

                    case FractionalFormat32:
                    case SignedFractionalFormat32:
                        maximumFractionalDenominator = 32;
                        break;

                    case FractionalFormat64:
                    case SignedFractionalFormat64:
                        maximumFractionalDenominator = 64;
                        break;

                    case FractionalFormat128:
                    case SignedFractionalFormat128:
                        maximumFractionalDenominator = 128;
                        break;

                    case FractionalFormat256:
                    case SignedFractionalFormat256:
                        maximumFractionalDenominator = 256;
                        break;
                }
            }

            if (FormatString != null)
            {
                // For the format 0'0.## group 2 holds 0 and group 4 holds 0.##. Group.Value is an
                // empty string, never null, for a section that is absent, so both strings are set
                // whenever the match succeeds, an empty FormatString included.
                var match = MixedFormat.Match(FormatString);

                if (match.Success)
                {
                    feetFormatString = match.Groups[2].Value;
                    inchesFormatString = match.Groups[4].Value;
                }
            }

            // Fractional output wins over the other two forms. The mixed path is taken exactly
            // when MixedFormat matched, and everything else is written as a plain number in
            // FormatUnit.
            return maximumFractionalDenominator > 0 ? ToFractionalString(value, symbols, maximumFractionalDenominator) :
                   feetFormatString != null && inchesFormatString != null ? ToMixedString(value, symbols, feetFormatString, inchesFormatString) :
                   ToDecimalString(value, symbols);
        }

        /// <summary>
        /// Special symbols are compared, exactly, against the untrimmed text before any parsing is
        /// done. A successful parse sets value and returns true; otherwise value is a default
        /// Length and the result is false.
        /// </summary>
        public override bool TryParse(string text, UnitSymbols symbols, out Length value)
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
                value = new Length(0);
                return true;
            }

            if (text == symbols.NaN)
            {
                value = new Length(double.NaN);
                return true;
            }

            if (text == symbols.Infinity || text == symbols.PositiveInfinity)
            {
                value = new Length(double.PositiveInfinity);
                return true;
            }

            if (text == symbols.NegativeInfinity)
            {
                value = new Length(double.NegativeInfinity);
                return true;
            }

            // Empty text skips all parsing and returns false.
            if (!string.IsNullOrEmpty(text))
            {
                var trimmed = text.Trim();

                var isNegative = false;
                // Only one leading sign is removed, and it is applied to the final value, so the
                // patterns below see only unsigned digits. For -5' the patterns see 5', which
                // gives 60 inches, and the result is -60 inches.
                if (trimmed.StartsWith("-", StringComparison.CurrentCultureIgnoreCase))
                {
                    isNegative = true;
                    trimmed = trimmed.Remove(0, 1).Trim();
                }
                else if (trimmed.StartsWith("+", StringComparison.CurrentCultureIgnoreCase))
                {
                    isNegative = false;
                    trimmed = trimmed.Remove(0, 1).Trim();
                }

                // Wraps TryParseDouble so that an unparsable part becomes null; the null then
                // carries through the nullable arithmetic below.
                Func<string, double?> parseNumber = (s) =>
                {
                    double d;
                    return TryParseDouble(s, out d) ? (double?)d : null;
                };

                // Splits a/b at the slash and divides the two parts, so 3/4 gives 0.75. A zero
                // denominator yields null instead of an infinite value. Every pattern that feeds
                // this captures digits, a slash and digits, so fraction[1] exists.
                Func<string, double?> calculateFractional = s =>
                {
                    var fraction = s.Split('/');

                    double? numerator = parseNumber(fraction[0]);
                    double? denominator = parseNumber(fraction[1]);

                    return denominator == 0 ? (double?)null : numerator / denominator;
                };

                // The patterns are tried in array order and the first match decides the result.
                // For 5' 1/2" patterns 0 and 1 fail, and pattern 2 gives 5 feet plus 0.5 inch.
                // Once any pattern matches, the method returns without trying the later patterns
                // or the decimal form.
                for (int i = 0; i < FractionalFormat.Length; ++i)
                {
                    var match = FractionalFormat[i].Match(trimmed);

                    if (match.Success)
                    {
                        // feet, inch and fractional
                        double? feet = 0;
                        double? inch = 0;
                        double? fractional = 0;

                        // Each case reads only the groups its own pattern captures; any part that
                        // is not present stays 0.
                        switch (i)
                        {
                            // Pattern 0 reads whole feet, whole inches and a fraction: 5' 3 1/2"
                            // gives 60 + 3 + 0.5 = 63.5 inches.
                            case 0:
                                feet = parseNumber(match.Groups[1].Value);
                                inch = parseNumber(match.Groups[2].Value);
                                fractional = calculateFractional(match.Groups[3].Value);
                                break;

                            // Pattern 1 reads whole feet followed by a decimal inch count: 5' 3.5"
                            // gives 5 feet and 3.5 inches.
                            case 1:
                                feet = parseNumber(match.Groups[1].Value);
                                inch = parseNumber(match.Groups[2].Value);
                                break;

                            case 2:
                                feet = parseNumber(match.Groups[1].Value);
                                inch = 0;
                                fractional = calculateFractional(match.Groups[2].Value);
                                break;

                            // Pattern 3 takes a decimal number that ends in ' or - and reads it as
                            // feet, so 2.5' gives 30 inches.
                            case 3:
                                feet = parseNumber(match.Groups[1].Value);
                                inch = 0;
                                fractional = 0;
                                break;

                            case 4:
                                feet = 0;
                                inch = parseNumber(match.Groups[1].Value);
                                fractional = calculateFractional(match.Groups[2].Value);
                                break;

                            // Pattern 5 takes a decimal number that ends in " and reads it as
                            // inches, so 2.5" gives 2.5 inches.
                            case 5:
                                feet = 0;
                                inch = parseNumber(match.Groups[1].Value);
                                fractional = 0;
                                break;

                            // Pattern 6 is a bare fraction read as inches, so 3/4 gives 0.75 inch.
                            case 6:
                                feet = 0;
                                inch = 0;
                                fractional = calculateFractional(match.Groups[1].Value);
                                break;

                            // Pattern 7 has a whole number and a fraction with only a separator
                            // between them, so the formatter's Unit decides what the whole number
                            // means. 3 1/2 becomes 36.5 inches when Unit is a foot unit, and 3.5
                            // inches otherwise.
                            case 7:
                                if (Unit == LengthUnit.Foot || Unit == LengthUnit.USSurveyFoot)
                                {
                                    feet = parseNumber(match.Groups[1].Value);
                                    inch = 0;
                                }
                                else
                                {
                                    feet = 0;
                                    inch = parseNumber(match.Groups[1].Value);
                                }

                                fractional = calculateFractional(match.Groups[2].Value);
                                break;
                        }

                        // Every part is summed in inches. A null part from an unparsable number or
                        // a zero denominator makes the whole sum null.
                        var result = feet * InchesInFoot + inch + fractional;

                        if (isNegative)
                        {
                            result = -result;
                        }

                        // A null sum still ends the method with false; the decimal form is not
                        // tried after a pattern has matched.
                        if (result != null)
                        {
                            // InchUnit follows Unit, so a formatter set to survey units produces
                            // survey inches here.
                            value = Length.From((double)result, InchUnit);
                            return true;
                        }

                        value = new Length();
                        return false;
                    }
                }

                double number = 0;
                // Regexes.DecimalFormat supplies the number in group 1 and the unit symbol in
                // group 3.
                var decimalMatch = Regexes.DecimalFormat.Match(trimmed);

                if (decimalMatch.Success && TryParseDouble(decimalMatch.Groups[1].Value, out number))
                {
                    var unitSymbol = decimalMatch.Groups[3].Value;

                    // The symbols are compared in this order and the first equal one wins.
                    // Imperial symbols map to the survey or the international unit according to
                    // Unit, and a symbol that matches none of them falls back to Unit itself.
                    if (unitSymbol == symbols.Millimeter)
                    {
                        value = Length.From(number, LengthUnit.Millimeter);
                    }
                    else if (unitSymbol == symbols.Centimeter)
                    {
                        value = Length.From(number, LengthUnit.Centimeter);
                    }
                    else if (unitSymbol == symbols.Meter)
                    {
                        value = Length.From(number, LengthUnit.Meter);
                    }
                    else if (unitSymbol == symbols.Kilometer)
                    {
                        value = Length.From(number, LengthUnit.Kilometer);
                    }
                    else if (unitSymbol == symbols.Inch)
                    {
                        value = Length.From(number, InchUnit);
                    }
                    else if (unitSymbol == symbols.Foot)
                    {
                        value = Length.From(number, FootUnit);
                    }
                    else if (unitSymbol == symbols.Yard)
                    {
                        value = Length.From(number, YardUnit);
                    }
                    else if (unitSymbol == symbols.Mile)
                    {
                        value = Length.From(number, MileUnit);
                    }
                    else
                        value = Length.From(number, Unit);

                    // The sign removed earlier is applied here, after the unit conversion.
                    if (isNegative)
                    {
                        value = -value;
                    }

                    return true;
                }
            }

            value = new Length();
            return false;
        }

        /// <summary>
        /// Rounds the absolute length to the nearest 1/maximumFractionalDenominator inch, carries
        /// into whole inches and, for foot output, into feet, then reduces the fraction. Tracing
        /// 63.7 inches with foot output and eighths: 5 feet remain 3.7 inches, that is 3 whole
        /// inches, and 0.7 * 8 rounds to 6, so the result is 5 feet 3 3/4 inches.
        /// </summary>
        private string ToFractionalString(Length value, UnitSymbols symbols, int maximumFractionalDenominator)
        {
            // The sign is dropped here and restored from value.Millimeters when the text is
            // written.
            var inches = Math.Abs(value.To(InchFormatUnit));

            var feet = 0;
            if (IsFootFormatUnit)
            {
                // Only foot output splits off feet; with inch output 63.7 inches keeps all 63
                // whole inches.
                feet = (int)Math.Truncate(inches / InchesInFoot);
                inches -= feet * InchesInFoot;
            }

            var intPartInch = (int)Math.Truncate(inches);
            inches -= intPartInch;

            // Midpoints round away from zero. A numerator equal to the denominator carries over:
            // 11.97 inches in eighths rounds to 8/8, which gives 12 whole inches and no fraction.
            int fractionalNumerator = (int)Math.Round(inches * maximumFractionalDenominator, MidpointRounding.AwayFromZero);
            int fractionalDenominator = maximumFractionalDenominator;
            intPartInch += fractionalNumerator / fractionalDenominator;
            fractionalNumerator %= fractionalDenominator;

            // The carry can push the inches up to 12, so they roll into feet once more: 143.97
            // inches becomes 12 feet and 0 inches rather than 11 feet and 12 inches.
            if (IsFootFormatUnit)
            {
                feet += intPartInch / 12;
                intPartInch %= 12;
            }

            // Halves both terms while both are even, so 6/8 becomes 3/4 and 4/8 becomes 1/2; the
            // loop stops once the numerator is 1.
            while (fractionalNumerator > 1 && fractionalNumerator % 2 == 0 && fractionalDenominator > 1 && fractionalDenominator % 2 == 0)
            {
                fractionalNumerator /= 2;
                fractionalDenominator /= 2;
            }

            // A length that rounds to nothing prints as 0' or 0" with no sign, even when the value
            // was slightly negative.
            if (feet == 0 && intPartInch == 0 && fractionalNumerator == 0)
            {
                return IsFootFormatUnit ? "0'" : "0\"";
            }

            var builder = new StringBuilder();

            // A + is written only for positive lengths under the signed constants, whose text
            // starts with +. FormatString is non-null here because this renderer is chosen only
            // when it equals one of those constants.
            if (value.Millimeters < 0) builder.Append('-');
            else if (FormatString.StartsWith("+")) builder.Append('+');

            if (feet > 0)
            {
                builder.Append(feet.ToString(FormatProvider)).Append("'");
            }

            // With AfterInches the whole-inch number and its mark are written even when the inches
            // are zero. Otherwise inches appear only when nonzero, and a bare fraction after feet
            // just gets the separator between feet and inches.
            if (intPartInch > 0 || symbols.InchSymbolPlacement == InchSymbolPlacement.AfterInches)
            {
                if (feet > 0) builder.Append(symbols.SeparatorBetweenFeetAndInches);

                builder.Append(intPartInch.ToString(FormatProvider));
                // The inch mark follows the whole inches when the placement is AfterInches, or
                // when no fraction comes after them.
                if (symbols.InchSymbolPlacement == InchSymbolPlacement.AfterInches || fractionalNumerator == 0) builder.Append('"');
                if (fractionalNumerator > 0)
                {
                    // With the mark placed after the fraction and no separator configured, a space
                    // keeps 3 and 3/4 from running together into 33/4.
                    if (symbols.InchSymbolPlacement == InchSymbolPlacement.AfterFractions && symbols.SeparatorBetweenInchesAndFractions.Length == 0)
                        builder.Append(' ');
                    else
                        builder.Append(symbols.SeparatorBetweenInchesAndFractions);
                }
            }
            else if (feet > 0 && fractionalNumerator > 0)
                builder.Append(symbols.SeparatorBetweenFeetAndInches);

            if (fractionalNumerator > 0)
            {
                builder.Append(fractionalNumerator.ToString(FormatProvider)).Append('/').Append(fractionalDenominator.ToString(FormatProvider));
                // With AfterFractions the inch mark closes the text after the fraction.
                if (symbols.InchSymbolPlacement == InchSymbolPlacement.AfterFractions) builder.Append('"');
            }

            return builder.ToString();
        }

        /// <summary>
        /// Writes feet and inches as two numbers using the two numeric formats taken from
        /// FormatString. When only one section is given, the whole length is written in that unit
        /// alone, and when neither is given the result is empty.
        /// </summary>
        private string ToMixedString(Length value, UnitSymbols symbols, string feetFormatString, string inchesFormatString)
        {
            var result = new StringBuilder();

            if (feetFormatString.Length > 0 && inchesFormatString.Length > 0)
            {
                // Feet are the truncated whole count of the absolute inches and the inches are the
                // remainder, so 130.5 inches become 10 feet and 10.5 inches.
                var inches = Math.Abs(value.To(InchFormatUnit));
                var feet = Math.Truncate(inches / InchesInFoot);
                inches -= feet * InchesInFoot;

                // A zero length is written once, in feet for foot output and in inches otherwise,
                // with no sign.
                if (feet == 0 && inches == 0)
                {
                    if (IsFootFormatUnit)
                        result.Append(feet.ToString(feetFormatString, FormatProvider)).Append("'");
                    else
                        result.Append(inches.ToString(inchesFormatString, FormatProvider)).Append('"');
                }
                else
                {
                    // The sign is taken from the original value because feet and inches were
                    // computed from the absolute length.
                    if (value.Millimeters < 0)
                    {
                        result.Append('-');
                    }

                    // feet is a whole number, so this test means at least one foot. Inches at or
                    // below 0.00001 are left out, so exactly 10 feet prints only the feet.
                    if (feet > 0.00001)
                    {
                        result.Append(feet.ToString(feetFormatString, FormatProvider)).Append("'");
                    }

                    if (feet > 0 && inches > 0.00001)
                    {
                        result.Append(symbols.SeparatorBetweenFeetAndInches);
                    }

                    if (inches > 0.00001)
                    {
                        result.Append(inches.ToString(inchesFormatString, FormatProvider)).Append('"');
                    }
                }
            }
            else if (feetFormatString.Length > 0)
            {
                // With only a feet section the signed length is converted to the output foot unit
                // and not split, so with the format 0.0' a length of 30 inches prints as 2.5'.
                result.Append(value.To(FootFormatUnit).ToString(feetFormatString, FormatProvider)).Append("'");
            }
            else if (inchesFormatString.Length > 0)
            {
                // With only an inch section the whole signed length is written in the output inch
                // unit.
                result.Append(value.To(InchFormatUnit).ToString(inchesFormatString, FormatProvider)).Append('"');
            }

            return result.ToString();
        }

        /// <summary>
        /// Converts the length to FormatUnit, formats it with FormatString and FormatProvider, and
        /// appends the separator and the symbol for that unit. With UnitSymbols.None only the
        /// number is returned.
        /// </summary>
        private string ToDecimalString(Length value, UnitSymbols symbols)
        {
            var formattedNumber = value.To(FormatUnit).ToString(FormatString, FormatProvider);

            if (symbols == UnitSymbols.None)
            {
                return formattedNumber;
            }
            else
            {
                // Any unit not listed here takes the default branch and gets the millimeter
                // symbol.
                switch (FormatUnit)
                {
                    case LengthUnit.Millimeter:
                    default:
                        return formattedNumber + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.Millimeter;

                    case LengthUnit.Centimeter:
                        return formattedNumber + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.Centimeter;

                    case LengthUnit.Meter:
                        return formattedNumber + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.Meter;

                    case LengthUnit.Kilometer:
                        return formattedNumber + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.Kilometer;

                    case LengthUnit.Inch:
                        return formattedNumber + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.Inch;

                    case LengthUnit.USSurveyInch:
                        return formattedNumber + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.USSurveyInch;

                    case LengthUnit.Foot:
                        return formattedNumber + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.Foot;

                    case LengthUnit.USSurveyFoot:
                        return formattedNumber + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.USSurveyFoot;

                    case LengthUnit.Yard:
                        return formattedNumber + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.Yard;

                    case LengthUnit.USSurveyYard:
                        return formattedNumber + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.USSurveyYard;

                    case LengthUnit.Mile:
                        return formattedNumber + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.Mile;

                    case LengthUnit.USSurveyMile:
                        return formattedNumber + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.USSurveyMile;
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Twelve inches per foot, used both when splitting feet from inches on output and when
        /// summing feet and inches during parsing.
        /// </summary>
        private const double InchesInFoot = 12;
        /// <summary>
        /// Decides whether the fractional renderer splits off whole feet and whether a zero length
        /// prints as 0'.
        /// </summary>
        private bool IsFootFormatUnit
        {
            get { return FormatUnit == LengthUnit.Foot || FormatUnit == LengthUnit.USSurveyFoot; }
        }

        private bool IsInchFormatUnit
        {
            get { return FormatUnit == LengthUnit.Inch || FormatUnit == LengthUnit.USSurveyInch; }
        }

        /// <summary>
        /// InchUnit, FootUnit, YardUnit and MileUnit follow the parsing Unit: any survey unit
        /// selects the survey variant, and every other unit, metric ones included, selects the
        /// international one.
        /// </summary>
        private LengthUnit InchUnit
        {
            get
            {
                switch (Unit)
                {
                    case LengthUnit.USSurveyFoot:
                    case LengthUnit.USSurveyInch:
                    case LengthUnit.USSurveyYard:
                    case LengthUnit.USSurveyMile:
                        return LengthUnit.USSurveyInch;
                    default:
                        return LengthUnit.Inch;
                }
            }
        }

        private LengthUnit FootUnit
        {
            get
            {
                switch (Unit)
                {
                    case LengthUnit.USSurveyFoot:
                    case LengthUnit.USSurveyInch:
                    case LengthUnit.USSurveyYard:
                    case LengthUnit.USSurveyMile:
                        return LengthUnit.USSurveyFoot;
                    default:
                        return LengthUnit.Foot;
                }
            }
        }

        private LengthUnit YardUnit
        {
            get
            {
                switch (Unit)
                {
                    case LengthUnit.USSurveyFoot:
                    case LengthUnit.USSurveyInch:
                    case LengthUnit.USSurveyYard:
                    case LengthUnit.USSurveyMile:
                        return LengthUnit.USSurveyYard;
                    default:
                        return LengthUnit.Yard;
                }
            }
        }

        private LengthUnit MileUnit
        {
            get
            {
                switch (Unit)
                {
                    case LengthUnit.USSurveyFoot:
                    case LengthUnit.USSurveyInch:
                    case LengthUnit.USSurveyYard:
                    case LengthUnit.USSurveyMile:
                        return LengthUnit.USSurveyMile;
                    default:
                        return LengthUnit.Mile;
                }
            }
        }

        /// <summary>
        /// Follows FormatUnit rather than Unit, so output in survey feet is split and rounded in
        /// survey inches.
        /// </summary>
        private LengthUnit InchFormatUnit
        {
            get
            {
                switch (FormatUnit)
                {
                    case LengthUnit.USSurveyFoot:
                    case LengthUnit.USSurveyInch:
                    case LengthUnit.USSurveyYard:
                    case LengthUnit.USSurveyMile:
                        return LengthUnit.USSurveyInch;
                    default:
                        return LengthUnit.Inch;
                }
            }
        }

        /// <summary>
        /// Used by ToMixedString when the format has only a feet section, so the length is written
        /// in the foot unit of the output unit's family.
        /// </summary>
        private LengthUnit FootFormatUnit
        {
            get
            {
                switch (FormatUnit)
                {
                    case LengthUnit.USSurveyFoot:
                    case LengthUnit.USSurveyInch:
                    case LengthUnit.USSurveyYard:
                    case LengthUnit.USSurveyMile:
                        return LengthUnit.USSurveyFoot;
                    default:
                        return LengthUnit.Foot;
                }
            }
        }

        /// <summary>
        /// It shows fractional equivalent feet if any, inch. e.g. 11' 0"
        /// </summary>
        public const string FractionalFormat1 = "1/1";

        /// <summary>
        /// Show fractional to 1/2 inch. e.g. 11'- 5 1/2"
        /// </summary>
        public const string FractionalFormat2 = "1/2";

        /// <summary>
        /// Show fractional to 1/4 inch. e.g. 11' 1 3/4"
        /// </summary>
        public const string FractionalFormat4 = "1/4";

        /// <summary>
        /// Show fractional to 1/8 inch. e.g. 11' 4 5/8"
        /// </summary>
        public const string FractionalFormat8 = "1/8";

        /// <summary>
        /// Show fractional to 1/16 inch. e.g. 11' 1 5/16"
        /// </summary>
        public const string FractionalFormat16 = "1/16";

        /// <summary>
        /// Show fractional to 1/32 inch. e.g. 11' 3/32"
        /// </summary>
        public const string FractionalFormat32 = "1/32";

        /// <summary>
        /// Show fractional to 1/64 inch. e.g. 11' 1 1/64"
        /// </summary>
        public const string FractionalFormat64 = "1/64";

        /// <summary>
        /// Show fractional to 1/128 inch. e.g. 11' 19/128"
        /// </summary>
        public const string FractionalFormat128 = "1/128";

        /// <summary>
        /// Show fractional to 1/256 inch. e.g. 11' 165/256"
        /// </summary>
        public const string FractionalFormat256 = "1/256";

        #region Signed

        /// <summary>
        /// It prints a number sign with fractional equivalent feet if any, inch, e.g. -1', -1"
        /// </summary>
        public const string SignedFractionalFormat1 = "+1/1";

        /// <summary>
        /// Print a number sign with fractional to 1/2 inch. e.g. +11'- 5 1/2"
        /// </summary>
        public const string SignedFractionalFormat2 = "+1/2";

        /// <summary>
        /// Print a number sign with fractional to 1/4 inch. e.g. +11' 1 3/4"
        /// </summary>
        public const string SignedFractionalFormat4 = "+1/4";

        /// <summary>
        /// Print a number sign with fractional to 1/8 inch. e.g. +11' 4 5/8"
        /// </summary>
        public const string SignedFractionalFormat8 = "+1/8";

        /// <summary>
        /// Print a number sign with fractional to 1/16 inch. e.g. +11' 1 5/16"
        /// </summary>
        public const string SignedFractionalFormat16 = "+1/16";

        /// <summary>
        /// Print a number sign with fractional to 1/32 inch. e.g. +11' 3/32"
        /// </summary>
        public const string SignedFractionalFormat32 = "+1/32";

        /// <summary>
        /// Print a number sign with fractional to 1/64 inch. e.g. +11' 1 1/64"
        /// </summary>
        public const string SignedFractionalFormat64 = "+1/64";

        /// <summary>
        /// Print a number sign with fractional to 1/128 inch. e.g. +11' 19/128"
        /// </summary>
        public const string SignedFractionalFormat128 = "+1/128";

        /// <summary>
        /// Print a number sign with fractional to 1/256 inch. e.g. +11' 165/256"
        /// </summary>
        public const string SignedFractionalFormat256 = "+1/256";

        #endregion

        #endregion
    }
}
