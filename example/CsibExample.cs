// Part 005: builds the coordinate system information blob (CSIB) of a zone, datum and geoid held in a
// SQLite database that the cscm example filled, prints its length and what CsibReader read back.
using System;
using System.Diagnostics;
using Brimeto.Geospatial.Cscm;
using Microsoft.EntityFrameworkCore;

namespace Example {
	static class CsibExample {
		public static int Run( string[] args ) {
			if( args.Length < 4 ) {
				Console.Error.WriteLine( "usage: example csib DB.sqlite ZONE DATUM [GEOID]   (ZONE may be \"\" for none)" );
				return 2;
			}
			var options = new DbContextOptionsBuilder<CscmDbContext>().UseSqlite( "Data Source=" + args[1] ).Options;
			using( var db = new CscmDbContext( options ) ) {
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
