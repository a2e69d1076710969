/*
 * Interim copy of the three general helpers that Formatting/* and Angle.cs call, taken unchanged
 * from Extensions.cs (GetValueOrDefault, Near for doubles) and Extensions.2.cs (ForEach over
 * key-value pairs) while those two files stay out of the build. Delete this file when they join
 * it; the compiler then reports these members as defined twice.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Fusion
{
	public static partial class Extensions
	{
		/// <summary>
		///   Searches for a matching dictionary key, and if none is found returns the default
		///   value for the type.
		/// </summary>
		public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
		{
			TValue value;
			return key != null && dictionary.TryGetValue(key, out value) ? value : default(TValue);
		}

		/// <summary>
		///   Determines whether two double-precision floating-point numbers are near, using a
		///   units in the last place (ULP) representational error threshold.
		/// </summary>
		/// <param name="allowedErrorInUnitsInLastPlace">The allowed error.</param>
		/// <remarks>
		///   <see href="http://www.gamedev.net/topic/571444-comparing-real-numbers/#entry4663533"
		////>
		/// </remarks>
		public static bool Near(this double value1, double value2, int allowedErrorInUnitsInLastPlace = 10)
		{
			var firstBits = new DoubleBits(value1).Bits;
			if (firstBits < 0)
			{
				firstBits = Int64.MinValue - firstBits;
			}
			var secondBits = new DoubleBits(value2).Bits;
			if (secondBits < 0)
			{
				secondBits = Int64.MinValue - secondBits;
			}
			var difference = firstBits - secondBits;
			return difference > Int64.MinValue && Math.Abs(difference) < allowedErrorInUnitsInLastPlace;
		}

		[StructLayout(LayoutKind.Explicit, Size = 8)]
		private struct DoubleBits
		{
			#region - Fields -
			[FieldOffset(0)]
			public Double Value;
			[FieldOffset(0)]
			public Int64 Bits;
			#endregion

			#region - Constructors -
			public DoubleBits(double value)
				: this()
			{
				Value = value;
			}
			#endregion
		}

		/// <summary>
		///   Performs the specified action on the key and value of each pair in the sequence.
		/// </summary>
		public static void ForEach<TKey, TValue>(this IEnumerable<KeyValuePair<TKey, TValue>> sequence, Action<TKey, TValue> action)
		{
			if (action == null)
			{
				throw new ArgumentNullException("action");
			}
			foreach (var pair in sequence)
			{
				action(pair.Key, pair.Value);
			}
		}
	}
}
