// Part 005: imports a CSD XML file and a time-dependent datum file (TDTD XML) into a SQLite database, releasing the
// ellipsoids that the TDTD import reads, and prints the dynamic datums with their displacement models and transformations.
using System;
using System.IO;
using System.Linq;
using Brimeto.Geospatial.Cscm;
using Brimeto.Geospatial.Cscm.ObjectModel;

namespace Example {
	static class CscmTdtdExample {
		public static int Run( string[] args ) {
			// The four arguments are the subcommand name, the CSD file, the TDTD file and the
			// database.
			if( args.Length < 4 ) {
				Console.Error.WriteLine( "usage: example cscm-tdtd CSD.xml TDTD.xml DB.sqlite" );
				return 2;
			}
			using( var db = CscmExample.Open( args[3] ) ) {
				db.EnsureCreated();
				var service = new ComponentService( db );
				using( var xml = File.OpenRead( args[1] ) )
					service.UpdateFromCsdXml( xml, "cscm-tdtd example", Environment.UserName );
				// The TDTD import names ellipsoids by their released components.
				service.ComponentFilter = null;
				// ToArray reads the ellipsoids right away, while the filter is still null, so the
				// Released filter set on the next line has no bearing on which ellipsoids are
				// saved.
				var ellipsoids = service.ListComponents<Ellipsoid>().ToArray();
				// This filter stays in force through the save and the TDTD import, and is cleared
				// again before the listings.
				service.ComponentFilter = new ComponentFilter { ComponentStatus = ComponentStatus.Released };
				service.SaveComponents( ellipsoids, "released for the TDTD import", Environment.UserName );
				using( var xml = File.OpenRead( args[2] ) )
					service.UpdateFromTdtdXml( xml, "cscm-tdtd example", Environment.UserName );
				service.ComponentFilter = null;

				// The time-dependent transformations are read once and then searched for each
				// datum in the loop below.
				var transformations = service.ListComponents<DatumTransformation>().Where( dt => dt.TransformationType == TransformationType.TimeDependent ).ToList();
				// This sorted list is also used to name each transformation's target, so a target
				// that is not one of these dynamic datums prints an empty name.
				var datums = service.ListComponents<Datum>().Where( d => d.IsDynamic ).OrderBy( d => d.ComponentID ).ToList();
				Console.WriteLine( "Dynamic datums ({0}):", datums.Count );
				foreach( var d in datums ) {
					var epsg = service.ListAliases<Datum>( Authority.EPSG, null, d.ComponentID ).Select( aa => aa.AliasID );
					// {0,-15} pads the ID to 15 characters; when the ellipsoid is not found, ?.
					// leaves its name empty.
					Console.WriteLine( "  {0,-15} {1}, epoch {2}, ellipsoid {3}{4}", d.ComponentID, d.Name, d.ReferenceEpoch,
						service.GetComponent<Ellipsoid>( d.EllipsoidID )?.Name, epsg.Any() ? " [" + string.Join( ", ", epsg ) + "]" : "" );
					// A datum without displacement models has null IDs, which is read here as an
					// empty list.
					foreach( var id in d.DisplacementModelIDs ?? new System.Collections.Generic.List<string>() ) {
						var dm = service.GetComponent<DisplacementModel>( id );
						Console.WriteLine( "    displacement model {0}: {1}, {2}", dm.Name, dm.DisplacementType, dm.FileName );
					}
					// Only the transformations that start from this datum are printed under it.
					foreach( var dt in transformations.Where( dt => dt.FromDatumID == d.ComponentID ) )
						Console.WriteLine( "    {0} to {1}: {2}", dt.ComponentID, datums.FirstOrDefault( o => o.ComponentID == dt.ToDatumID )?.Name, dt.Name );
				}
			}
			return 0;
		}
	}
}
