/*
 * Checks that a CSIB built by the component service from the test CSD reads back, by catching each
 * line that DumpCSIB writes to the trace and matching expected lines. Each test builds its own
 * in-memory store, imports the CSD, asks GetCSIB for a blob and passes it to Dump, which clears
 * the caught lines first, so the lines returned belong to that one dump.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Brimeto.Geospatial.Cscm;
using Brimeto.Geospatial.Cscm.ObjectModel;
using Microsoft.Data.Sqlite;
using Xunit;
using static Brimeto.Geospatial.Cscm.Tests.Store;

namespace Brimeto.Geospatial.Cscm.Tests {
	// DumpCSIB shows what it read only on the trace, which all tests share: these run alone.
	[CollectionDefinition( "Csib", DisableParallelization = true )]
	public class CsibCollection {
	}

	[Collection( "Csib" )]
	public class CsibTests : IDisposable {
		/// <summary>
		/// Keeps each WriteLine message as one entry and drops Write calls, so the assertions match
		/// whole traced lines.
		/// </summary>
		class Lines : TraceListener {
			public readonly List<string> All = new List<string>();
			public override void Write( string message ) { }
			public override void WriteLine( string message ) { All.Add( message ); }
		}

		/// <summary>
		/// An in-memory SQLite database lasts only while its connection is open, so it is opened in
		/// the constructor and kept until Dispose, giving each test an empty store.
		/// </summary>
		readonly SqliteConnection connection = new SqliteConnection( "Data Source=:memory:" );
		readonly IComponentService service;
		readonly Lines trace = new Lines();

		public CsibTests() {
			connection.Open();
			service = NewService( connection );
			Trace.Listeners.Add( trace );
		}

		public void Dispose() {
			Trace.Listeners.Remove( trace );
			connection.Dispose();
		}

		// The lines that DumpCSIB traced; a read that fails traces its error last.
		List<string> Dump( sbyte[] csib ) {
			trace.All.Clear();
			// The cast through Array lets the runtime view the sbyte[] from GetCSIB as a byte[]
			// without copying it.
			service.DumpCSIB( (byte[])(Array)csib );
			// A copy, so a later Dump that clears the listener leaves this list as it was.
			return trace.All.ToList();
		}

		[Fact]
		public void ZoneWithSevenParametersAndGeoidReadsBack() {
			ImportCsd( service );
			var read = Dump( service.GetCSIB( "Brimeto:301", "Brimeto:120", "Brimeto:7", null, null ) );
			Assert.Contains( "names: New Zealand Map Grid, New Zealand Map Grid, NZGD1949", read );
			Assert.Contains( read, l => l.StartsWith( "ellipsoid: International 1924, 6378388, 296.99999" ) );
			Assert.Contains( "Seven: 59.47, -5.04, 187.44, 0.47, -0.1, 1.024, -4.5993", read );
			Assert.Contains( "projection type: NZMG_PRJ", read );
			Assert.Contains( read, l => l.StartsWith( "Projection: New Zealand Map Grid, 173, -41, 0.0819918" ) );
			Assert.Contains( "extents: 179, 166, -34, -48", read );
			Assert.Contains( "units: 3, 0, 3, 0", read );
			// UNames is the last line of a dump that reads the blob to its end.
			Assert.Equal( "UNames: NZGD1949, , New Zealand Map Grid, ", read.Last() );
		}

		[Fact]
		public void Wgs84WithoutZoneOrGeoidReadsBack() {
			ImportCsd( service );
			var read = Dump( service.GetCSIB( null, "Brimeto:1034", null, LinearUnit.USSurveyFoot, null ) );
			Assert.Contains( "names: , , WGS 1984", read );
			Assert.Contains( read, l => l.StartsWith( "ellipsoid: WGS 1984, 6378137, 298.25722356" ) );
			Assert.Contains( "Molodensky: 0, 0, 0", read );
			Assert.Contains( "projection type: NULL_PRJ", read );
			Assert.Contains( "units: 5, 0, 0, 0", read );
			Assert.Equal( "UNames: WGS 1984, , , ", read.Last() );
		}

		[Fact]
		public void DumpRejectsABlobCutShort() {
			ImportCsd( service );
			var csib = service.GetCSIB( "Brimeto:301", "Brimeto:120", "Brimeto:7", null, null );
			Assert.StartsWith( "UNames:", Dump( csib ).Last() );
			// Dropping the last byte makes the read run out of input, so the read's error message
			// takes the place of the UNames line at the end.
			Assert.Equal( "Unable to read beyond the end of the stream.", Dump( csib.Take( csib.Length - 1 ).ToArray() ).Last() );
		}

		[Fact]
		public void ChosenGridTransformationWritesItsGridFile() {
			ImportCsd( service );
			var read = Dump( service.GetCSIB( "Brimeto:301", "Brimeto:120", null, LinearUnit.InternationalFoot, LinearUnit.Metre, "Brimeto:121" ) );
			Assert.Contains( "Grid: nzgd2kgrid0005.gsb, , ", read );
			Assert.Contains( "units: 4, 0, 3, 0", read );
			Assert.StartsWith( "UNames:", read.Last() );
		}

		[Fact]
		public void UnknownDatumAndTransformationWithoutBlockThrow() {
			ImportCsd( service, Csd.Replace( "<Type>GridDatum</Type>", "<Type>RtcmDatum</Type>" ) );
			// With RtcmDatum put in place of GridDatum in the CSD, GetCSIB for Brimeto:999 fails
			// with InvalidOperationException, and choosing Brimeto:121 for datum Brimeto:120 fails
			// with NotSupportedException.
			Assert.Throws<InvalidOperationException>( () => service.GetCSIB( "Brimeto:301", "Brimeto:999", null, null, null ) );
			Assert.Throws<NotSupportedException>( () => service.GetCSIB( "Brimeto:301", "Brimeto:120", null, null, null, "Brimeto:121" ) );
		}
	}
}
