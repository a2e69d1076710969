// The short example of each library: its first argument names the part to run.
using System;

namespace Example {
	static class Program {
		static int Main( string[] args ) {
			// Without arguments the name is the empty string, which falls to default.
			switch( args.Length > 0 ? args[0] : "" ) {
				// Each Run is given the whole array, name included, so its own arguments start at
				// args[1].
				case "template": return TemplateExample.Run( args );
				case "login": return LoginExample.Run( args );
				case "form": return FormExample.Run( args );
				case "cscm": return CscmExample.Run( args );
				case "cscm-tdtd": return CscmTdtdExample.Run( args );
				case "csib": return CsibExample.Run( args );
				case "gateway": return GatewayExample.Run( args );
				// An unknown name prints the usage of every subcommand and returns 2, the exit
				// code of bad arguments.
				default:
					Console.Error.WriteLine( "usage: example template FILE.json | login SERVICE_URL | form FILE.json | cscm FILE.xml DB.sqlite | cscm-tdtd CSD.xml TDTD.xml DB.sqlite | csib DB.sqlite ZONE DATUM [GEOID] | gateway GATEWAY_URL EMAIL PASSWORD" );
					return 2;
			}
		}
	}
}
