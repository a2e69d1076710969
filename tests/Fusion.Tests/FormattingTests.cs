/*
 * Tests the unit formatters. Each writes a value in a unit using a number format and a culture,
 * and parses text back, with a unit symbol in the text taking the place of the formatter's unit.
 * Cases cover a round trip for every formatter kind, feet-and-inch fractions with rounding and
 * carry, and placement of the inch mark. They also cover special symbols; negative, empty and
 * unparsable text; and writing formatters to a settings dictionary and reading them back. Density,
 * ratio, fourth-power and sixth-power values are plain doubles in a base unit.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Fusion.Formatting;
using Xunit;

namespace Fusion.Tests
{
	public class FormattingTests
	{
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

		/// <summary>
		/// Each row holds a formatter, a value and the expected text. Raw doubles are in the
		/// formatter's base unit: 1000 kg/m3 is 62.43 lbf/ft3, a ratio of 0.0125 is 12.5 per mille,
		/// 25.4^4 mm4 is 1 in4, and 25.4^6 mm6 is 1 in6.
		/// </summary>
		public static IEnumerable<object[]> Formatters()
		{
			// This is the millimetres in one inch, so 137.5 inches is built exactly and writes as
			// 11 ft 5 1/2 in.
			var inch = Length.From(1, LengthUnit.Inch).Millimeters;
			yield return new object[] { new LengthFormatter(LengthUnit.Meter, "0.###", Inv), Length.From(1.5, LengthUnit.Meter), "1.5 m" };
			yield return new object[] { new LengthFormatter(LengthUnit.Foot, LengthFormatter.FractionalFormat8, Inv), new Length(137.5 * inch), "11'5\"1/2" };
			yield return new object[] { new LengthFormatter(LengthUnit.Foot, LengthUnit.Foot, "0'0.00\"", Inv), new Length(137.25 * inch), "11'5.25\"" };
			yield return new object[] { new LengthFormatter(LengthUnit.USSurveyFoot, "0.###", Inv), Length.From(2, LengthUnit.USSurveyFoot), "2 ft" };
			yield return new object[] { new AreaFormatter(AreaUnit.SquareFoot, "0.##", Inv), Area.From(2.5, AreaUnit.SquareFoot), "2.5 ft2" };
			yield return new object[] { new VolumeFormatter(VolumeUnit.Liter, "0.##", Inv), Volume.From(2.5, VolumeUnit.Liter), "2.5 l" };
			yield return new object[] { new MassFormatter(MassUnit.ShortTon, "0.##", Inv), Mass.From(2.5, MassUnit.ShortTon), "2.5 sh tn" };
			yield return new object[] { new ForceFormatter(ForceUnit.TonneForce, "0.##", Inv), Force.From(2.5, ForceUnit.TonneForce), "2.5 T" };
			// Angle takes degrees, so 90 degrees writes as pi/2, 1.5708 rad.
			yield return new object[] { new AngleFormatter(AngleUnit.Radians, "0.####", Inv), new Angle(90), "1.5708" };
			yield return new object[] { new DensityFormatter(DensityUnit.PoundForcePerCubicFoot, DensityUnit.PoundForcePerCubicFoot, "0.##", Inv), 1000.0, "62.43 lbf/ft3" };
			yield return new object[] { new RatioFormatter(RatioUnit.Permille, RatioUnit.Permille, "0.#", Inv), 0.0125, "12.5 ‰" };
			yield return new object[] { new Length4Formatter(Length4Units.Inch, Length4Units.Inch, "0.###", Inv), Math.Pow(25.4, 4), "1 in4" };
			yield return new object[] { new WarpingFormatter(WarpingUnit.Inch, WarpingUnit.Inch, "0.###", Inv), Math.Pow(25.4, 6), "1 in6" };
			yield return new object[] { new TimeSpanFormatter(TimeSpanStyles.None, @"hh\:mm", Inv), new TimeSpan(2, 3, 0), "02:03" };
			yield return new object[] { new DateTimeFormatter(DateTimeStyles.None, "yyyy-MM-dd", Inv), new DateTime(2024, 2, 29), "2024-02-29" };
			yield return new object[] { new Int32Formatter(NumberStyles.Integer | NumberStyles.AllowThousands, "N0", Inv), 1234567, "1,234,567" };
			yield return new object[] { new DoubleFormatter(NumberStyles.Float, "F2", Inv), 1234.5, "1234.50" };
		}

		[Theory]
		[MemberData(nameof(Formatters))]
		public void FormatsAndParsesBack(IFormatter formatter, object value, string text)
		{
			// The written text is parsed and written again and must not change. The parsed value
			// is not compared with the original, since writing rounds it.
			Assert.Equal(text, formatter.ToString(value));
			Assert.True(formatter.TryParse(text, out object parsed));
			Assert.Equal(text, formatter.ToString(parsed));
		}

		[Fact]
		public void TextWithNoUnitTakesTheFormattersUnit()
		{
			// A bare number takes the formatter's unit. In '1 1/2' the whole part is feet and the
			// fraction is inches, giving 12 + 0.5 inches.
			Assert.True(new LengthFormatter(LengthUnit.Foot).TryParse("12", out Length length));
			Assert.Equal(12, length.To(LengthUnit.Foot), 9);
			Assert.True(new LengthFormatter(LengthUnit.Foot).TryParse("1 1/2", out length));
			Assert.Equal(12 + 0.5, length.To(LengthUnit.Inch), 9);
			Assert.True(new MassFormatter(MassUnit.Tonne).TryParse("2", out Mass mass));
			Assert.Equal(2000, mass.Kilograms);
			// Percent 12 becomes the fraction 0.12. Below, 2 cm6 becomes 2 × 10^6 mm6, since 1 cm6
			// = 10^6 mm6.
			Assert.True(new RatioFormatter(RatioUnit.Percent).TryParse("12", out double ratio));
			Assert.Equal(0.12, ratio, 12);
			Assert.True(new Length4Formatter(Length4Units.Inch).TryParse("5", out double length4));
			Assert.Equal(5 * Math.Pow(25.4, 4), length4, 6);
			Assert.True(new WarpingFormatter(WarpingUnit.Centimeter).TryParse("2", out double warping));
			Assert.Equal(2000000, warping, 6);
		}

		[Fact]
		public void UnitSymbolOfAnotherUnitWins()
		{
			// 3 ft is 3 × 304.8 = 914.4 mm even in a millimetre formatter. Where the symbol is the
			// formatter's own, as 'ft' is for the US survey foot, the formatter's unit is kept: 1
			// ft gives 1200000/3937 mm. 't' reads as tonne-force, 9806.65 N each.
			Assert.True(new LengthFormatter(LengthUnit.Millimeter).TryParse("3 ft", out Length length));
			Assert.Equal(914.4, length.Millimeters, 9);
			Assert.True(new LengthFormatter(LengthUnit.USSurveyFoot).TryParse("1 ft", out length));
			Assert.Equal(1200000.0 / 3937, length.Millimeters, 9);
			Assert.True(new ForceFormatter(ForceUnit.Newton).TryParse("2 t", out Force force));
			Assert.Equal(2 * 9806.65, force.Newtons, 6);
			Assert.True(new DensityFormatter().TryParse("1 T/m3", out double density));
			Assert.Equal(1000, density, 9);
			Assert.True(new DensityFormatter(DensityUnit.TonsPerCubicMeter).TryParse("500 kg/m3", out density));
			Assert.Equal(500, density, 9);
		}

		[Fact]
		public void FormatUnitNamesTheUnitWritten()
		{
			// The first unit is the unit of the raw value, and the second is the unit written. So
			// 2500 kg/m3 writes as 2.5 T/m3, 0.125 as 12.5 %, 25000 mm4 as 2.5 cm4 (1 cm4 = 10^4
			// mm4), and 2500000 mm6 as 2.5 cm6.
			Assert.Equal("2.5 T/m3", new DensityFormatter(DensityUnit.KilogramsPerCubicMeter, DensityUnit.TonsPerCubicMeter, "0.##", Inv).ToString(2500.0));
			Assert.Equal("12.5 %", new RatioFormatter(RatioUnit.None, RatioUnit.Percent, "0.#", Inv).ToString(0.125));
			Assert.Equal("2.5 cm4", new Length4Formatter(Length4Units.Millimeter, Length4Units.Centimeter, "0.##", Inv).ToString(25000.0));
			Assert.Equal("2.5 cm6", new WarpingFormatter(WarpingUnit.Millimeter, WarpingUnit.Centimeter, "0.##", Inv).ToString(2500000.0));
		}

		[Fact]
		public void NegativeValues()
		{
			var feet = new LengthFormatter(LengthUnit.Foot, LengthFormatter.FractionalFormat8, Inv);
			// The minus sign applies to the whole value, feet and inches: -1'6" is -18 inches. A
			// feet formatter also accepts a metric symbol.
			Assert.True(feet.TryParse("-1'6\"", out Length length));
			Assert.Equal(-18, length.To(LengthUnit.Inch), 9);
			Assert.Equal("-1'6\"", feet.ToString(length));
			Assert.True(feet.TryParse("-2.5 m", out length));
			Assert.Equal(-2500, length.Millimeters, 9);
			Assert.True(new AreaFormatter().TryParse("-4 cm2", out Area area));
			// -4 cm2 is -4 × 100 = -400 mm2.
			Assert.Equal(-400, area.SquareMillimeters);
		}

		/// <summary>
		/// 5.5625 in, halfway between eighths, writes as 5 5/8, with zero feet left out. 11.99 in
		/// rounds to 12 in and carries into 1'0". 0.75 in sixteenths reduces to 3/4. The signed
		/// format writes '+', and its 0.25 in, halfway between halves, writes as 1/2.
		/// </summary>
		[Theory]
		[InlineData(LengthFormatter.FractionalFormat8, 5.5625, "5\"5/8")]
		[InlineData(LengthFormatter.FractionalFormat8, 11.99, "1'0\"")]
		[InlineData(LengthFormatter.FractionalFormat16, 0.75, "0\"3/4")]
		[InlineData(LengthFormatter.SignedFractionalFormat2, 12.25, "+1'0\"1/2")]
		public void FractionsRoundToTheirDenominatorAndCarry(string format, double inches, string text)
		{
			var formatter = new LengthFormatter(LengthUnit.Foot, format, Inv);
			Assert.Equal(text, formatter.ToString(Length.From(inches, LengthUnit.Inch)));
		}

		[Fact]
		public void InchSymbolPlacement()
		{
			var formatter = new LengthFormatter(LengthUnit.Foot, LengthFormatter.FractionalFormat8, Inv);
			var length = Length.From(137.5, LengthUnit.Inch);
			// AfterFractions moves the inch mark after the fraction. When feet and whole inches
			// are both zero, only the fraction and the mark are written. Parsing with the same
			// symbols reads that form back.
			var afterFractions = new UnitSymbols { InchSymbolPlacement = Fusion.Formatting.InchSymbolPlacement.AfterFractions };
			Assert.Equal("11'5\"1/2", formatter.ToString(length, UnitSymbols.Default));
			Assert.Equal("11'5 1/2\"", formatter.ToString(length, afterFractions));
			Assert.Equal("3/4\"", formatter.ToString(Length.From(0.75, LengthUnit.Inch), afterFractions));
			Assert.True(formatter.TryParse("11'5 1/2\"", afterFractions, out Length parsed));
			Assert.Equal(length.Millimeters, parsed.Millimeters, 9);
		}

		[Fact]
		public void SpecialSymbolsAndNoSymbols()
		{
			// Setting Zero to '-' writes a zero value as that text. NaN and the infinities use
			// fixed words, and '+INF' parses. UnitSymbols.None leaves out the unit symbol and
			// writes only the number.
			var symbols = new UnitSymbols { Zero = "-" };
			var formatter = new VolumeFormatter(VolumeUnit.CubicMeter, "0.#", Inv);
			Assert.Equal("-", formatter.ToString(new Volume(0), symbols));
			Assert.Equal("NAN", formatter.ToString(new Volume(double.NaN)));
			Assert.Equal("-INF", formatter.ToString(new Volume(double.NegativeInfinity)));
			Assert.True(formatter.TryParse("+INF", out Volume volume));
			Assert.True(Volume.IsPositiveInfinity(volume));
			Assert.Equal("2", formatter.ToString(Volume.From(2, VolumeUnit.CubicMeter), UnitSymbols.None));
		}

		[Fact]
		public void EmptyOrUnparsableText()
		{
			// Empty, blank or non-numeric text returns false, but null throws
			// ArgumentNullException instead.
			Assert.False(new LengthFormatter().TryParse("", out Length _));
			Assert.False(new AreaFormatter().TryParse("", out Area _));
			Assert.False(new WarpingFormatter().TryParse("", out double _));
			Assert.False(new LengthFormatter().TryParse("ten", out Length _));
			Assert.False(new DensityFormatter().TryParse("", out double _));
			Assert.False(new RatioFormatter().TryParse(" ", out double _));
			Assert.False(new Length4Formatter().TryParse("", out double _));
			Assert.Throws<ArgumentNullException>(() => new DensityFormatter().TryParse(null, out double _));
			Assert.Throws<ArgumentNullException>(() => new LengthFormatter().TryParse(null, out Length _));
		}

		[Fact]
		public void NumberThatFailsToParseFails()
		{
			// The current culture is set so that the outcome does not depend on the machine. The
			// finally block puts it back for later tests. In the invariant culture a comma is the
			// group separator, and each '1,5' text must fail.
			var culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = Inv;
			try
			{
				Assert.False(new RatioFormatter(RatioUnit.Percent, RatioUnit.Percent, null, Inv).TryParse("1,5 %", out double _));
				Assert.False(new DensityFormatter(DensityUnit.KilogramsPerCubicMeter, DensityUnit.KilogramsPerCubicMeter, null, Inv).TryParse("1,5 kg/m3", out double _));
				Assert.False(new Length4Formatter(Length4Units.Inch, Length4Units.Inch, null, Inv).TryParse("1,5 in4", out double _));
				Assert.False(new WarpingFormatter(WarpingUnit.Inch, WarpingUnit.Inch, null, Inv).TryParse("1,5 in6", out double _));
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
		}

		[Fact]
		public void SettingsRoundTrip()
		{
			var settings = new Dictionary<string, string>();
			// Three formatter kinds write into one dictionary, and ReadSettings of one kind
			// returns only its own entries, a single 'Station'. Unit, format unit, format string
			// and culture name come back unchanged, and a null provider stays null.
			LengthFormatter.WriteSettings(new Dictionary<string, LengthFormatter> { { "Station", new LengthFormatter(LengthUnit.Foot, LengthUnit.Inch, "1/16", new CultureInfo("de-DE")) } }, settings);
			DoubleFormatter.WriteSettings(new Dictionary<string, DoubleFormatter> { { "X", new DoubleFormatter(NumberStyles.Integer, "F1", Inv) } }, settings);
			DateTimeFormatter.WriteSettings(new Dictionary<string, DateTimeFormatter> { { "Day", new DateTimeFormatter(DateTimeStyles.AssumeUniversal, "d", null) } }, settings);

			var length = LengthFormatter.ReadSettings(settings)["Station"];
			Assert.Equal(LengthUnit.Foot, length.Unit);
			Assert.Equal(LengthUnit.Inch, length.FormatUnit);
			Assert.Equal("1/16", length.FormatString);
			Assert.Equal("de-DE", ((CultureInfo)length.FormatProvider).Name);
			var number = DoubleFormatter.ReadSettings(settings)["X"];
			Assert.Equal(NumberStyles.Integer, number.NumberStyle);
			Assert.Equal(Inv, number.FormatProvider);
			var date = DateTimeFormatter.ReadSettings(settings)["Day"];
			Assert.Equal(DateTimeStyles.AssumeUniversal, date.DateTimeStyle);
			Assert.Null(date.FormatProvider);
			Assert.Single(LengthFormatter.ReadSettings(settings));
		}
	}
}
