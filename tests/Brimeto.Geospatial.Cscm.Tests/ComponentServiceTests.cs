/*
 * Tests a component service for coordinate system components (ellipsoids, geoids, datums,
 * transformations, zones and zone groups) stored in SQLite. Each test gets its own in-memory
 * database, opened in the constructor and closed in Dispose, plus a service over it with a fixed
 * clock. Most tests first load the sample CSD through the Store helpers, then read back
 * components, aliases, extents, files and version info. Others dump the store to CSD XML and
 * import it into a second database to compare the two. Variants of the sample are made by string
 * replacement on its XML.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Brimeto.Geospatial.Cscm;
using Brimeto.Geospatial.Cscm.ObjectModel;
using Brimeto.Geospatial.Cscm.StorageModel;
using Microsoft.Data.Sqlite;
using Xunit;
using static Brimeto.Geospatial.Cscm.Tests.Store;

namespace Brimeto.Geospatial.Cscm.Tests {
	public class ComponentServiceTests : IDisposable {
		/// <summary>
		/// A clock that always answers the same UTC time, so the ModifiedOn of saved version info
		/// can be compared exactly.
		/// </summary>
		class FixedNow : IDateTimeNow {
			public DateTime Now => new DateTime( 2024, 5, 6, 7, 8, 9, DateTimeKind.Utc );
		}

		/// <summary>
		/// An in-memory SQLite database lasts only while a connection to it is open, so this one
		/// stays open for the whole test. xUnit makes a new instance for each test, so no test sees
		/// another's data.
		/// </summary>
		readonly SqliteConnection connection = new SqliteConnection( "Data Source=:memory:" );
		readonly IComponentService service;

		public ComponentServiceTests() {
			connection.Open();
			service = NewService( connection, new FixedNow() );
		}

		public void Dispose() {
			connection.Dispose();
		}

		[Fact]
		public void CsdImportStoresComponentsAndAliases() {
			ImportCsd( service );
			Assert.Equal( new[] { "International 1924", "WGS 1984" }, service.ListComponents<Ellipsoid>().Select( e => e.Name ).OrderBy( n => n ) );
			// Numeric values come back as exact decimals, while transformation and zone parameters
			// come back as text, as TranslationZ and FalseNorthing show.
			Assert.Equal( 6356911.946127946m, service.GetComponent<Ellipsoid>( "Brimeto:2" ).SemiMinorAxis );
			var datum = service.GetComponent<Datum>( "Brimeto:120" );
			Assert.Equal( "Brimeto:2", datum.EllipsoidID );
			// Component IDs are per type: a datum and a transformation can both be Brimeto:120,
			// and the lines below read both.
			Assert.Equal( "Brimeto:120", datum.DefaultStaticTransformationID );
			var grid = service.GetComponent<DatumTransformation>( "Brimeto:121" );
			Assert.Equal( TransformationType.GridDatum, grid.TransformationType );
			Assert.Equal( "Brimeto:120", grid.FromDatumID );
			Assert.Equal( "Brimeto:1034", grid.ToDatumID );
			Assert.Equal( "187.44", service.GetComponent<DatumTransformation>( "Brimeto:120" ).Parameters["TranslationZ"] );
			var zone = service.GetComponent<Zone>( "Brimeto:301" );
			Assert.Equal( ProjectionType.NewZealandMapGrid, zone.ProjectionType );
			Assert.Equal( LinearUnit.Metre, zone.HorizontalUnits );
			Assert.Equal( "Brimeto:120", zone.DefaultDatumTransformationID );
			Assert.Equal( "Brimeto:7", zone.DefaultGeoidID );
			Assert.Equal( "6023150", zone.Parameters["FalseNorthing"] );
			Assert.Equal( -48, zone.Extents.MinLat );
			Assert.Equal( "EPSG:27200", service.GetAlias<Zone>( Authority.EPSG, "Brimeto:301" ).AliasID );
			Assert.Equal( "3.1", service.GetVersionInfo().Version );
			// The zone group's extents are computed after it is stored, so they are kept only as an update.
			var group = service.ListComponents<ZoneGroup>().Single();
			Assert.Equal( 179, group.Extents.MaxLon );
		}

		[Fact]
		public void CsdImportReadsExtentsFromGeodataFiles() {
			// A temporary folder holds the geodata folder and, beside it, the GML dictionary;
			// finally deletes it even when an assertion fails.
			var root = Directory.CreateTempSubdirectory( "cscm" ).FullName;
			try {
				var geodata = Directory.CreateDirectory( Path.Combine( root, "geodata" ) ).FullName;
				// A minimal grid file: 2 + 14 + 32 + 32 + 66 bytes make 146, the size GetFileSize
				// is expected to report. The four doubles are the bounds the geoid's extents are
				// read from.
				using( var bw = new BinaryWriter( File.Create( Path.Combine( geodata, "NZGeoid2016.ggf" ) ) ) ) {
					bw.Write( (ushort)146 );
					bw.Write( Encoding.ASCII.GetBytes( "TNL GRID FILE\0" ) );
					bw.Write( new byte[32] );
					foreach( var bound in new[] { -50.0, -32.0, 165.0, 540.0 } )
						bw.Write( bound );
					bw.Write( new byte[66] );
				}
				File.WriteAllText( Path.Combine( root, "GmlDictionary.xml" ), GmlDictionary );
				service.GeodataFilesPath = geodata;
				ImportCsd( service );
				var geoid = service.GetComponent<Geoid>( "Brimeto:7" ).Extents;
				// The first three bounds read back as written, but the fourth, 540, reads back as
				// 180.
				Assert.Equal( new[] { -50.0, -32.0, 165.0, 180.0 }, new[] { geoid.MinLat, geoid.MaxLat, geoid.MinLon, geoid.MaxLon } );
				// The datum's extents come from the dictionary: EPSG:6272, an alias of
				// Brimeto:120, points at area 3973, whose box, name and URN are asserted here.
				var nz = service.GetComponent<Datum>( "Brimeto:120" ).Extents;
				Assert.Equal( new[] { -47.65, -33.89, 165.87, 179.27 }, new[] { nz.MinLat, nz.MaxLat, nz.MinLon, nz.MaxLon } );
				Assert.Equal( "New Zealand - onshore", nz.AreaName );
				Assert.Equal( "urn:ogc:def:area:EPSG::3973", nz.SourceID );
				Assert.True( service.GetComponent<Datum>( "Brimeto:1034" ).Extents.IsGlobal );
				// A transformation between them covers what the two datums share.
				var dt = service.GetComponent<DatumTransformation>( "Brimeto:121" ).Extents;
				// Worked case: the world-wide extent of Brimeto:1034 and the New Zealand box of
				// Brimeto:120 overlap in exactly that box, -47.65 to -33.89 and 165.87 to 179.27.
				Assert.Equal( new[] { -47.65, -33.89, 165.87, 179.27 }, new[] { dt.MinLat, dt.MaxLat, dt.MinLon, dt.MaxLon } );
				// Only the file name counts: "sub" is no folder here, yet the file in the geodata
				// folder is found, and a file that is not there gives -1.
				Assert.Equal( 146, service.GetFileSize( "sub/NZGeoid2016.ggf" ) );
				Assert.Equal( -1, service.GetFileSize( "missing.ggf" ) );
			} finally {
				Directory.Delete( root, true );
			}
		}

		const string GmlDictionary = @"<gml:Dictionary xmlns:gml='http://www.opengis.net/gml/3.2' xmlns:xlink='http://www.w3.org/1999/xlink'
 xmlns:epsg='urn:x-ogp:spec:schema-xsd:EPSG:1.0:dataset' xmlns:gmd='http://www.isotc211.org/2005/gmd' xmlns:gco='http://www.isotc211.org/2005/gco'>
 <gml:dictionaryEntry><gml:GeodeticDatum><gml:identifier>urn:ogc:def:datum:EPSG::6272</gml:identifier>
  <gml:domainOfValidity xlink:href='urn:ogc:def:area:EPSG::3973'/></gml:GeodeticDatum></gml:dictionaryEntry>
 <gml:dictionaryEntry><gml:GeodeticDatum><gml:identifier>urn:ogc:def:datum:EPSG::6326</gml:identifier>
  <gml:domainOfValidity xlink:href='urn:ogc:def:area:EPSG::1262'/></gml:GeodeticDatum></gml:dictionaryEntry>
 <gml:dictionaryEntry><epsg:ExtentDefinition><gml:identifier>urn:ogc:def:area:EPSG::3973</gml:identifier><epsg:extent><epsg:AreaOfUse>
  <gml:identifier>urn:ogc:def:area:EPSG::3973</gml:identifier><gml:name>New Zealand - onshore</gml:name>
  <gmd:geographicElement><gmd:EX_GeographicBoundingBox>
   <gmd:westBoundLongitude><gco:Decimal>165.87</gco:Decimal></gmd:westBoundLongitude><gmd:eastBoundLongitude><gco:Decimal>179.27</gco:Decimal></gmd:eastBoundLongitude>
   <gmd:southBoundLatitude><gco:Decimal>-47.65</gco:Decimal></gmd:southBoundLatitude><gmd:northBoundLatitude><gco:Decimal>-33.89</gco:Decimal></gmd:northBoundLatitude>
  </gmd:EX_GeographicBoundingBox></gmd:geographicElement></epsg:AreaOfUse></epsg:extent></epsg:ExtentDefinition></gml:dictionaryEntry>
 <gml:dictionaryEntry><epsg:ExtentDefinition><gml:identifier>urn:ogc:def:area:EPSG::1262</gml:identifier><epsg:extent><epsg:AreaOfUse>
  <gml:identifier>urn:ogc:def:area:EPSG::1262</gml:identifier><gml:name>World</gml:name>
  <gmd:geographicElement><gmd:EX_GeographicBoundingBox>
   <gmd:westBoundLongitude><gco:Decimal>-180</gco:Decimal></gmd:westBoundLongitude><gmd:eastBoundLongitude><gco:Decimal>180</gco:Decimal></gmd:eastBoundLongitude>
   <gmd:southBoundLatitude><gco:Decimal>-90</gco:Decimal></gmd:southBoundLatitude><gmd:northBoundLatitude><gco:Decimal>90</gco:Decimal></gmd:northBoundLatitude>
  </gmd:EX_GeographicBoundingBox></gmd:geographicElement></epsg:AreaOfUse></epsg:extent></epsg:ExtentDefinition></gml:dictionaryEntry>
</gml:Dictionary>";

		[Fact]
		public void CsdDumpImportsAgainToTheSameComponents() {
			ImportCsd( service );
			var doc = service.DumpToCsdXml();
			Assert.NotNull( doc.DocumentElement.GetAttributeNode( "noNamespaceSchemaLocation", "http://www.w3.org/2001/XMLSchema-instance" ) );
			using( var other = new SqliteConnection( "Data Source=:memory:" ) ) {
				other.Open();
				var copy = NewService( other, new FixedNow() );
				// The dump goes into a second in-memory database through the same import used for
				// a CSD file.
				copy.UpdateFromCsdXml( Text( doc.OuterXml ), "copy", "tester" );
				copy.ComponentFilter = null;
				Assert.Equal( Dump( service ), Dump( copy ) );
			}
		}

		/// <summary>
		/// Each component becomes its ID followed by its JSON, and each alias a line of type, ID,
		/// alias type and alias ID. Sorting before joining makes the result independent of listing
		/// order.
		/// </summary>
		static string Dump( IComponentService s ) {
			Func<ComponentBase, string> json = c => c.ComponentID + c.AsJson;
			var components = s.ListComponents<Ellipsoid>().Select( json ).Concat( s.ListComponents<Geoid>().Select( json ) )
				.Concat( s.ListComponents<Datum>().Select( json ) ).Concat( s.ListComponents<DatumTransformation>().Select( json ) )
				.Concat( s.ListComponents<ZoneGroup>().Select( json ) ).Concat( s.ListComponents<Zone>().Select( json ) );
			var aliases = new[] { ComponentType.Ellipsoid, ComponentType.Geoid, ComponentType.Datum, ComponentType.DatumTransformation, ComponentType.Zone }
				.SelectMany( t => s.ListAliases( t, null ) ).Select( a => $"{a.ComponentType} {a.ComponentID} {a.AliasType} {a.AliasID}" );
			return string.Join( "\n", components.Concat( aliases ).OrderBy( x => x ) );
		}

		[Fact]
		public void CsdDumpKeepsTheDatumOfAZoneWithNoTransformation() {
			// The zone's datum reference changes from a seven-parameter reference to NZGD1949 into
			// a WGS84Datum reference to WGS 1984. After dump and reimport, the zone still names
			// that datum, Brimeto:1034.
			ImportCsd( service, Csd.Replace( "method=\"SevenParameter\">NZGD1949", "method=\"WGS84Datum\">WGS 1984" ) );
			using( var other = new SqliteConnection( "Data Source=:memory:" ) ) {
				other.Open();
				var copy = NewService( other );
				ImportCsd( copy, service.DumpToCsdXml().OuterXml );
				Assert.Equal( "Brimeto:1034", copy.GetComponent<Zone>( "Brimeto:301" ).DefaultDatumID );
			}
		}

		[Fact]
		public void CsdDumpNamesTheTimeDependentTransformationOfAZone() {
			// Both the transformation's Type element and the zone's method attribute become
			// TimeDependent. The zone keeps Brimeto:120 as its default transformation, and the
			// dump writes the method and the datum name back.
			ImportCsd( service, Csd.Replace( "<Type>SevenParameter</Type>", "<Type>TimeDependent</Type>" ).Replace( "method=\"SevenParameter\"", "method=\"TimeDependent\"" ) );
			Assert.Equal( "Brimeto:120", service.GetComponent<Zone>( "Brimeto:301" ).DefaultDatumTransformationID );
			var datumRef = (System.Xml.XmlElement)service.DumpToCsdXml().SelectSingleNode( "//Zone/DatumRef" );
			Assert.Equal( new[] { "TimeDependent", "NZGD1949" }, new[] { datumRef.GetAttribute( "method" ), datumRef.InnerText } );
		}

		[Fact]
		public void CsdDumpWritesNumbersTheSameInAnyCulture() {
			// A fractional second in the zone's minimum latitude checks that the seconds keep a
			// decimal point in the dump.
			ImportCsd( service, Csd.Replace( "-48 00 00", "-48 00 30.5" ) );
			var culture = CultureInfo.CurrentCulture;
			// de-DE writes decimals with a comma, so a dump that used the current culture would
			// fail the point-separated values below; finally puts the culture back.
			CultureInfo.CurrentCulture = new CultureInfo( "de-DE" );
			string xml;
			try {
				xml = service.DumpToCsdXml().OuterXml;
			} finally {
				CultureInfo.CurrentCulture = culture;
			}
			Assert.Contains( "<SemiMinorAxis>6356752.314245179</SemiMinorAxis>", xml );
			Assert.Contains( "<MinimumLatitude>-48 00 30.5</MinimumLatitude>", xml );
		}

		[Fact]
		public void DatumsEqualByIdAndEpochAreOneKey() {
			// a and b differ only in EllipsoidID; their displacement lists are separate instances
			// with the same content.
			var a = new Datum { ComponentID = "Brimeto:5", ReferenceEpoch = 2000, EllipsoidID = "Brimeto:1", DisplacementModelIDs = new List<string> { "Brimeto:9" } };
			var b = new Datum { ComponentID = "Brimeto:5", ReferenceEpoch = 2000, EllipsoidID = "Brimeto:2", DisplacementModelIDs = new List<string> { "Brimeto:9" } };
			// The set keeps one of them, so the ellipsoid takes no part in equality.
			Assert.Single( new HashSet<Datum> { a, b } );
			// Of the two equal datums saved together, the first is what is stored: its ellipsoid,
			// Brimeto:1, reads back.
			service.SaveComponents( new[] { a, b } );
			Assert.Equal( "Brimeto:1", service.GetComponent<Datum>( "Brimeto:5" ).EllipsoidID );
		}

		[Fact]
		public void QueriesFindComponentsByIdAliasAndParent() {
			ImportCsd( service );
			// As used here, the CSV's first line gives authority, component type and alias type,
			// and each row gives component ID, alias name and alias ID.
			Assert.True( service.UpdateFromAliasCsv( Text( "ESRI,Datum,Datum\nBrimeto:120,D_New_Zealand_1949,ESRI:106272\n" ), "csv", "tester" ) );
			Assert.Equal( "Brimeto:120", service.GetComponentByAlias<Datum>( "EPSG:6272" ).ComponentID );
			// A bare number is found as the EPSG alias, just as with the prefix.
			Assert.Equal( "Brimeto:120", service.GetComponentByAlias<Datum>( "6272" ).ComponentID );
			Assert.Equal( "Brimeto:120", service.GetComponentByAlias<Datum>( "D_New_Zealand_1949", Authority.ESRI ).ComponentID );
			Assert.Equal( "Brimeto:120", service.GetComponentByAlias<Datum>( "4272", Authority.EPSG, ComponentType.GeographicCS ).ComponentID );
			// 4272 is stored as a GeographicCS alias of the datum, so a lookup that does not name
			// that alias type finds nothing.
			Assert.Null( service.GetComponentByAlias<Datum>( "4272" ) );
			// EPSG:1564 is not in the datum's own alias list checked next, so GetAlias, which
			// takes no type, finds it on another kind of component that also has the ID
			// Brimeto:120.
			Assert.Equal( "Brimeto:120", service.GetAlias( "EPSG:1564" ).ComponentID );
			Assert.Equal( new[] { "EPSG:4272", "EPSG:6272", "ESRI:106272" }, service.ListAliases( ComponentType.Datum, "Brimeto:120" ).Select( a => a.AliasID ).OrderBy( x => x ) );
			Assert.Equal( 3, service.ListAliases<Datum>( Authority.EPSG ).Count() );
			// Four datum aliases in all: the three EPSG ones counted above and the ESRI one from
			// the CSV.
			Assert.Equal( 4, service.ListAliases( ComponentType.Datum, null ).Count() );
			// Brimeto:301 is the only zone whose parent is Brimeto:30.
			Assert.Equal( "Brimeto:301", service.ListChildComponents<Zone>( "Brimeto:30" ).Single().ComponentID );
			Assert.Empty( service.ListChildComponents<Zone>( "Brimeto:31" ) );
			Assert.Single( service.ListComponents<Zone>( "FalseNorthing" ) );
			// An alias may name a coordinate system that no row stores, by its composite ID.
			service.SaveAliases( new[] { new ComponentAlias { ComponentID = "TCID:Brimeto:301|Brimeto:120|Brimeto:7", ComponentType = "CoordinateSystem",
				AliasAuthority = "EPSG", AliasType = "CoordinateSystem", AliasID = "EPSG:27200" } } );
			// The composite ID after "TCID:" splits at '|' into zone, datum and geoid IDs, in that
			// order.
			var cs = service.GetComponentByAlias<CoordinateSystem>( "27200" );
			Assert.Equal( new[] { "Brimeto:301", "Brimeto:120", "Brimeto:7" }, new[] { cs.ZoneID, cs.DatumID, cs.GeoidID } );
		}

		[Fact]
		public void AliasCsvWithABadLineSavesNothing() {
			ImportCsd( service );
			// Each CSV below must be refused as a whole, leaving the zone alias count unchanged.
			var before = service.ListAliases<Zone>().Count();
			// One good row and one for Brimeto:999: the good row is not saved either.
			Assert.False( service.UpdateFromAliasCsv( Text( "EPSG,Zone,CompoundedCS\nBrimeto:301,NZMG + NZVD2016,EPSG:7839\nBrimeto:999,none,EPSG:1\n" ) ) );
			// A header with only two fields.
			Assert.False( service.UpdateFromAliasCsv( Text( "EPSG,Zone\nBrimeto:301,NZMG + NZVD2016,EPSG:7839\n" ) ) );
			// A row with four fields where the header has three.
			Assert.False( service.UpdateFromAliasCsv( Text( "EPSG,Zone,CompoundedCS\nBrimeto:301,NZMG,NZVD2016,EPSG:7839\n" ) ) );
			Assert.Equal( before, service.ListAliases<Zone>().Count() );
		}

		[Fact]
		public void SavesAndUpdatesKeepStatusScopeAndVersion() {
			ImportCsd( service );
			// Imported components are not Released, so this filter lists no ellipsoid, yet
			// GetComponent still finds Brimeto:1 under it.
			service.ComponentFilter = new ComponentFilter { ComponentStatus = ComponentStatus.Released };
			Assert.Empty( service.ListComponents<Ellipsoid>() );
			var wgs = service.GetComponent<Ellipsoid>( "Brimeto:1" );
			wgs.DisplayName = "WGS84";
			// SaveComponents returns the number saved. Afterwards Brimeto:1 is listed as Released
			// with its new display name, while Brimeto:2 stays Added.
			Assert.Equal( 1, service.SaveComponents( new[] { wgs }, "released", "tester" ) );
			Assert.Equal( "WGS84", service.ListComponents<Ellipsoid>().Single().DisplayName );
			service.ComponentFilter = new ComponentFilter { ComponentStatus = ComponentStatus.Added };
			Assert.Equal( "Brimeto:2", service.ListComponents<Ellipsoid>().Single().ComponentID );
			// Scope: a global component passes both scope filters, a map-only one only its own.
			service.ComponentFilter = new ComponentFilter { ComponentScope = ComponentScope.Geospatial_Maps };
			// Brimeto:9 is saved while the Maps filter is set, giving three ellipsoids under Maps
			// and two under Positions.
			service.SaveComponents( new[] { new Ellipsoid { ComponentID = "Brimeto:9", Name = "Map sphere" } } );
			Assert.Equal( 3, service.ListComponents<Ellipsoid>().Count() );
			service.ComponentFilter = new ComponentFilter { ComponentScope = ComponentScope.Geospatial_Positions };
			Assert.Equal( 2, service.ListComponents<Ellipsoid>().Count() );
			// With both filters, Brimeto:1 and Brimeto:9, each saved through SaveComponents, pass;
			// the imported, unsaved Brimeto:2 does not.
			service.ComponentFilter = new ComponentFilter { ComponentScope = ComponentScope.Geospatial_Maps, ComponentStatus = ComponentStatus.Released };
			Assert.Equal( new[] { "Brimeto:1", "Brimeto:9" }, service.ListComponents<Ellipsoid>().Select( e => e.ComponentID ).OrderBy( x => x ) );
			// Version info: one row, updated in place.
			Assert.True( service.SaveVersionInfo( new VersionInfo { Version = "3.2", DatabaseVersion = 58 }, "newer", "admin" ) );
			var version = service.GetVersionInfo();
			// The comment and user are the arguments of the save, and ModifiedOn is the fixed
			// clock's time.
			Assert.Equal( new object[] { "3.2", 58, "newer", "admin", new FixedNow().Now },
				new object[] { version.Version, version.DatabaseVersion, version.Comment, version.ModifiedBy, version.ModifiedOn } );
		}

		[Fact]
		public void FirstVersionInfoKeepsCommentUserAndTime() {
			// There is no import here, so this is the first version row in an empty store.
			Assert.True( service.SaveVersionInfo( new VersionInfo { Version = "3.1", DatabaseVersion = 57 }, "first save", "alice" ) );
			var version = service.GetVersionInfo();
			Assert.Equal( new object[] { "first save", "alice", new FixedNow().Now }, new object[] { version.Comment, version.ModifiedBy, version.ModifiedOn } );
		}

		[Fact]
		public void AreasOfInterestAreSavedUpdatedAndFound() {
			// SaveAreasOfInterest returns the number of areas saved.
			Assert.Equal( 2, service.SaveAreasOfInterest( new[] { new AreaOfInterest { AreaID = "PB:AU", Name = "Australia", GMLPolygon = "<gml/>" },
				new AreaOfInterest { AreaID = "PB:PA", Name = "Pacific", GMLPolygon = "<gml/>" } } ) );
			// Saving an existing AreaID again updates that area instead of adding one, so two
			// areas remain.
			service.SaveAreasOfInterest( new[] { new AreaOfInterest { AreaID = "PB:AU", Name = "Australian plate", GMLPolygon = "<gml a='1'/>" } } );
			Assert.Equal( 2, service.ListAreasOfInterest().Count() );
			Assert.Equal( "Australian plate", service.GetAreaOfInterest( "PB:AU" ).Name );
			// A text argument matches part of the name: "Pac" finds Pacific but not Australian
			// plate. The ID-list overload below finds areas by ID.
			Assert.Equal( "PB:PA", service.ListAreasOfInterest( "Pac" ).Single().AreaID );
			Assert.Equal( "<gml a='1'/>", service.ListAreasOfInterest( new[] { "PB:AU" } ).Single().GMLPolygon );
		}

		[Fact]
		public void ListFilesNamesTheSupportFiles() {
			ImportCsd( service );
			// The geoid and the grid transformation each name their support file, while
			// Brimeto:120, a parameter transformation, names none.
			Assert.Equal( new[] { "NZGeoid2016.ggf" }, service.ListFiles<Geoid>( "Brimeto:7" ) );
			Assert.Equal( new[] { "nzgd2kgrid0005.gsb" }, service.ListFiles<DatumTransformation>( "Brimeto:121" ) );
			Assert.Empty( service.ListFiles<DatumTransformation>( "Brimeto:120" ) );
			Assert.Empty( service.ListFiles<Geoid>( "Brimeto:8" ) );
			// GeodataFilesPath is never set in this test, and then GetFileSize throws instead of
			// returning -1.
			Assert.Throws<InvalidOperationException>( () => service.GetFileSize( "NZGeoid2016.ggf" ) );
		}

		[Fact]
		public void UnknownTypeNameInCsdEndsTheReadAtThatComponent() {
			// NewZealandGrid is no projection type. The read stops there, so no zone and no zone
			// group is stored, while the three transformations are.
			ImportCsd( service, Csd.Replace( "<Type>NewZealandMapGrid</Type>", "<Type>NewZealandGrid</Type>" ) );
			Assert.Empty( service.ListComponents<Zone>() );
			Assert.Empty( service.ListComponents<ZoneGroup>() );
			Assert.Equal( 3, service.ListComponents<DatumTransformation>().Count() );
		}
	}
}
