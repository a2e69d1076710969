/*
 * Checks ConnectStorageConverter through Holder, whose IConnectStorage property carries the
 * converter attribute, so JsonConvert uses the converter for that property alone. Reading picks
 * File or Folder from the "type" field and throws ArgumentException for any other value; writing
 * gives indented camel-case JSON with the type as its enum name, which reads back to the same
 * class.
 */
using System;
using Connect.Core.API;
using Connect.Core.API.Converters;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Connect.Core.API.Converters.Tests {
	public class ConnectStorageConverterTests {
		class Holder {
			[JsonConverter( typeof( ConnectStorageConverter ) )]
			public IConnectStorage Item { get; set; }
		}

		[Theory]
		[InlineData( "FILE", typeof( File ) )]
		[InlineData( "FOLDER", typeof( Folder ) )]
		public void ReadPicksTheClassByType( string type, Type expected ) {
			var holder = JsonConvert.DeserializeObject<Holder>( "{\"item\":{\"type\":\"" + type + "\",\"id\":\"7\",\"name\":\"maps\"}}" );
			Assert.IsType( expected, holder.Item );
			Assert.Equal( "7", holder.Item.Id );
			Assert.Equal( "maps", holder.Item.Name );
		}

		[Theory]
		[InlineData( "DRIVE" )]
		[InlineData( "7" )]
		public void ReadRejectsAnotherType( string type ) {
			// A type that is not an exact known name, or a bare number, throws ArgumentException.
			Assert.Throws<ArgumentException>( () => JsonConvert.DeserializeObject<Holder>( "{\"item\":{\"type\":\"" + type + "\"}}" ) );
		}

		[Fact]
		public void WriteGivesIndentedCamelCaseWithEnumNamesAndReadsBack() {
			var json = JsonConvert.SerializeObject( new Holder { Item = new Folder { Id = "3", Name = "plans" } } );
			// The holder's own property keeps the name "Item"; only the item's contents come out
			// in camel case from the converter.
			var item = JObject.Parse( json )["Item"];
			Assert.Equal( "FOLDER", (string)item["type"] );
			Assert.Equal( "plans", (string)item["name"] );
			// A newline shows the item is indented even though SerializeObject is called without
			// formatting options.
			Assert.Contains( "\n", json );
			var back = JsonConvert.DeserializeObject<Holder>( json );
			Assert.IsType<Folder>( back.Item );
			Assert.Equal( "3", back.Item.Id );
		}

		[Fact]
		public void NullItemReadsBackAsNull() {
			// An unset item is written and read back as null rather than throwing.
			Assert.Null( JsonConvert.DeserializeObject<Holder>( JsonConvert.SerializeObject( new Holder() ) ).Item );
		}
	}
}
