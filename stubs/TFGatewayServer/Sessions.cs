// Stand-in for the gateway service (cannot be had): GNSS sessions. The gateway's callers create no
// session, so the stand-in reads them from the folder named on its command line, anew at each call:
// a data file a session, named by the session id (ID or ID.EXT), and beside it ID.json, such as
// {"projectid": "local|r1|p3", "taskid": "local|r1|k5", "postprocessable": true}, that names its
// project and, if it has one, its task. The session starts when its data file was last written.
// What is downloaded or deleted is kept in memory only; the files are left as they are.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using Brimeto.TFGateway.API;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TFGatewayServer {
	public partial class GatewayServer {
		class SessionRecord {
			public Session Session;
			public string File;
		}

		string sessionsFolder;
		readonly List<SessionRecord> sessions = new List<SessionRecord>();
		readonly HashSet<string> deletedSessions = new HashSet<string>();

		// Takes in the sessions whose files came since the last call.
		void ScanSessions() {
			if( sessionsFolder == null || !System.IO.Directory.Exists( sessionsFolder ) )
				return;
			foreach( var file in System.IO.Directory.GetFiles( sessionsFolder ).OrderBy( f => f, StringComparer.Ordinal ) ) {
				var name = System.IO.Path.GetFileNameWithoutExtension( file );
				var about = System.IO.Path.Combine( sessionsFolder, name + ".json" );
				if( file == about || !System.IO.File.Exists( about ) )
					continue;
				var json = JObject.Parse( System.IO.File.ReadAllText( about ) );
				var projectId = (string)json["projectid"];
				var id = RootOf( projectId ) + "|" + name;
				if( sessions.Any( s => s.Session.Id == id ) || deletedSessions.Contains( id ) )
					continue;
				var info = new System.IO.FileInfo( file );
				sessions.Add( new SessionRecord {
					File = file,
					Session = new Session { Id = id, ProjectId = projectId, TaskId = (string)json["taskid"], StartTimestampUtc = info.LastWriteTimeUtc, Size = info.Length, IsPostprocessable = (bool?)json["postprocessable"] ?? false, IsDownloaded = false }
				} );
			}
		}

		bool RouteSessions( Call call, out object result ) {
			result = null;
			if( call.Is( "GET", "projects/*/sessions" ) )
				return Answer( out result, ListSessions( call, FindProject( call.Args[0] ).Id, null ) );
			if( call.Is( "GET", "tasks/*/sessions" ) )
				return Answer( out result, ListSessions( call, null, FindTask( call.Args[0] ).Task.Id ) );
			if( call.Is( "POST", "sessions/downloaded" ) ) {
				ScanSessions();
				var body = call.Read<JObject>();
				var found = ( body["ids"] ?? new JArray() ).Select( id => FindSession( (string)id ) ).ToList();
				foreach( var record in found )
					record.Session.IsDownloaded = !( (bool?)body["markasnotdownloaded"] ?? false );
				return true;
			}
			if( call.Is( "GET", "sessions/*" ) ) {
				ScanSessions();
				return Answer( out result, Clone( FindSession( call.Args[0] ).Session ) );
			}
			if( call.Is( "GET", "sessions/*/data" ) ) {
				ScanSessions();
				return Answer( out result, System.IO.File.ReadAllBytes( FindSession( call.Args[0] ).File ) );
			}
			if( call.Is( "DELETE", "sessions/*" ) ) {
				ScanSessions();
				var record = FindSession( call.Args[0] );
				sessions.Remove( record );
				deletedSessions.Add( record.Session.Id );
				return true;
			}
			return false;
		}

		// Lists a page of the sessions of a project or a task; by default it skips those downloaded
		// before and marks those it lists as downloaded.
		Sessions ListSessions( Call call, string projectId, string taskId ) {
			ScanSessions();
			var from = Time( call.Query["fromtimestamputc"] );
			var includeDownloaded = call.Flag( "includealreadydownloaded" );
			var markAsDownloaded = call.Flag( "markasdownloaded", true );
			var found = sessions.Select( s => s.Session )
				.Where( s => ( projectId == null || s.ProjectId == projectId ) && ( taskId == null || s.TaskId == taskId )
					&& ( !call.Flag( "onlynotinjob" ) || s.TaskId == null )
					&& ( includeDownloaded || s.IsDownloaded != true )
					&& ( !call.Flag( "onlypostprocessable" ) || s.IsPostprocessable == true )
					&& ( from == null || s.StartTimestampUtc >= from ) )
				.OrderBy( s => s.StartTimestampUtc ).ThenBy( s => s.Id, StringComparer.Ordinal ).ToList();
			string next;
			var page = Page( found, call, 50, markAsDownloaded && !includeDownloaded, out next );
			var details = call.Flag( "includesmallsessiondetails", true );
			var items = page.Select( s => details ? Clone( s ) : new Session { Id = s.Id, ProjectId = s.ProjectId, TaskId = s.TaskId } ).ToList();
			if( markAsDownloaded )
				foreach( var session in page )
					session.IsDownloaded = true;
			return new Sessions { Items = items, PageToken = next };
		}

		SessionRecord FindSession( string id ) {
			return Find( sessions, s => s.Session.Id, "session", id );
		}
	}
}
