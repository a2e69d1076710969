/*
 * Checks unit conversion and comparison for Length, Area, Volume, Mass and Force, plus Angle
 * rounding. Each conversion theory takes one unit and its size in the type's base unit
 * (millimeters, square or cubic millimeters, kilograms, newtons) and tests both directions. From
 * must yield that factor in the base unit. The constructor, which takes base units, must convert
 * back through To. The other tests cover ordering operators, equality, IComparable and snapping an
 * angle to a step.
 */
using System;
using Xunit;

namespace Fusion.Tests
{
	public class QuantityTests
	{
		[Theory]
		[InlineData(LengthUnit.Millimeter, 1)]
		[InlineData(LengthUnit.Centimeter, 10)]
		[InlineData(LengthUnit.Meter, 1000)]
		[InlineData(LengthUnit.Kilometer, 1e6)]
		[InlineData(LengthUnit.Inch, 25.4)]
		[InlineData(LengthUnit.Foot, 304.8)]
		[InlineData(LengthUnit.Yard, 914.4)]
		[InlineData(LengthUnit.Mile, 1609344)]
		[InlineData(LengthUnit.USSurveyInch, 25.4000508001016)]
		[InlineData(LengthUnit.USSurveyFoot, 304.800609601219)]
		[InlineData(LengthUnit.USSurveyYard, 914.401828803658)]
		[InlineData(LengthUnit.USSurveyMile, 1609347.21869444)]
		public void LengthUnits(LengthUnit unit, double millimeters)
		{
			// The third argument is a count of decimal places; 8 matches the most decimals any
			// factor here is written with, the survey mile's.
			Assert.Equal(millimeters, Length.From(1, unit).Millimeters, 8);
			// Round trip: for Foot, 609.6 mm must convert back to exactly 2 feet to 12 places.
			Assert.Equal(2, new Length(2 * millimeters).To(unit), 12);
		}

		[Theory]
		[InlineData(AreaUnit.SquareMillimeter, 1)]
		[InlineData(AreaUnit.SquareCentimeter, 100)]
		[InlineData(AreaUnit.SquareMeter, 1e6)]
		[InlineData(AreaUnit.SquareInch, 645.16)]
		[InlineData(AreaUnit.SquareFoot, 92903.04)]
		[InlineData(AreaUnit.SquareYard, 836127.36)]
		public void AreaUnits(AreaUnit unit, double squareMillimeters)
		{
			Assert.Equal(squareMillimeters, Area.From(1, unit).SquareMillimeters, 6);
			Assert.Equal(2, new Area(2 * squareMillimeters).To(unit), 12);
		}

		[Theory]
		[InlineData(VolumeUnit.CubicMillimeter, 1)]
		[InlineData(VolumeUnit.CubicCentimeter, 1e3)]
		[InlineData(VolumeUnit.CubicMeter, 1e9)]
		[InlineData(VolumeUnit.CubicInch, 16387.064)]
		[InlineData(VolumeUnit.CubicFoot, 28316846.592)]
		[InlineData(VolumeUnit.CubicYard, 764554857.984)]
		[InlineData(VolumeUnit.Liter, 1e6)]
		[InlineData(VolumeUnit.Gallon, 3785411.784)]
		public void VolumeUnits(VolumeUnit unit, double cubicMillimeters)
		{
			// Only 3 places here, because a cubic yard is about 7.6e8 mm³ and a double keeps few
			// digits after the point at that size.
			Assert.Equal(cubicMillimeters, Volume.From(1, unit).CubicMillimeters, 3);
			Assert.Equal(2, new Volume(2 * cubicMillimeters).To(unit), 12);
		}

		[Theory]
		[InlineData(MassUnit.Kilogram, 1)]
		[InlineData(MassUnit.Tonne, 1000)]
		[InlineData(MassUnit.Pound, 0.45359237)]
		[InlineData(MassUnit.ShortTon, 907.18474)]
		[InlineData(MassUnit.Ounce, 0.028349523125)]
		[InlineData(MassUnit.Milligram, 1e-6)]
		[InlineData(MassUnit.Gram, 1e-3)]
		public void MassUnits(MassUnit unit, double kilograms)
		{
			Assert.Equal(kilograms, Mass.From(1, unit).Kilograms, 12);
			Assert.Equal(2, new Mass(2 * kilograms).To(unit), 12);
		}

		[Theory]
		[InlineData(ForceUnit.Newton, 1)]
		[InlineData(ForceUnit.Decanewton, 10)]
		[InlineData(ForceUnit.Kilonewton, 1000)]
		[InlineData(ForceUnit.PoundForce, 4.4482216152605)]
		[InlineData(ForceUnit.KiloPound, 4448.2216152605)]
		[InlineData(ForceUnit.KilogramForce, 9.80665)]
		[InlineData(ForceUnit.TonneForce, 9806.65)]
		public void ForceUnits(ForceUnit unit, double newtons)
		{
			Assert.Equal(newtons, Force.From(1, unit).Newtons, 9);
			Assert.Equal(2, new Force(2 * newtons).To(unit), 12);
		}

		[Fact]
		public void Comparison()
		{
			var inch = Length.From(1, LengthUnit.Inch);
			var foot = Length.From(1, LengthUnit.Foot);
			// Inch and foot differ, so every ordering operator and != must agree on the same pair.
			Assert.True(inch < foot && foot > inch && inch <= foot && foot >= inch && inch != foot);
			// Equal across units because both sides convert to 1000 mm.
			Assert.True(Length.From(1, LengthUnit.Meter) == Length.From(100, LengthUnit.Centimeter));
			// The object overload returns exactly -1 for a smaller value, not just any negative
			// number.
			Assert.Equal(-1, inch.CompareTo((object)foot));
			// The constructor takes millimeters, so negating one inch must give -25.4 mm.
			Assert.Equal(new Length(-25.4), -inch);
			// Each cast routes through the non-generic IComparable, which must return exactly 1 or
			// -1 for these pairs.
			Assert.Equal(1, ((IComparable)Area.From(1, AreaUnit.SquareMeter)).CompareTo(Area.From(1, AreaUnit.SquareFoot)));
			Assert.Equal(1, ((IComparable)Volume.From(1, VolumeUnit.Liter)).CompareTo(Volume.From(1, VolumeUnit.CubicInch)));
			Assert.Equal(-1, ((IComparable)Mass.From(1, MassUnit.Pound)).CompareTo(Mass.From(1, MassUnit.Kilogram)));
			Assert.Equal(-1, ((IComparable)Force.From(1, ForceUnit.PoundForce)).CompareTo(Force.From(1, ForceUnit.KilogramForce)));
			// CompareTo(object) rejects anything that is not a Length, here a plain double.
			Assert.Throws<ArgumentException>(() => inch.CompareTo((object)1.0));
			// NaN lengths are unequal, as with double NaN.
			Assert.False(new Length(double.NaN).Equals(new Length(double.NaN)));
		}

		[Theory]
		[InlineData(RoundingMode.Nearest, 37, 30)]
		[InlineData(RoundingMode.Nearest, 37.5, 45)]
		[InlineData(RoundingMode.Up, 31, 45)]
		[InlineData(RoundingMode.Down, 44, 30)]
		public void AngleRoundsToPrecision(RoundingMode mode, double degrees, double expected)
		{
			// Snaps to a multiple of 15: 37 is 2.47 steps so Nearest gives 30, 37.5 is exactly 2.5
			// steps and goes up to 45, Up takes 31 to 45 and Down takes 44 to 30.
			Assert.Equal(expected, Angle.Round(new Angle(degrees), new Angle(15), mode).Degrees, 9);
		}
	}
}
