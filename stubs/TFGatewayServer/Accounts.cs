// Stand-in for the gateway's sign-in (the sign-in service cannot be had): the first login with an
// email makes a user of it with that password; a later login must give the same password. A login
// hands out an access token that later calls send as a bearer token. Its single-sign-on page is a
// plain form that asks for the email and password and sends the browser back with a one-time code,
// which a login with code turns into an access token and a refresh token. It grants no licence:
// entitlement and license level stay empty.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Brimeto.TFGateway.API;
using Newtonsoft.Json.Linq;

namespace TFGatewayServer {
	public partial class GatewayServer {
		class Account {
			public User User;
			public string Password;
		}

		class Code {
			public Account Account;
			public string RedirectUri;
		}

		readonly List<Account> accounts = new List<Account>();
		readonly Dictionary<string, Account> accessTokens = new Dictionary<string, Account>();
		readonly Dictionary<string, Account> refreshTokens = new Dictionary<string, Account>();
		readonly Dictionary<string, Code> codes = new Dictionary<string, Code>();

		bool RouteAccounts( Call call, out object result ) {
			result = null;
			if( call.Is( "POST", "login" ) ) {
				var body = call.Read<JObject>();
				var account = SignIn( (string)body["email"], (string)body["password"] );
				return Answer( out result, new LoginResponse { Authenticated = true, AccessToken = NewToken( accessTokens, account ) } );
			}
			if( call.Is( "GET", "login/sso" ) )
				return Answer( out result, BaseAddress.AbsoluteUri + "sso/login?redirecturi=" + Uri.EscapeDataString( call.Query["redirecturi"] ?? "" ) );
			if( call.Is( "GET", "sso/login" ) )
				return Answer( out result, new Html { Text = "<html><body><form method=\"post\">Email <input name=\"email\"> Password <input name=\"password\" type=\"password\"> <button>Sign in</button></form></body></html>" } );
			if( call.Is( "POST", "sso/login" ) ) {
				var form = System.Web.HttpUtility.ParseQueryString( call.Text() );
				var redirectUri = call.Query["redirecturi"];
				var code = NewToken( null, null );
				codes[code] = new Code { Account = SignIn( form["email"], form["password"] ), RedirectUri = redirectUri };
				return Answer( out result, new Redirect { Location = redirectUri + ( redirectUri.Contains( "?" ) ? "&" : "?" ) + "code=" + Uri.EscapeDataString( code ) } );
			}
			if( call.Is( "POST", "login/code" ) ) {
				var body = call.Read<JObject>();
				Code code;
				if( !codes.TryGetValue( (string)body["code"] ?? "", out code ) || code.RedirectUri != (string)body["redirecturi"] )
					throw new GatewayError( HttpStatusCode.Unauthorized, Entitlements.LoginFail );
				codes.Remove( (string)body["code"] );
				return Answer( out result, NewEntitlements( code.Account ) );
			}
			if( call.Is( "POST", "login/refresh" ) ) {
				var token = (string)call.Read<JObject>()["refreshtoken"] ?? "";
				Account account;
				if( !refreshTokens.TryGetValue( token, out account ) )
					throw new GatewayError( HttpStatusCode.Unauthorized, Entitlements.LoginFail );
				refreshTokens.Remove( token );
				return Answer( out result, NewEntitlements( account ) );
			}
			if( call.Is( "GET", "logout/sso" ) )
				return Answer( out result, BaseAddress.AbsoluteUri + "sso/logout?redirecturi=" + Uri.EscapeDataString( call.Query["redirecturi"] ?? "" ) );
			if( call.Is( "GET", "sso/logout" ) )
				return Answer( out result, new Redirect { Location = call.Query["redirecturi"] } );
			if( call.Is( "GET", "versions" ) )
				return Answer( out result, new Versions { ApiVersion = typeof( Project ).Assembly.GetName().Version.ToString(), ImplementationVersion = typeof( GatewayServer ).Assembly.GetName().Version.ToString() } );

			// Every other call needs the token of a login.
			Account caller;
			if( call.Token == null || !accessTokens.TryGetValue( call.Token, out caller ) )
				throw new GatewayError( HttpStatusCode.Unauthorized, "The call needs the access token of a login" );
			call.User = caller.User;

			if( call.Is( "POST", "logout" ) ) {
				accessTokens.Remove( call.Token );
				return true;
			}
			if( call.Is( "GET", "users/current" ) )
				return Answer( out result, new UserResponse { User = Clone( caller.User ) } );
			if( call.Is( "GET", "users/*" ) )
				return Answer( out result, Clone( Find( accounts, a => a.User.Id, "user", call.Args[0] ).User ) );
			return false;
		}

		static bool Answer( out object result, object value ) {
			result = value;
			return true;
		}

		Account SignIn( string email, string password ) {
			if( string.IsNullOrEmpty( email ) || string.IsNullOrEmpty( password ) )
				throw new GatewayError( HttpStatusCode.BadRequest, "A login needs an email and a password" );
			var account = accounts.FirstOrDefault( a => string.Equals( a.User.Email, email, StringComparison.OrdinalIgnoreCase ) );
			if( account == null ) {
				account = new Account { User = new User { Id = NewId( "u" ), Email = email }, Password = password };
				accounts.Add( account );
			} else if( account.Password != password )
				throw new GatewayError( HttpStatusCode.Unauthorized, LoginResponse.LoginFail );
			return account;
		}

		Entitlements NewEntitlements( Account account ) {
			return new Entitlements {
				Authorized = true,
				AccessToken = NewToken( accessTokens, account ),
				RefreshToken = NewToken( refreshTokens, account ),
				ExpiryUtc = DateTime.UtcNow.AddHours( 1 )
			};
		}

		static string NewToken( Dictionary<string, Account> tokens, Account account ) {
			var token = Guid.NewGuid().ToString( "N" );
			if( tokens != null )
				tokens[token] = account;
			return token;
		}
	}
}
