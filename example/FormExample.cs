// form: reads a form as the gateway writes it (part 007, lowercase names) and prints its geometry
// type, its constructions, nested ones indented, and the counts kept in its metadata.
using System;
using System.Collections.Generic;
using System.IO;
using Brimeto.TFGateway.API;
using Newtonsoft.Json;

namespace Example {
	static class FormExample {
		public static int Run( string[] args ) {
			// args[0] is the subcommand name, so the form file is args[1]; without it, 2 is
			// returned.
			if( args.Length < 2 ) {
				Console.Error.WriteLine( "usage: example form FILE.json" );
				return 2;
			}
			var settings = new JsonSerializerSettings { ContractResolver = new LowercaseContractResolver() };
			var form = JsonConvert.DeserializeObject<Form>( File.ReadAllText( args[1] ), settings );

			// The layer is printed only when LayerId is set.
			Console.WriteLine( "form: " + form.Id + ( form.LayerId != null ? "  layer: " + form.LayerId : "" ) );
			// "none" stands for a form that has no geometry.
			Console.WriteLine( "geometry: " + ( form.Geometry != null ? form.Geometry.Type.ToString() : "none" ) );
			// A missing list is counted as 0; PrintConstructions then returns at once on null.
			Console.WriteLine( "constructions: " + ( form.Constructions != null ? form.Constructions.Count : 0 ) );
			PrintConstructions( form.Constructions, "  " );
			Console.WriteLine( "counts: digitized " + form.DigitizedCount + ", autonomous " + form.AutonomousCount
				+ ", code corrected " + form.CodeCorrectedCount + ", carrier corrected " + form.CarrierCorrectedCount
				+ ", RTX code " + form.RtxCodeCorrectedCount + ", RTX carrier " + form.RtxCarrierCorrectedCount
				+ ", post-processed " + form.PostProcessedCount );
			Console.WriteLine( "sources: none " + form.NoSourceCount + ", SBAS " + form.SBASSourceCount + ", internet " + form.InternetSourceCount
				+ ", serial " + form.SerialSourceCount + ", RTX " + form.RtxSourceCount );
			return 0;
		}

		/// <summary>
		/// Each level of nesting adds two spaces, so the children of a compound printed at "  " are
		/// printed at "    ".
		/// </summary>
		static void PrintConstructions( IList<Construction> constructions, string indent ) {
			if( constructions == null ) return;
			foreach( var construction in constructions ) {
				// A line gives the construction type, the runtime class name in parentheses and,
				// when set, the ID.
				Console.WriteLine( indent + construction.ConstructionType + " (" + construction.GetType().Name + ")" + ( construction.Id != null ? " " + construction.Id : "" ) );
				// The as cast yields null for any construction that is not compound, so only
				// compounds recurse.
				var compound = construction as CompoundConstruction;
				if( compound != null ) PrintConstructions( compound.Constructions, indent + "  " );
			}
		}
	}
}
