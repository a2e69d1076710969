// The short example of each library: its first argument names the part to run.
using System;

namespace Example {
	static class Program {
		static int Main( string[] args ) {
			switch( args.Length > 0 ? args[0] : "" ) {
				case "template": return TemplateExample.Run( args );
				default:
					Console.Error.WriteLine( "usage: example template FILE.json" );
					return 2;
			}
		}
	}
}
