// Part 005: imports a CSD XML file into a SQLite database and prints the components it holds, by type.
using System;
using System.IO;
using System.Linq;
using Brimeto.Geospatial.Cscm;
using Brimeto.Geospatial.Cscm.ObjectModel;
using Microsoft.EntityFrameworkCore;

namespace Example {
	static class CscmExample {
		public static int Run( string[] args ) {
			// args[0] holds the subcommand name that Program switched on, so the XML file is
			// args[1] and the database is args[2]; with fewer than three arguments the usage goes
			// to standard error and 2 is returned, the exit code each example uses for bad
			// arguments.
			if( args.Length < 3 ) {
				Console.Error.WriteLine( "usage: example cscm FILE.xml DB.sqlite" );
				return 2;
			}
			using( var db = Open( args[2] ) ) {
				// EnsureCreated creates the database and its schema when they do not exist yet, so
				// a new file can be named.
				db.EnsureCreated();
				var service = new ComponentService( db );
				// The XML stream is closed as soon as the import returns, before anything is
				// listed.
				using( var xml = File.OpenRead( args[1] ) )
					service.UpdateFromCsdXml( xml, "cscm example", Environment.UserName );
				service.ComponentFilter = null;
				var version = service.GetVersionInfo();
				// GetVersionInfo may return null; the ?. operators then print empty fields instead
				// of throwing.
				Console.WriteLine( "CSD version {0}, database version {1}", version?.Version, version?.DatabaseVersion );
				Print( "Ellipsoids", service.ListComponents<Ellipsoid>(), service );
				Print( "Geoids", service.ListComponents<Geoid>(), service );
				Print( "Datums", service.ListComponents<Datum>(), service );
				Print( "Datum transformations", service.ListComponents<DatumTransformation>(), service );
				Print( "Zone groups", service.ListComponents<ZoneGroup>(), service );
				Print( "Zones", service.ListComponents<Zone>(), service );
			}
			return 0;
		}

		// The SQLite database in FILE, through part 005's context.
		public static CscmDbContext Open( string file ) {
			// The connection string is built by concatenation, so the file "cscm.sqlite" gives
			// "Data Source=cscm.sqlite"; the cscm-tdtd and csib examples open their databases
			// through this method too.
			return new CscmDbContext( new DbContextOptionsBuilder<CscmDbContext>().UseSqlite( "Data Source=" + file ).Options );
		}

		static void Print<T>( string title, System.Collections.Generic.IEnumerable<T> components, ComponentService service ) where T : ComponentBase {
			// The components are sorted by ID and copied into a list, so the count in the heading
			// matches the lines printed below it.
			var list = components.OrderBy( cc => cc.ComponentID ).ToList();
			Console.WriteLine( "{0} ({1}):", title, list.Count );
			foreach( var cc in list ) {
				var epsg = service.ListAliases( cc.Type, cc.ComponentID ).Where( aa => aa.AliasAuthority == "EPSG" ).Select( aa => aa.AliasID );
				// Only transformations and zones get an extra word, with a leading space; for
				// every other type it stays empty.
				var extra = cc is DatumTransformation dt ? " " + dt.TransformationType
					: cc is Zone z ? " " + z.ProjectionType : "";
				// {0,-14} pads the ID on the right to 14 characters, so an ID of 5 characters is
				// followed by 9 spaces; the EPSG aliases, as " [A, B]", are appended only when at
				// least one exists.
				Console.WriteLine( "  {0,-14} {1}{2}{3}", cc.ComponentID, cc.Name, extra, epsg.Any() ? " [" + string.Join( ", ", epsg ) + "]" : "" );
			}
		}
	}
}
