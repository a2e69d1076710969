// Part 005: builds the coordinate system information blob (CSIB) of a zone, datum and geoid held in a
// SQLite database that the cscm example filled, prints its length and what CsibReader read back.
using System;
using System.Diagnostics;
using Brimeto.Geospatial.Cscm;

namespace Example {
	static class CsibExample {
		public static int Run( string[] args ) {
			if( args.Length < 4 ) {
				Console.Error.WriteLine( "usage: example csib DB.sqlite ZONE DATUM [GEOID]   (ZONE may be \"\" for none)" );
				return 2;
			}
			using( var db = CscmExample.Open( args[1] ) ) {
				var service = new ComponentService( db );
				var csib = service.GetCSIB( args[2], args[3], args.Length > 4 ? args[4] : null, null, null );
				Console.WriteLine( "CSIB: {0} bytes", csib.Length );
				var listener = new TextWriterTraceListener( Console.Out );
				Trace.Listeners.Add( listener );
				service.DumpCSIB( (byte[])(Array)csib );
				Trace.Listeners.Remove( listener );
				listener.Flush();
			}
			return 0;
		}
	}
}
