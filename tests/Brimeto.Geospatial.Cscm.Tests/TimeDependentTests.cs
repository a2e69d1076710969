/*
 * Tests the import of a TDTD after the test CSD, its dump and re-import, the RFTIB blob built
 * between two datums and its traced dump, the import of tectonic plate GML, and the listing of
 * components at a position. The constructor opens an in-memory store and writes a displacement
 * model file and an EPSG polygon file into a new temporary geodata folder; Dispose closes the
 * store and deletes the folder. Import is the shared setup and keeps its order: CSD, ellipsoids
 * saved under a Released filter, geodata path, TDTD, then the filter cleared.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Brimeto.Geospatial.Cscm;
using Brimeto.Geospatial.Cscm.ObjectModel;
using Microsoft.Data.Sqlite;
using Xunit;
using static Brimeto.Geospatial.Cscm.Tests.Store;

namespace Brimeto.Geospatial.Cscm.Tests {
	public class TimeDependentTests : IDisposable {
		readonly SqliteConnection connection = new SqliteConnection( "Data Source=:memory:" );
		readonly IComponentService service;
		/// <summary>
		/// A new, uniquely named folder for each test instance, so the fixed file names written
		/// into it don't collide between tests.
		/// </summary>
		readonly string geodata = Directory.CreateTempSubdirectory( "cscm-td" ).FullName;

		// A tectonic displacement model of two plates, and the EPSG polygon of the NZGD2000 area (a triangle in its box).
		const string Displacement = @"<DisplacementModel><TectonicModel><Plates>
 <Plate><Name>Pacific</Name><Abbreviation>PA</Abbreviation><SystemID>1</SystemID>
  <CartesianRotations><RotationX>-0.41</RotationX><RotationY>1.02</RotationY><RotationZ>-2.1</RotationZ></CartesianRotations></Plate>
 <Plate><Name>Australia</Name><Abbreviation>AU</Abbreviation><SystemID>2</SystemID></Plate>
</Plates></TectonicModel></DisplacementModel>";
		/// <summary>
		/// Positions are latitude then longitude: the triangle's corners are (-47, 166), (-34, 172)
		/// and (-47, 179), inside the box from -47 to -34 and from 166 to 179.
		/// </summary>
		const string EpsgPolygon = @"<?xml version='1.0'?><gml:Polygon xmlns:gml='http://www.opengis.net/gml/3.2' gml:id='a3973'><gml:exterior><gml:LinearRing>
 <gml:pos>-47 166</gml:pos><gml:pos>-34 172</gml:pos><gml:pos>-47 179</gml:pos><gml:pos>-47 166</gml:pos></gml:LinearRing></gml:exterior></gml:Polygon>";
		// A plate whose ring, in latitude and longitude, crosses 180 degrees.
		const string PlateGml = @"<Plate xmlns:gml='http://www.opengis.net/gml/3.2' gml:id='PA'>
 <gml:identifier codeSpace='PeterBird'>PeterBird:PA</gml:identifier><gml:name>Pacific</gml:name>
 <gml:Polygon gml:id='PA.1'><gml:exterior><gml:LinearRing><gml:posList>-20 175 -20 -175 20 -175 20 175 -20 175</gml:posList></gml:LinearRing></gml:exterior></gml:Polygon>
</Plate>";
		// A plate whose ring goes west around the south pole, crossing 180 degrees once.
		const string AntarcticGml = @"<Plate xmlns:gml='http://www.opengis.net/gml/3.2' gml:id='AN'>
 <gml:identifier codeSpace='PeterBird'>PeterBird:AN</gml:identifier><gml:name>Antarctica</gml:name>
 <gml:Polygon gml:id='AN.1'><gml:exterior><gml:LinearRing><gml:posList>-60 -175 -60 175 -60 90 -60 0 -60 -90 -60 -175</gml:posList></gml:LinearRing></gml:exterior></gml:Polygon>
</Plate>";

		public TimeDependentTests() {
			connection.Open();
			service = NewService( connection );
			// The assertions on the tectonic model and on area 3973 rely on the TDTD import
			// finding these files under these names in the geodata path.
			File.WriteAllText( Path.Combine( geodata, "pb2002.xml" ), Displacement );
			File.WriteAllText( Path.Combine( geodata, "EPSGPolygon_3973_1.xml" ), EpsgPolygon );
		}

		public void Dispose() {
			connection.Dispose();
			Directory.Delete( geodata, true );
		}

		// Imports the CSD, releases its ellipsoids as a user would, then imports the TDTD.
		static void Import( IComponentService s, string geodata, string tdtd = null ) {
			ImportCsd( s );
			var ellipsoids = s.ListComponents<Ellipsoid>().ToArray();
			// The Released filter stays in force for the ellipsoid save and for the TDTD import;
			// it is cleared only after both.
			s.ComponentFilter = new ComponentFilter { ComponentStatus = ComponentStatus.Released };
			s.SaveComponents( ellipsoids, "released", "tester" );
			s.GeodataFilesPath = geodata;
			s.UpdateFromTdtdXml( Text( tdtd ?? File.ReadAllText( Path.Combine( Data, "tdtd.xml" ) ) ), "tdtd", "tester" );
			s.ComponentFilter = null;
		}

		/// <summary>
		/// Replaces the filter with one for the given position and returns the IDs in listing
		/// order; the filter is left set until the next call replaces it.
		/// </summary>
		string[] At<T>( double lat, double lon ) where T : ComponentBase, new() {
			service.ComponentFilter = new ComponentFilter { LatLon = new LatLon { Lat = lat, Lon = lon } };
			return service.ListComponents<T>().Select( c => c.ComponentID ).ToArray();
		}

		/// <summary>
		/// The listener is removed in finally, so an action that throws does not leave it attached
		/// to the trace that every test shares.
		/// </summary>
		static string Log( Action action ) {
			var writer = new StringWriter();
			var listener = new TextWriterTraceListener( writer );
			Trace.Listeners.Add( listener );
			try {
				action();
			} finally {
				Trace.Listeners.Remove( listener );
			}
			return writer.ToString();
		}

		[Fact]
		public void TdtdImportStoresDatumsModelsTransformationsAndAliases() {
			Import( service, geodata );
			var nz = service.GetComponent<Datum>( "Brimeto:900002" );
			Assert.True( nz.IsDynamic );
			Assert.Equal( new object[] { "Brimeto:1", 2000.0, "Realization: NZGD2000, Default: true" }, new object[] { nz.EllipsoidID, nz.ReferenceEpoch, nz.OtherInfo } );
			Assert.Equal( new[] { "Brimeto:900010" }, nz.DisplacementModelIDs );
			Assert.Equal( DisplacementType.Tectonic, service.GetComponent<DisplacementModel>( "Brimeto:900010" ).DisplacementType );
			// The EPSG and ISO codes are the datum's aliases.
			Assert.Equal( "Brimeto:900002", service.GetComponentByAlias<Datum>( "6167" ).ComponentID );
			// Sorted, so the check does not depend on the order in which the aliases are listed.
			Assert.Equal( new[] { "Brimeto:NZGD2000", "EPSG:6167" }, service.ListAliases<Datum>( componentId: "Brimeto:900002" ).Select( a => a.AliasID ).OrderBy( x => x ) );
			// The area of the datum's EPSG polygon file is stored, and the datum's extents name it.
			Assert.Equal( "urn:ogc:def:area:EPSG::3973", nz.Extents.AreaID );
			Assert.Contains( "gml:id='a3973'", service.GetAreaOfInterest( nz.Extents.AreaID ).GMLPolygon );
			// The identity is skipped, and so is a transformation whose source realization (ITRF2008) matches no datum.
			var dt = service.ListComponents<DatumTransformation>().Single( t => t.TransformationType == TransformationType.TimeDependent );
			// Only one TimeDependent transformation remains, and its parameters are held as
			// strings, hence "0.0024".
			Assert.Equal( new[] { "Brimeto:900020", "Brimeto:900001", "Brimeto:900002", "0.0024" }, new[] { dt.ComponentID, dt.FromDatumID, dt.ToDatumID, dt.Parameters["TranslationZ"] } );
		}

		[Fact]
		public void TdtdDumpImportsAgainToTheSameComponents() {
			Import( service, geodata );
			var xml = service.DumpToTdtdXml().OuterXml;
			Assert.Contains( "<SystemID>20</SystemID><SourceRealization>ITRF2014</SourceRealization><TargetRealization>NZGD2000</TargetRealization>", xml );
			using( var other = new SqliteConnection( "Data Source=:memory:" ) ) {
				other.Open();
				var copy = NewService( other );
				// The copy imports the dumped text with no geodata path; equal dumps show that the
				// XML carries everything the re-import needs.
				Import( copy, null, xml );
				Assert.Equal( xml, copy.DumpToTdtdXml().OuterXml );
			}
		}

		[Fact]
		public void RftibIsBuiltForTwoDatumsAndDumpedAndATruncatedOneIsReported() {
			Import( service, geodata );
			var rftib = (byte[])(Array)service.GetRFTIB( "Brimeto:900001", "Brimeto:900002" );
			var log = Log( () => service.DumpRFTIB( rftib ) );
			Assert.Contains( "datums: ITRF2014 to NZGD2000", log );
			Assert.Contains( "transformation: ITRF2014 to NZGD2000, flags: 0, reference epoch: 2000", log );
			Assert.Contains( "type: Tectonic, epochs: 1990, 2030", log );
			Assert.Contains( "position: To", log );
			Assert.Contains( "plate: Australia (AU), id 2", log );
			// Cutting the last three bytes leaves the Pacific plate readable but not the
			// Australian one: the dump traces what it read before it reports the short blob.
			log = Log( () => service.DumpRFTIB( rftib.Take( rftib.Length - 3 ).ToArray() ) );
			Assert.Contains( "plate: Pacific (PA), id 1", log );
			Assert.DoesNotContain( "plate: Australia", log );
			Assert.Contains( "RFTIB not read: the blob ends early", log );
		}

		[Fact]
		public void NoRftibForADatumWithNoTimeDependentTransformation() {
			// Adds a kinematic datum with SystemID 3 and no time-dependent transformation that
			// names it; the test expects it as Brimeto:900003.
			Import( service, geodata, File.ReadAllText( Path.Combine( Data, "tdtd.xml" ) ).Replace( "</KinematicDatums>",
				"<KinematicDatum><Name>GDA2020</Name><SystemID>3</SystemID><Realization>GDA2020</Realization></KinematicDatum></KinematicDatums>" ) );
			Assert.Null( service.GetRFTIB( "Brimeto:900001", "Brimeto:900003" ) );
		}

		[Fact]
		public void TectonicPlateGmlImportStoresItsAreaAndPlate() {
			// Only the file name of the given path is kept, both as FileName and as the polygon
			// file name.
			service.UpdateFromTectonicPlateGml( Text( PlateGml ), "/plates/PA.gml", "plates", "tester" );
			var plate = service.GetComponent<TectonicPlate>( "PeterBird:PA" );
			Assert.Equal( new[] { "Pacific", "PA.gml", "PA.gml", "PeterBird:PA", "Pacific" },
				new[] { plate.Name, plate.FileName, plate.Extents.PolygonFileName, plate.Extents.AreaID, plate.Extents.AreaName } );
			var aoi = service.ListAreasOfInterest().Single();
			Assert.Equal( new[] { "PeterBird:PA", "Pacific" }, new[] { aoi.AreaID, aoi.Name } );
			Assert.Contains( "xmlns:gml=\"http://www.opengis.net/gml/3.2\"", aoi.GMLPolygon );
		}

		[Fact]
		public void ComponentsAtAPositionFollowTheRingsOfTheirAreas() {
			Import( service, geodata );
			service.UpdateFromTectonicPlateGml( Text( PlateGml ), "PA.gml" );
			// The plate's ring crosses 180 degrees: points on both sides are inside, one just past its eastern edge is not.
			Assert.Single( At<TectonicPlate>( -15, -177 ) );
			Assert.Single( At<TectonicPlate>( 15, 177 ) );
			Assert.Empty( At<TectonicPlate>( 15, -174.9 ) );
			// A ring around the pole that goes west across 180 degrees holds the points south of it, at any longitude.
			service.UpdateFromTectonicPlateGml( Text( AntarcticGml ), "AN.gml" );
			// The ring sits at latitude -60, so -80 is inside at longitudes 100 and -100, and -50,
			// north of the ring, is not.
			Assert.Equal( new[] { "PeterBird:AN" }, At<TectonicPlate>( -80, 100 ) );
			Assert.Equal( new[] { "PeterBird:AN" }, At<TectonicPlate>( -80, -100 ) );
			Assert.Empty( At<TectonicPlate>( -50, 100 ) );
			// A datum follows its polygon, not its box: the second point is in the box, just outside the ring. The smallest comes first.
			Assert.Equal( new[] { "Brimeto:900002", "Brimeto:900001" }, At<Datum>( -44, 172 ) );
			// At latitude -35 the triangle's edges cross longitudes 166 + 6 × 12/13 ≈ 171.54 and
			// 172 + 7/13 ≈ 172.54, so 171.4 is in the box but west of the ring, and only
			// Brimeto:900001 still covers it.
			Assert.Equal( new[] { "Brimeto:900001" }, At<Datum>( -35, 171.4 ) );
		}
	}
}
