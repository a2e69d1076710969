/*
 * Helpers shared by the serializers for parsing angles and converting bytes.
 */
using System.IO;
using System.Globalization;
using Newtonsoft.Json;
using System;

namespace Brimeto.Geospatial.Cscm.Serializers
{
    static class SerializerUtilities
	{
        /// <summary>
        /// Expects "D M S" split by single spaces, with the sign taken from the degrees part: "-12
        /// 30 36" gives -12.51, and "-0 30 0" still gives -0.5.
        /// </summary>
        internal static double ConvertDMS(string dms)
        {
            string[] digits = dms.Split(" ".ToCharArray());
            double degrees = double.Parse(digits[0], CultureInfo.InvariantCulture);
            double minutes = double.Parse(digits[1], CultureInfo.InvariantCulture);
            double seconds = double.Parse(digits[2], CultureInfo.InvariantCulture);
            double direction = degrees < 0 || digits[0].StartsWith("-") ? -1 : 1;
            degrees *= direction;
            degrees += minutes / 60 + seconds / 3600;
            return degrees * direction;
        }

		/// <summary>
		/// Reinterprets each byte as signed, so 200 becomes -56.
		/// </summary>
		internal static sbyte[] ToSByteArray(this MemoryStream stream)
		{
			byte[] uBytes = stream.ToArray();
			var sBytes = new sbyte[uBytes.Length];
			for (int idx = 0; idx < uBytes.Length; idx++)
			{
				sBytes[idx] = unchecked((sbyte)uBytes[idx]);
			}
			return sBytes;
		}
	}
}
