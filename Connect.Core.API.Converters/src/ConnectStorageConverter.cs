/*
 * Converts IConnectStorage values to and from JSON for Newtonsoft.Json. ReadJson loads the whole
 * object, parses its "type" text into ObjectType to pick File or Folder, then has the serializer
 * fill that new instance. WriteJson serializes a File or Folder with its own settings and puts the
 * resulting text into the output unchanged.
 */
using Connect.Core.API;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;

namespace Connect.Core.API.Converters {
	/// <summary>
	/// Converter to deserialize Connect.Core.API.IConnectStorage stuff that contains a "type" property
	/// </summary>
	public class ConnectStorageConverter : JsonConverter {

		/// <summary>
		/// Does this converter apply to this type of value?
		/// </summary>
		/// <param name="objectType">Type of the object being deserialized</param>
		/// <returns>True if this converter is appropriate for this type</returns>
		public override bool CanConvert( Type objectType ) {
			// Only an exact match on the interface counts, so File and Folder themselves never use
			// this converter and the Populate call in ReadJson does not come back here.
			return objectType == typeof( IConnectStorage );
		}

		/// <summary>
		/// Deserializes a JSON file or folder object
		/// </summary>
		/// <param name="reader">Reader to get data from</param>
		/// <param name="objectType">Type of the object to deserialize</param>
		/// <param name="existingValue">Current object being deserialized</param>
		/// <param name="serializer">JSON serializer for the reader</param>
		/// <returns>The deserialized file or folder</returns>
		public override object ReadJson( JsonReader reader, Type objectType, Object existingValue, JsonSerializer serializer ) {
			if( reader.TokenType == JsonToken.Null )
				return null;
			JObject obj = JObject.Load( reader );
			IConnectStorage resultObj = null;
			string storageType = obj["type"].Value<string>();
			ObjectType enumValue;
			// Matching is case-sensitive, so "FILE" parses but "file" does not. Numeric text such
			// as "7" also parses, even with no matching member, and lands in the default branch.
			if( Enum.TryParse( storageType, out enumValue ) ) {
				switch( enumValue ) {
					case ObjectType.FILE:
						resultObj = new File();
						break;
					case ObjectType.FOLDER:
						resultObj = new Folder();
						break;
					default:
						throw new ArgumentException( string.Format( "Unimplemented storage type found: {0}", enumValue.ToString() ) );
				}
				// The incoming reader has already been used up by JObject.Load, so a new reader
				// over the loaded object supplies the properties.
				serializer.Populate( obj.CreateReader(), resultObj );
			} else {
				throw new ArgumentException( string.Format( "Unknown storage type found: {0}", storageType ) );
			}
			return resultObj;
		}

		/// <summary>
		/// Serializes the JSON file or folder object
		/// </summary>
		/// <param name="writer">Writer to write the JSON to</param>
		/// <param name="value">Object being serialized</param>
		/// <param name="serializer">How to serialize this object</param>
		public override void WriteJson( JsonWriter writer, object value, JsonSerializer serializer ) {
			if( value != null ) {
				String JSONData = null;
				// These settings replace the caller's serializer settings, so output is always
				// indented, camel-cased and writes enum names.
				var settings = new JsonSerializerSettings {
					Formatting = Newtonsoft.Json.Formatting.Indented,
					//Specify the Contract resolver so that JSON property names start with lower-case.
					ContractResolver = new CamelCasePropertyNamesContractResolver(),
					Converters = new List<JsonConverter> { new StringEnumConverter() }
				};
				// The match is on the exact type, so a subclass of File or Folder throws.
				if( value.GetType() == typeof( File ) ) {
					JSONData = JsonConvert.SerializeObject( value, typeof( File ), settings );
				} else if( value.GetType() == typeof( Folder ) ) {
					JSONData = JsonConvert.SerializeObject( value, typeof( Folder ), settings );
				} else {
					throw new ArgumentException( string.Format( "Unknown storage type found: {0}", value.GetType() ) );
				}

				// serialize this text
				writer.WriteRawValue( JSONData );
				writer.Flush();
			} else {
				writer.WriteNull();
			}
		}

	}
}
