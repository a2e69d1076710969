/*
 * Holds the text used when quantities are written and read: unit symbols, separators, and the
 * words for zero, NaN and infinities. The constructor fills in default symbols, and every property
 * stays settable so callers can build their own tables. Two static instances with identical
 * content exist, and VolumeFormatter tells None apart from Default by reference, not by content.
 */
namespace Fusion.Formatting
{
	public sealed class UnitSymbols
	{
		/// <summary>
		/// Every string property is assigned here except Degree and Radian, which stay null;
		/// InchSymbolPlacement keeps its enum default.
		/// </summary>
		public UnitSymbols()
		{
			// With this single-space separator, a number 5 in cubic millimeters formats as '5
			// mm3'.
			SeparatorBetweenNumberAndUnitSymbol = " ";
			SeparatorBetweenFeetAndInches = string.Empty;
			SeparatorBetweenInchesAndFractions = string.Empty;
			// A null Zero means zero is formatted as an ordinary number, because VolumeFormatter
			// substitutes this text only when it is non-null.
			Zero = null;
			NaN = "NAN";
			// Infinity and PositiveInfinity differ: VolumeFormatter writes Infinity for positive
			// infinity but accepts either one when parsing.
			Infinity = "INF";
			PositiveInfinity = "+INF";
			NegativeInfinity = "-INF";

			Millimeter = "mm";
			Centimeter = "cm";
			Meter = "m";
			Inch = "in";
			Foot = "ft";
			Yard = "yd";
			Kilometer = "km";
			Mile = "mi";

			// These share their text with the international inch, foot, yard and mile symbols.
			USSurveyInch = "in";
			USSurveyFoot = "ft";
			USSurveyYard = "yd";
			USSurveyMile = "mi";

			// Exponents are plain digits appended to the symbol, not superscripts.
			SquareMillimeter = "mm2";
			SquareCentimeter = "cm2";
			SquareMeter = "m2";
			SquareInch = "in2";
			SquareFoot = "ft2";
			SquareYard = "yd2";

			CubicMillimeter = "mm3";
			CubicCentimeter = "cm3";
			CubicMeter = "m3";
			CubicInch = "in3";
			CubicFoot = "ft3";
			CubicYard = "yd3";
			Liter = "l";
			Gallon = "gal";

			Kilogram = "kg";
			Tonne = "t";
			// TonneCapitalized uses a capital T, matching the 'T/m3' used for TonsPerCubicMeter.
			TonneCapitalized = "T";
			Pound = "lb";
			ShortTon = "sh tn";
			Ounce = "oz";
			Milligram = "mg";
			Gram = "g";

			Newton = "N";
			Decanewton = "daN";
			Kilonewton = "kN";
			PoundForce = "lbf";
			KiloPound = "kip";
			KilogramForce = "kgf";

			Percent = "%";
			Permille = "‰";

			KilogramsPerCubicMeter = "kg/m3";
			TonsPerCubicMeter = "T/m3";
			NewtonsPerCubicMeter = "N/m3";
			KilonewtonsPerCubicMeter = "kN/m3";
			PoundForcePerCubicFoot = "lbf/ft3";

			Length4Millimeter = "mm4";
			Length4Centimeter = "cm4";
			Length4Inch = "in4";

			WarpingMillimeter = "mm6";
			WarpingCentimeter = "cm6";
			WarpingInch = "in6";
		}

		/// <summary>
		/// Because the properties are settable, changing this shared instance changes the output of
		/// every call that falls back to Default.
		/// </summary>
		public static readonly UnitSymbols Default = new UnitSymbols();
		/// <summary>
		/// This has the same content as Default but is a distinct instance. Passing it drops the
		/// separator and unit symbol in VolumeFormatter, while its Zero, NaN and infinity texts
		/// still apply.
		/// </summary>
		public static readonly UnitSymbols None = new UnitSymbols();

