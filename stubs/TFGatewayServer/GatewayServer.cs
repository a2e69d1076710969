// Stand-in for the gateway service (cannot be had): an HTTP server on 127.0.0.1 that keeps in
// memory what it is sent and answers the wrapper's calls from it. This file holds the listener,
// the routing of a call to its handler, the JSON (lowercase names, as the gateway writes them) and
// the error answers (an ApiErrorResponse with the status). The handlers are in the files beside it.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Brimeto.TFGateway.API;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TFGatewayServer {
	public partial class GatewayServer : IDisposable {
		static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings { ContractResolver = new LowercaseContractResolver() };

		readonly HttpListener listener = new HttpListener();
		readonly object store = new object();
		int lastId;

		public GatewayServer( int port, string sessionsFolder = null ) {
			BaseAddress = new Uri( "http://127.0.0.1:" + port + "/" );
			listener.Prefixes.Add( BaseAddress.AbsoluteUri );
			paths.Add( new PathNode { Id = Location, Type = "location", Name = Location } );
			if( sessionsFolder != null )
				this.sessionsFolder = System.IO.Path.GetFullPath( sessionsFolder );
		}

		public Uri BaseAddress { get; }

		public void Start() {
			listener.Start();
			System.Threading.Tasks.Task.Run( Listen );
		}

		public void Dispose() {
			listener.Close();
		}

		async System.Threading.Tasks.Task Listen() {
			while( listener.IsListening ) {
				HttpListenerContext context;
				try {
					context = await listener.GetContextAsync();
				} catch( Exception ) {
					return;
				}
				var _ = System.Threading.Tasks.Task.Run( () => Answer( context ) );
			}
		}

		void Answer( HttpListenerContext context ) {
			var response = context.Response;
			try {
				var call = new Call( context.Request );
				object result;
				lock( store ) {
					result = Route( call );
				}
				if( result is Redirect ) {
					response.StatusCode = 302;
					response.RedirectLocation = ( (Redirect)result ).Location;
				} else if( result is byte[] ) {
					Write( response, 200, "application/octet-stream", (byte[])result );
				} else if( result is Html ) {
					Write( response, 200, "text/html; charset=utf-8", Encoding.UTF8.GetBytes( ( (Html)result ).Text ) );
				} else if( result == null ) {
					response.StatusCode = 204;
				} else {
					Write( response, 200, "application/json; charset=utf-8", Encoding.UTF8.GetBytes( JsonConvert.SerializeObject( result, JsonSettings ) ) );
				}
			} catch( Exception e ) {
				var error = e as GatewayError;
				var status = error != null ? error.Status : e is JsonException ? HttpStatusCode.BadRequest : HttpStatusCode.InternalServerError;
				var body = new ApiErrorResponse { Origin = "gateway", Description = e.Message, TrackingId = Guid.NewGuid() };
				Write( response, (int)status, "application/json; charset=utf-8", Encoding.UTF8.GetBytes( JsonConvert.SerializeObject( body, JsonSettings ) ) );
			} finally {
				response.Close();
			}
		}

		static void Write( HttpListenerResponse response, int status, string contentType, byte[] bytes ) {
			response.StatusCode = status;
			response.ContentType = contentType;
			response.ContentLength64 = bytes.Length;
			response.OutputStream.Write( bytes, 0, bytes.Length );
		}

		// Each handler file adds its routes; the first that takes the call answers it.
		object Route( Call call ) {
			object result;
			if( RouteAccounts( call, out result ) || RouteCatalogue( call, out result ) || RouteTasksAndForms( call, out result ) || RouteSessions( call, out result ) || RouteConfigurations( call, out result ) )
				return result;
			throw new GatewayError( HttpStatusCode.NotFound, "No such call: " + call.Method + " " + string.Join( "/", call.Segments ) );
		}

		string NewId( string prefix ) {
			return prefix + ( ++lastId );
		}

		static T Clone<T>( T value ) {
			return JsonConvert.DeserializeObject<T>( JsonConvert.SerializeObject( value, JsonSettings ), JsonSettings );
		}

		static GatewayError NotFound( string what, string id ) {
			return new GatewayError( HttpStatusCode.NotFound, "No " + what + " has the id '" + id + "'" );
		}

		// The item whose id is the one asked for; none answers that no such item is there.
		static T Find<T>( IEnumerable<T> items, Func<T, string> idOf, string what, string id ) where T : class {
			var item = items.FirstOrDefault( i => idOf( i ) == id );
			if( item == null )
				throw NotFound( what, id );
			return item;
		}

		// One call: its method, the unescaped segments of its path, its query and body.
		class Call {
			readonly HttpListenerRequest request;
			string body;

			public Call( HttpListenerRequest request ) {
				this.request = request;
				Method = request.HttpMethod;
				var raw = request.RawUrl.Split( '?' )[0].Trim( '/' );
				RawSegments = raw.Length == 0 ? new string[0] : raw.Split( '/' );
				Segments = RawSegments.Select( Uri.UnescapeDataString ).ToArray();
				Query = request.QueryString;
				var authorization = request.Headers["Authorization"];
				if( authorization != null && authorization.StartsWith( "Bearer " ) )
					Token = authorization.Substring( 7 );
			}

			public string Method { get; }
			public string[] RawSegments { get; }
			public string[] Segments { get; }
			public NameValueCollection Query { get; }
			public string Token { get; }
			public string[] Args { get; private set; }
			public User User { get; set; }
			public HttpListenerRequest Request { get { return request; } }

			// Matches "GET projects/*/tasks": the segments that stand at a '*' become Args.
			public bool Is( string method, string pattern ) {
				var parts = pattern.Split( '/' );
				if( method != Method || parts.Length != Segments.Length )
					return false;
				var args = new List<string>();
				for( var i = 0; i < parts.Length; i++ ) {
					if( parts[i] == "*" )
						args.Add( Segments[i] );
					else if( parts[i] != Segments[i] )
						return false;
				}
				Args = args.ToArray();
				return true;
			}

			public bool Flag( string name ) {
				return string.Equals( Query[name], "true", StringComparison.OrdinalIgnoreCase );
			}

			public bool Flag( string name, bool absent ) {
				return Query[name] == null ? absent : Flag( name );
			}

			public string Text() {
				if( body == null ) {
					using( var reader = new StreamReader( request.InputStream, Encoding.UTF8 ) )
						body = reader.ReadToEnd();
				}
				return body;
			}

			public T Read<T>() {
				var value = JsonConvert.DeserializeObject<T>( Text(), JsonSettings );
				if( value == null )
					throw new GatewayError( HttpStatusCode.BadRequest, "The call has no body" );
				return value;
			}
		}

		class Redirect {
			public string Location;
		}

		class Html {
			public string Text;
		}

		class GatewayError : Exception {
			public GatewayError( HttpStatusCode status, string message ) : base( message ) {
				Status = status;
			}

			public HttpStatusCode Status { get; }
		}
	}
}
