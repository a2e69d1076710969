using System;
using System.IO;
using System.Text;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;

namespace Brimeto.Geospatial.Cscm.Tests {
	// The setup that the test classes share: a store on an open SQLite connection, and the import of the test CSD.
	static class Store {
		internal static readonly string Data = Path.Combine( AppContext.BaseDirectory, "Data" );
		internal static readonly string Csd = File.ReadAllText( Path.Combine( Data, "csd.xml" ) );

		internal static IComponentService NewService( SqliteConnection connection, IDateTimeNow now = null ) {
			var db = new CscmDbContext( new DbContextOptionsBuilder<CscmDbContext>().UseSqlite( connection ).Options );
			db.EnsureCreated();
			return new ComponentService( db, now );
		}

		internal static Stream Text( string text ) {
			return new MemoryStream( Encoding.UTF8.GetBytes( text ) );
		}

		// Imports a CSD, the test one unless another is given, and clears the filter that the import leaves.
		internal static void ImportCsd( IComponentService service, string csd = null ) {
			service.UpdateFromCsdXml( Text( csd ?? Csd ), "import", "tester" );
			service.ComponentFilter = null;
		}
	}
}
