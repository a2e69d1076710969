/*
 * Base for formatters of quantities that carry a unit enum. Subclasses implement formatting and
 * parsing against a UnitSymbols table, and the sealed single-argument overloads route through
 * UnitSymbols.Default. The object-typed overloads box and unbox around the typed ones. Unit and
 * FormatUnit are stored under '.Unit' and '.FormatUnit' key suffixes, and each is written only
 * when it differs from the caller's default.
 */
using System;
using System.Collections.Generic;

namespace Fusion.Formatting
{
	public abstract class QuantityFormatter<TQuantity, TQuantityUnit> : Formatter<TQuantity>, IQuantityFormatter where TQuantityUnit : struct
	{
		public abstract string ToString(TQuantity value, UnitSymbols symbols);
		public abstract bool TryParse(string text, UnitSymbols symbols, out TQuantity value);

		public QuantityFormatter(TQuantityUnit unit, TQuantityUnit formatUnit, string formatString, IFormatProvider formatProvider) : base(formatString, formatProvider)
		{
			Unit = unit;
			FormatUnit = formatUnit;
		}
		public TQuantityUnit Unit
		{
			get;
			private set;
		}
		public TQuantityUnit FormatUnit
		{
			get;
			private set;
		}

		/// <summary>
		/// This is sealed so that subclasses implement only the symbol-aware overloads, and plain
		/// calls always use the shared Default table.
		/// </summary>
		public sealed override string ToString(TQuantity value)
		{
			return ToString(value, UnitSymbols.Default);
		}
		public string ToString(object value, UnitSymbols symbols)
		{
			// A null object formats as default(TQuantity), while a non-null object of another type
			// makes the cast throw InvalidCastException.
			return ToString(value == null ? default(TQuantity) : (TQuantity)value, symbols);
		}
		public sealed override bool TryParse(string text, out TQuantity value)
		{
			return TryParse(text, UnitSymbols.Default, out value);
		}
		public bool TryParse(string text, UnitSymbols symbols, out object value)
		{
			TQuantity typedValue;
			if (TryParse(text, symbols, out typedValue))
			{
				value = typedValue;
				return true;
			}
			// On failure the out value is the boxed default(TQuantity) rather than null.
			value = default(TQuantity);
			return false;
		}

		protected static TQuantityUnit ReadUnit(string name, IDictionary<string, string> settings, TQuantityUnit defaultValue)
		{
			return ReadEnum(name + ".Unit", settings, defaultValue);
		}
		protected static TQuantityUnit ReadFormatUnit(string name, IDictionary<string, string> settings, TQuantityUnit defaultValue)
		{
			return ReadEnum(name + ".FormatUnit", settings, defaultValue);
		}
		protected void WriteUnit(string name, IDictionary<string, string> settings, TQuantityUnit defaultValue)
		{
			// The == operator is not available on a struct-constrained type parameter, so Equals
			// compares the boxed enum values.
			if (!Unit.Equals(defaultValue))
				settings[name + ".Unit"] = Unit.ToString();
		}
		protected void WriteFormatUnit(string name, IDictionary<string, string> settings, TQuantityUnit defaultValue)
		{
			if (!FormatUnit.Equals(defaultValue))
				settings[name + ".FormatUnit"] = FormatUnit.ToString();
		}
	}
}
