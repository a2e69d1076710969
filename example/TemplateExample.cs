// Part 003: parses a form template's JSON into TemplateModel and prints each field's name and type.
using System;
using System.IO;
using Connect.Maps.WebAPI.DTOs.Template;
using Connect.Maps.WebAPI.DTOs.Template.JSONConverters;
using Newtonsoft.Json;

namespace Example {
	static class TemplateExample {
		public static int Run( string[] args ) {
			// args[1] is the template file; without it, the usage is printed and 2 is returned.
			if( args.Length < 2 ) {
				Console.Error.WriteLine( "usage: example template FILE.json" );
				return 2;
			}
			var template = JsonConvert.DeserializeObject<TemplateModel>( File.ReadAllText( args[1] ),
				new TemplateFieldModelConverter(), new RuleConditionConverter() );
			Console.WriteLine( "Template: {0} ({1})", template.Name, template.GeometryType );
			// A template without fields has null Fields, which is read here as an empty array.
			foreach( var field in template.Fields ?? new FieldModelBase[0] ) {
				var autofield = field as AutoFieldModel;
				// Auto fields print their type and model type joined by a slash; every other field
				// prints its type alone.
				Console.WriteLine( "{0}: {1}", field.Name, autofield != null ? field.Type + "/" + autofield.ModelType : field.Type.ToString() );
			}
			return 0;
		}
	}
}