		public string SeparatorBetweenNumberAndUnitSymbol
		{
			get;
			set;
		}
		public string SeparatorBetweenFeetAndInches
		{
			get;
			set;
		}
		public string SeparatorBetweenInchesAndFractions
		{
			get;
			set;
		}
		public InchSymbolPlacement InchSymbolPlacement
		{
			get;
			set;
		}
		public string Zero
		{
			get;
			set;
		}
		public string NaN
		{
			get;
			set;
		}
		public string Infinity
		{
			get;
			set;
		}
		public string PositiveInfinity
		{
			get;
			set;
		}
		public string NegativeInfinity
		{
			get;
			set;
		}
		public string Millimeter
		{
			get;
			set;
		}
		public string Centimeter
		{
			get;
			set;
		}
		public string Meter
		{
			get;
			set;
		}
		public string Inch
		{
			get;
			set;
		}
		public string Foot
		{
			get;
			set;
		}
		/// <summary>
		/// This is not set by the constructor, so it is null unless a caller assigns it.
		/// </summary>
		public string Degree
		{
			get;
			set;
		}
		public string Radian
		{
			get;
			set;
		}
		public string Yard
		{
			get;
			set;
		}
		public string Kilometer
		{
			get;
			set;
		}
		public string Mile
		{
			get;
			set;
		}
		public string USSurveyInch
		{
			get;
			set;
		}
		public string USSurveyFoot
		{
			get;
			set;
		}
		public string USSurveyYard
		{
			get;
			set;
		}
		public string USSurveyMile
		{
			get;
			set;
		}
		public string SquareMillimeter
		{
			get;
			set;
		}
		public string SquareCentimeter
		{
			get;
			set;
		}
		public string SquareMeter
		{
			get;
			set;
		}
		public string SquareInch
		{
			get;
			set;
		}
		public string SquareFoot
		{
			get;
			set;
		}
		public string SquareYard
		{
			get;
			set;
		}
		public string CubicMillimeter
		{
			get;
			set;
		}
		public string CubicCentimeter
		{
			get;
			set;
		}
		public string CubicMeter
		{
			get;
			set;
		}
		public string CubicInch
		{
			get;
			set;
		}
		public string CubicFoot
		{
			get;
			set;
		}
		public string CubicYard
		{
			get;
			set;
		}
		public string Liter
		{
			get;
			set;
		}
		public string Gallon
		{
			get;
			set;
		}
		public string Kilogram
		{
			get;
			set;
		}
		public string Tonne
		{
			get;
			set;
		}
		public string TonneCapitalized
		{
			get;
			set;
		}
		public string Pound
		{
			get;
			set;
		}
		public string ShortTon
		{
			get;
			set;
		}
		public string Ounce
		{
			get;
			set;
		}
		public string Milligram
		{
			get;
			set;
		}
		public string Gram
		{
			get;
			set;
		}
		public string Newton
		{
			get;
			set;
		}
		public string Decanewton
		{
			get;
			set;
		}
		public string Kilonewton
		{
			get;
			set;
		}
		public string PoundForce
		{
			get;
			set;
		}
		public string KiloPound
		{
			get;
			set;
		}
		public string KilogramForce
		{
			get;
			set;
		}
		public string Percent
		{
			get;
			set;
		}
		public string Permille
		{
			get;
			set;
		}
		public string KilogramsPerCubicMeter
		{
			get;
			set;
		}
		public string TonsPerCubicMeter
		{
			get;
			set;
		}
		public string NewtonsPerCubicMeter
		{
			get;
			set;
		}
		public string KilonewtonsPerCubicMeter
		{
			get;
			set;
		}
		public string PoundForcePerCubicFoot
		{
			get;
			set;
		}
		public string Length4Millimeter
		{
			get;
			set;
		}
		public string Length4Centimeter
		{
			get;
			set;
		}
		public string Length4Inch
		{
			get;
			set;
		}
		public string WarpingMillimeter
		{
			get;
			set;
		}
		public string WarpingCentimeter
		{
			get;
			set;
		}
		public string WarpingInch
		{
			get;
			set;
		}
	}
}
