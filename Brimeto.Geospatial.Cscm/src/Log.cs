/*
 * Plain trace writer for the serializers' diagnostic lines: each call writes one line to
 * System.Diagnostics.Trace, formatted with the invariant culture when arguments are given.
 */
using System.Diagnostics;
using System.Globalization;

namespace Brimeto.Geospatial.Cscm
{
    internal static class Log
    {
        internal static void Write(string format, params object[] args)
        {
            Trace.WriteLine(args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args));
        }
    }
}
