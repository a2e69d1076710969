// login: signs in through part 006's profile-completion web flow. The example plays the caller:
// its own client of the Connect service answers API_UNAUTHORIZED_ACCESS on the first call, so the
// web flow runs (the stand-in web UI writes the start URL it was given), then the login is tried again.
using System;
using System.Threading;
using System.Threading.Tasks;
using Brimeto.Connect.Auth;
using Brimeto.Connect.Client;

namespace Example {
	static class LoginExample {
		public static int Run( string[] args ) {
			Uri serviceUri;
			if( args.Length < 2 || !Uri.TryCreate( args[1], UriKind.Absolute, out serviceUri ) || !serviceUri.Scheme.StartsWith( "http" ) ) {
				Console.Error.WriteLine( "usage: example login SERVICE_URL   (an absolute URL, such as https://connect.example.com/)" );
				return 2;
			}
			var client = new ExampleClient( serviceUri );
			Console.WriteLine( "service: " + serviceUri.AbsoluteUri );
			var user = client.InitializeBrimetoConnectUserAsync( "id-token", "access-token", new LoginOptions { Language = "en" } ).GetAwaiter().GetResult();
			Console.WriteLine( "calls to the service: " + client.Calls );
			Console.WriteLine( "user returned: " + user.Id + " <" + user.Email + ">" );
			return 0;
		}

		// The caller's client: the first call answers that the user's profile is not complete yet.
		class ExampleClient : IBrimetoConnectClient {
			public ExampleClient( Uri serviceUri ) {
				ServiceUri = serviceUri;
			}

			public Uri ServiceUri { get; }

			public int Calls { get; private set; }

			public Task<BrimetoConnectUser> LoginAsync( string idToken, CancellationToken cancellationToken ) {
				return Answer();
			}

			public Task<BrimetoConnectUser> InitializeBrimetoConnectUserAsync( string idToken, string accessToken, CancellationToken cancellationToken ) {
				return Answer();
			}

			Task<BrimetoConnectUser> Answer() {
				if( Calls++ == 0 )
					throw new InvalidServiceOperationException( "API_UNAUTHORIZED_ACCESS", "The user has to complete a profile first." );
				return Task.FromResult( new BrimetoConnectUser { Id = "user-1", Email = "user@example.com" } );
			}
		}
	}
}
