// Stand-in for the gateway service (cannot be had): starts the in-memory gateway on 127.0.0.1 at
// the port given on the command line and serves until Ctrl+C. The optional second argument names
// the folder it reads its GNSS sessions from.
using System;
using System.Threading;

namespace TFGatewayServer {
	static class Program {
		static int Main( string[] args ) {
			int port;
			if( args.Length < 1 || !int.TryParse( args[0], out port ) || port <= 0 || port > 65535 ) {
				Console.Error.WriteLine( "usage: TFGatewayServer PORT [SESSIONS_DIR]" );
				return 2;
			}
			using( var server = new GatewayServer( port, args.Length > 1 ? args[1] : null ) ) {
				server.Start();
				Console.WriteLine( "gateway stand-in listening on " + server.BaseAddress + " (Ctrl+C stops it)" );
				var stop = new ManualResetEventSlim();
				Console.CancelKeyPress += ( sender, e ) => { e.Cancel = true; stop.Set(); };
				stop.Wait();
			}
			return 0;
		}
	}
}
